// Stand-in for UnityEngine.Texture2D: real 8-bit RGBA pixels (row 0 at the bottom), PNG load and encode.
namespace UnityEngine
{
    public class Texture2D : Texture
    {
        Color32[] pixels;

        public Texture2D(int width, int height)
        {
            Resize(width, height);
        }

        public Texture2D(int width, int height, TextureFormat format, bool mipChain)
            : this(width, height)
        {
        }

        void Resize(int w, int h)
        {
            pixelWidth = w;
            pixelHeight = h;
            pixels = new Color32[w * h];
        }

        public Color32[] GetPixels32()
        {
            return (Color32[])pixels.Clone();
        }

        public void SetPixels32(Color32[] colors)
        {
            System.Array.Copy(colors, pixels, System.Math.Min(colors.Length, pixels.Length));
        }

        /// <summary>Nothing is uploaded anywhere; the pixels are already what GetPixels32 returns.</summary>
        public void Apply()
        {
        }

        /// <summary>Copies from RenderTexture.active: what a Blit put there, else (nothing is rendered) opaque black.</summary>
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps = true)
        {
            for (int y = 0; y < (int)source.height; y++)
            {
                for (int x = 0; x < (int)source.width; x++)
                {
                    int px = destX + x;
                    int py = destY + y;
                    int sx = (int)source.x + x;
                    int sy = (int)source.y + y;
                    RenderTexture rt = RenderTexture.active;
                    if (px >= 0 && py >= 0 && px < pixelWidth && py < pixelHeight)
                    {
                        bool inside = rt != null && rt.pixels != null && sx >= 0 && sy >= 0 && sx < rt.width && sy < rt.height;
                        pixels[py * pixelWidth + px] = inside ? rt.pixels[sy * rt.width + sx] : new Color32(0, 0, 0, 255);
                    }
                }
            }
        }

        /// <summary>Replaces size and pixels with the decoded PNG; false (texture unchanged) when it is not a PNG this reads.</summary>
        public bool LoadImage(byte[] data)
        {
            int w;
            int h;
            Color32[] decoded = Png.Decode(data, out w, out h);
            if (decoded == null)
            {
                return false;
            }
            pixelWidth = w;
            pixelHeight = h;
            pixels = decoded;
            return true;
        }

        public byte[] EncodeToPNG()
        {
            return Png.Encode(pixels, pixelWidth, pixelHeight);
        }

        static Texture2D white;

        /// <summary>A 4x4 white texture, one for the whole run.</summary>
        public static Texture2D whiteTexture
        {
            get
            {
                if (white == null)
                {
                    white = new Texture2D(4, 4);
                    white.SetPixels32(System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Repeat(new Color32(255, 255, 255, 255), 16)));
                }
                return white;
            }
        }

        public Color[] GetPixels()
        {
            return GetPixels(0, 0, pixelWidth, pixelHeight);
        }

        /// <summary>The block's pixels row by row from its bottom left.</summary>
        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            Color[] block = new Color[blockWidth * blockHeight];
            for (int j = 0; j < blockHeight; j++)
            {
                for (int i = 0; i < blockWidth; i++)
                {
                    block[j * blockWidth + i] = pixels[(y + j) * pixelWidth + x + i];
                }
            }
            return block;
        }

        public void SetPixels(Color[] colors)
        {
            for (int i = 0; i < System.Math.Min(colors.Length, pixels.Length); i++)
            {
                pixels[i] = colors[i];
            }
        }
    }
}
