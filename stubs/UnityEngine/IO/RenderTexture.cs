// Stand-in for UnityEngine.RenderTexture: a sized target that cameras "render" into; nothing is drawn. Graphics.Blit
// gives it the pixels of a texture (RenderTextureFormat, RenderTextureReadWrite: the members the code names).
namespace UnityEngine
{
    public class RenderTexture : Texture
    {
        public static RenderTexture active;

        // What a Blit put here (row 0 at the bottom); null while nothing was, which reads as opaque black.
        internal Color32[] pixels;

        RenderTexture(int width, int height)
        {
            pixelWidth = width;
            pixelHeight = height;
        }

        public static RenderTexture GetTemporary(int width, int height, int depthBuffer)
        {
            return new RenderTexture(width, height);
        }

        public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format, RenderTextureReadWrite readWrite)
        {
            return new RenderTexture(width, height);
        }

        public static void ReleaseTemporary(RenderTexture temp)
        {
        }
    }

    public enum RenderTextureFormat
    {
        ARGB32 = 0
    }

    public enum RenderTextureReadWrite
    {
        Default = 0,
        Linear = 1,
        sRGB = 2
    }
}
