/*
 * A serializable reference to a texture by its Resources path, or by its name in an asset bundle
 * when one is set.
 */
using UnityEngine;

[System.Serializable]
public class TextureReference : UWeakReference<Texture2D>
{
    public AssetBundle bundle;

    protected override Texture2D Load()
    {
        if (bundle != null)
        {
            return bundle.LoadAsset<Texture2D>(System.IO.Path.GetFileName(path));
        }
        return base.Load();
    }

    public static implicit operator Texture2D(TextureReference reference)
    {
        return reference == null ? null : reference.Object;
    }
}
