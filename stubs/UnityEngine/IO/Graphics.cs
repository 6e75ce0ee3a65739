// Stand-in for UnityEngine.Graphics: Blit copies a texture's pixels into a render texture, scaled bilinearly to its
// size as the GPU samples it, and makes that render texture the active one.
namespace UnityEngine
{
    public static class Graphics
    {
        public static void Blit(Texture source, RenderTexture dest)
        {
            Texture2D texture = source as Texture2D;
            RenderTexture rt = source as RenderTexture;
            Color32[] from = texture != null ? texture.GetPixels32() : rt != null ? rt.pixels : null;
            dest.pixels = new Color32[dest.width * dest.height];
            for (int y = 0; y < dest.height; y++)
            {
                for (int x = 0; x < dest.width; x++)
                {
                    dest.pixels[y * dest.width + x] = from == null ? new Color32(0, 0, 0, 255) : Sample(from, source.width, source.height, (x + 0.5f) / dest.width, (y + 0.5f) / dest.height);
                }
            }
            RenderTexture.active = dest;
        }

        // Bilinear sample at (u, v) in 0..1, clamped at the edges.
        static Color Sample(Color32[] pixels, int width, int height, float u, float v)
        {
            float fx = Mathf.Clamp(u * width - 0.5f, 0f, width - 1);
            float fy = Mathf.Clamp(v * height - 0.5f, 0f, height - 1);
            int x0 = (int)fx, y0 = (int)fy;
            int x1 = System.Math.Min(x0 + 1, width - 1), y1 = System.Math.Min(y0 + 1, height - 1);
            Color bottom = Color.Lerp(pixels[y0 * width + x0], pixels[y0 * width + x1], fx - x0);
            Color top = Color.Lerp(pixels[y1 * width + x0], pixels[y1 * width + x1], fx - x0);
            return Color.Lerp(bottom, top, fy - y0);
        }
    }
}
