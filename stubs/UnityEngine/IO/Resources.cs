// Stand-in for UnityEngine.Resources: assets read from a folder (JSON data assets, text, PNG) or built as placeholder prefabs.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
        static string root;

        internal static string Root
        {
            get
            {
                if (root == null)
                {
                    root = Environment.GetEnvironmentVariable("UNITY_RESOURCES");
                    if (string.IsNullOrEmpty(root))
                    {
                        root = Path.Combine(AppContext.BaseDirectory, "Resources");
                    }
                }
                return root;
            }
        }

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        public static T Load<T>(string path) where T : Object
        {
            return Load(path, typeof(T)) as T;
        }

        public static Object Load(string path, Type type)
        {
            string key = path.Trim('/');
            Object asset;
            if (!cache.TryGetValue(key, out asset) || asset == null)
            {
                asset = AssetFiles.Load(Root, key);
                // A path with no file still gives an object for a GameObject, component or plain
                // Object request: a placeholder prefab named after the last path segment, where
                // Unity returns null.
                if (asset == null && (type == typeof(Object) || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type)))
                {
                    asset = PlaceholderPrefab.Build(key.Substring(key.LastIndexOf('/') + 1));
                }
                else if (asset == null && type == typeof(AudioClip))
                {
                    // A sound that no file gives: a blank clip.
                    asset = AudioClip.Create(key.Substring(key.LastIndexOf('/') + 1), 1, 1, 44100, false);
                }
                if (asset == null)
                {
                    return null;
                }
                cache[key] = asset;
            }
            return AssetFiles.As(asset, type);
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            List<T> found = new List<T>();
            string folder = Path.Combine(Root, path.Trim('/'));
            foreach (string key in AssetFiles.Keys(folder))
            {
                T asset = Load(Path.Combine(path.Trim('/'), key).Replace('\\', '/'), typeof(T)) as T;
                if (asset != null)
                {
                    found.Add(asset);
                }
            }
            return found.ToArray();
        }

        /// <summary>Loads at once; the request is already done.</summary>
        public static ResourceRequest LoadAsync(string path, Type type)
        {
            return new ResourceRequest(Load(path, type));
        }

        /// <summary>
        /// Nothing is unloaded, and the operation is already done when returned; Unity frees
        /// unreferenced assets over later frames.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets()
        {
            return new ResourceRequest(null);
        }

        /// <summary>Every GameObject or component in the scene (inactive ones too) and in loaded assets.</summary>
        public static T[] FindObjectsOfTypeAll<T>() where T : Object
        {
            List<GameObject> roots = new List<GameObject>(Engine.SceneRoots);
            List<T> found = new List<T>();
            foreach (Object asset in cache.Values)
            {
                if (asset is GameObject)
                {
                    roots.Add((GameObject)asset);
                }
                else if (asset is T)
                {
                    found.Add((T)asset);
                }
            }
            foreach (GameObject go in roots)
            {
                foreach (Transform t in go.GetComponentsInChildren<Transform>(true))
                {
                    if (typeof(T) == typeof(GameObject))
                    {
                        found.Add(t.gameObject as T);
                    }
                    else if (typeof(Component).IsAssignableFrom(typeof(T)))
                    {
                        found.AddRange(t.GetComponents<T>());
                    }
                }
            }
            return found.ToArray();
        }
    }
}
