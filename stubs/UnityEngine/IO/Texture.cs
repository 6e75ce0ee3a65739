// Stand-in for UnityEngine.Texture: base of textures, holding a size.
namespace UnityEngine
{
    public class Texture : Object
    {
        protected int pixelWidth;
        protected int pixelHeight;

        public int width
        {
            get { return pixelWidth; }
        }

        public int height
        {
            get { return pixelHeight; }
        }
    }

    // Stand-in for UnityEngine.TextureFormat: the members the code names; pixels are always kept as 8-bit RGBA.
    public enum TextureFormat
    {
        ARGB32 = 5,
        RGB24 = 3,
        RGBA32 = 4,
        DXT5 = 12
    }
}
