// Stand-in for UnityEngine.RenderTexture: a sized target that cameras "render" into; nothing is drawn.
namespace UnityEngine
{
    public class RenderTexture : Texture
    {
        public static RenderTexture active;

        RenderTexture(int width, int height)
        {
            pixelWidth = width;
            pixelHeight = height;
        }

        public static RenderTexture GetTemporary(int width, int height, int depthBuffer)
        {
            return new RenderTexture(width, height);
        }

        public static void ReleaseTemporary(RenderTexture temp)
        {
        }
    }
}
