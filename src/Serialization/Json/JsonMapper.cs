/*
 * Turns JSON text into objects (public fields and properties filled by name) or into a JsonData
 * tree, and objects into JSON text, through the LitJson package's mapper. Importers registered here
 * convert read values to member types until UnregisterImporters.
 */
using System;
using System.Reflection;

namespace Serialization.Json
{
    public class JsonMapper
    {
        public static T ToObject<T>(string json)
        {
            return LitJson.JsonMapper.ToObject<T>(json);
        }

        public static T ToObject<T>(JsonReader reader)
        {
            return LitJson.JsonMapper.ToObject<T>(reader.Inner);
        }

        public static object ToObject(Type type, JsonReader reader)
        {
            // The package reads a given type only through its generic form when a reader is used.
            MethodInfo generic = null;
            foreach (MethodInfo method in typeof(LitJson.JsonMapper).GetMethods(BindingFlags.Public | BindingFlags.Static))
            {
                if (method.Name == "ToObject" && method.IsGenericMethodDefinition
                    && method.GetParameters()[0].ParameterType == typeof(LitJson.JsonReader))
                    generic = method;
            }

            try
            {
                return generic.MakeGenericMethod(type).Invoke(null, new object[] { reader.Inner });
            }
            catch (TargetInvocationException e)
            {
                throw e.InnerException;
            }
        }

        public static JsonData ToObject(JsonReader reader)
        {
            return JsonData.Wrap(LitJson.JsonMapper.ToObject(reader.Inner));
        }

        public static string ToJson(object obj)
        {
            return LitJson.JsonMapper.ToJson(obj);
        }

        public static void RegisterImporter<TJson, TValue>(ImporterFunc<TJson, TValue> importer)
        {
            LitJson.JsonMapper.RegisterImporter<TJson, TValue>(input => importer(input));
        }

        public static void UnregisterImporters()
        {
            LitJson.JsonMapper.UnregisterImporters();
        }
    }
}
