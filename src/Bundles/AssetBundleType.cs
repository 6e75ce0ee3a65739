/*
 * Kinds of content an asset bundle can carry.
 */
namespace Bundles
{
    public enum AssetBundleType
    {
        Localization,
        Achievement,
    }
}
