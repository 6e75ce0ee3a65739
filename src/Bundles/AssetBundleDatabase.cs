/*
 * Index of the asset bundles the app has loaded, by descriptor. The app ships no downloadable
 * bundles, so the database is complete from the start and holds none, and OnUpdated, which
 * announces new bundles, is never raised.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Bundles
{
    public static class AssetBundleDatabase
    {
        private static Dictionary<AssetBundleDescriptor, AssetBundle> bundles = new Dictionary<AssetBundleDescriptor, AssetBundle>();

        public static event GenericEventHandler OnUpdated;

        /// <summary>
        /// True once every known bundle is loaded.
        /// </summary>
        public static bool Loaded
        {
            get
            {
                return true;
            }
        }

        public static List<AssetBundleDescriptor> GetDescriptorsByType(AssetBundleType type)
        {
            List<AssetBundleDescriptor> descriptors = new List<AssetBundleDescriptor>();
            foreach (AssetBundleDescriptor descriptor in bundles.Keys)
            {
                if (descriptor.type == type)
                    descriptors.Add(descriptor);
            }
            return descriptors;
        }

        public static AssetBundle GetBundleByDescriptor(AssetBundleDescriptor descriptor)
        {
            AssetBundle bundle;
            bundles.TryGetValue(descriptor, out bundle);
            return bundle;
        }
    }
}
