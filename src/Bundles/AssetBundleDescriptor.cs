/*
 * Describes one asset bundle known to the AssetBundleDatabase: its name and the kind of content it
 * carries.
 */
using System;

namespace Bundles
{
    [Serializable]
    public class AssetBundleDescriptor
    {
        public string name;
        public AssetBundleType type;
    }
}
