// Part of the stand-in for Resources and AssetBundle: reads one asset file of a folder (JSON data asset, text, PNG).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    internal static class AssetFiles
    {
        static readonly string[] extensions = { ".json", ".txt", ".bytes", ".csv", ".xml", ".png" };

        /// <summary>The asset stored at root/key plus one of the known extensions, or null.</summary>
        public static Object Load(string root, string key)
        {
            foreach (string ext in extensions)
            {
                string file = Path.Combine(root, key + ext);
                if (File.Exists(file))
                {
                    return Read(file);
                }
            }
            return null;
        }

        /// <summary>Asset keys (path below folder, no extension) of every known file under folder, sorted.</summary>
        public static IEnumerable<string> Keys(string folder)
        {
            if (!Directory.Exists(folder))
            {
                return new string[0];
            }
            return Directory.GetFiles(folder, "*", SearchOption.AllDirectories)
                .Where(f => extensions.Contains(Path.GetExtension(f).ToLowerInvariant()))
                .Select(f => Path.ChangeExtension(Path.GetRelativePath(folder, f), null).Replace('\\', '/'))
                .OrderBy(k => k, StringComparer.Ordinal)
                .Distinct();
        }

        static Object Read(string file)
        {
            string name = Path.GetFileNameWithoutExtension(file);
            byte[] bytes = File.ReadAllBytes(file);
            Object asset;
            if (file.EndsWith(".png", StringComparison.OrdinalIgnoreCase))
            {
                Texture2D texture = new Texture2D(2, 2);
                texture.LoadImage(bytes);
                asset = texture;
            }
            else
            {
                asset = file.EndsWith(".json", StringComparison.OrdinalIgnoreCase) ? DataAsset.Read(bytes) ?? PlaceholderPrefab.FromFile(name, bytes) : null;
                if (asset == null)
                {
                    asset = new TextAsset(bytes);
                }
            }
            asset.name = name;
            asset.isAsset = true;
            return asset;
        }

        /// <summary>The asset as the requested type: a prefab's component when a component type is asked for.</summary>
        public static Object As(Object asset, Type type)
        {
            if (type == null || type.IsInstanceOfType(asset))
            {
                return asset;
            }
            GameObject go = asset as GameObject;
            if (go != null && typeof(Component).IsAssignableFrom(type))
            {
                return go.GetComponent(type);
            }
            return null;
        }

        /// <summary>The non-abstract class of that simple name deriving from baseType in any loaded assembly, or null.</summary>
        public static Type FindType(string name, Type baseType, bool fullName)
        {
            foreach (System.Reflection.Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types;
                try
                {
                    types = assembly.GetTypes();
                }
                catch (System.Reflection.ReflectionTypeLoadException e)
                {
                    types = e.Types.Where(t => t != null).ToArray();
                }
                foreach (Type t in types)
                {
                    if ((fullName ? t.FullName : t.Name) == name && !t.IsAbstract && baseType.IsAssignableFrom(t))
                    {
                        return t;
                    }
                }
            }
            return null;
        }
    }
}
