// Stand-in for UnityEngine.AssetBundle: a folder of asset files read like Resources, asset names being file names.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public class AssetBundle : Object
    {
        readonly string folder;
        readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        AssetBundle(string folder)
        {
            this.folder = folder;
        }

        public Object LoadAsset(string name, Type type)
        {
            foreach (string key in AssetFiles.Keys(folder))
            {
                // Only the file name is compared, without its folder or extension; Unity's
                // LoadAsset also accepts the asset's path.
                if (string.Equals(Path.GetFileName(key), name, StringComparison.OrdinalIgnoreCase))
                {
                    return AssetFiles.As(Get(key), type);
                }
            }
            return null;
        }

        public T LoadAsset<T>(string name) where T : Object
        {
            return LoadAsset(name, typeof(T)) as T;
        }

        public T[] LoadAllAssets<T>() where T : Object
        {
            List<T> found = new List<T>();
            foreach (string key in AssetFiles.Keys(folder))
            {
                T asset = AssetFiles.As(Get(key), typeof(T)) as T;
                if (asset != null)
                {
                    found.Add(asset);
                }
            }
            return found.ToArray();
        }

        Object Get(string key)
        {
            Object asset;
            if (!loaded.TryGetValue(key, out asset))
            {
                asset = AssetFiles.Load(folder, key);
                loaded[key] = asset;
            }
            return asset;
        }
    }
}
