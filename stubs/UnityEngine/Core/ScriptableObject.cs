// Stand-in for UnityEngine.ScriptableObject: a data object not attached to a GameObject.
using System;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            return (T)CreateInstance(typeof(T));
        }

        /// <summary>A new instance, or null (with an error) when the type is not a concrete ScriptableObject.</summary>
        public static ScriptableObject CreateInstance(Type type)
        {
            if (type.IsAbstract || !typeof(ScriptableObject).IsAssignableFrom(type))
            {
                Debug.LogError("ScriptableObject.CreateInstance: " + type + " is not a concrete ScriptableObject");
                return null;
            }
            return (ScriptableObject)Activator.CreateInstance(type, true);
        }
    }
}
