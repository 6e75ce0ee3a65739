// Part of the stand-in for Texture2D: a small PNG codec (8-bit gray, gray+alpha, RGB, RGBA, palette; non-interlaced) over ZLibStream.
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
    internal static class Png
    {
        static readonly byte[] Signature = { 137, 80, 78, 71, 13, 10, 26, 10 };
        static uint[] crcTable;

        /// <summary>Pixels bottom row first, or null when the data is not a PNG this reads.</summary>
        public static Color32[] Decode(byte[] data, out int width, out int height)
        {
            width = 0;
            height = 0;
            if (data == null || data.Length < 8 || !data.AsSpan(0, 8).SequenceEqual(Signature))
            {
                return null;
            }
            int colorType = 0;
            int interlace = 0;
            int bitDepth = 0;
            byte[] palette = new byte[0];
            byte[] alphas = new byte[0];
            MemoryStream idat = new MemoryStream();
            for (int pos = 8; pos + 8 <= data.Length;)
            {
                int length = ReadInt(data, pos);
                string type = Encoding.ASCII.GetString(data, pos + 4, 4);
                int start = pos + 8;
                if (type == "IHDR")
                {
                    width = ReadInt(data, start);
                    height = ReadInt(data, start + 4);
                    bitDepth = data[start + 8];
                    colorType = data[start + 9];
                    interlace = data[start + 12];
                }
                else if (type == "PLTE")
                {
                    palette = data.AsSpan(start, length).ToArray();
                }
                else if (type == "tRNS")
                {
                    alphas = data.AsSpan(start, length).ToArray();
                }
                else if (type == "IDAT")
                {
                    idat.Write(data, start, length);
                }
                else if (type == "IEND")
                {
                    break;
                }
                pos = start + length + 4;
            }
            int channels = colorType == 0 ? 1 : colorType == 2 ? 3 : colorType == 3 ? 1 : colorType == 4 ? 2 : colorType == 6 ? 4 : 0;
            // Only 8-bit, non-interlaced images pass this check and all others give null, so
            // LoadImage returns false for 1-, 2-, 4- or 16-bit and interlaced PNGs that Unity
            // reads.
            if (bitDepth != 8 || interlace != 0 || channels == 0 || width <= 0 || height <= 0)
            {
                return null;
            }
            int stride = width * channels;
            byte[] raw = new byte[height * (stride + 1)];
            idat.Position = 0;
            using (ZLibStream z = new ZLibStream(idat, CompressionMode.Decompress))
            {
                // When the compressed data is too short, ReadExactly throws instead of giving
                // null, so a truncated PNG throws here where Unity's LoadImage returns false.
                z.ReadExactly(raw, 0, raw.Length);
            }
            byte[] rows = Unfilter(raw, height, stride, channels);
            Color32[] pixels = new Color32[width * height];
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    int i = y * stride + x * channels;
                    Color32 c;
                    if (colorType == 3)
                    {
                        int p = rows[i];
                        byte a = p < alphas.Length ? alphas[p] : (byte)255;
                        c = new Color32(palette[p * 3], palette[p * 3 + 1], palette[p * 3 + 2], a);
                    }
                    else if (channels <= 2)
                    {
                        c = new Color32(rows[i], rows[i], rows[i], channels == 2 ? rows[i + 1] : (byte)255);
                    }
                    else
                    {
                        c = new Color32(rows[i], rows[i + 1], rows[i + 2], channels == 4 ? rows[i + 3] : (byte)255);
                    }
                    pixels[(height - 1 - y) * width + x] = c;
                }
            }
            return pixels;
        }

        static byte[] Unfilter(byte[] raw, int height, int stride, int bpp)
        {
            byte[] rows = new byte[height * stride];
            for (int y = 0; y < height; y++)
            {
                int filter = raw[y * (stride + 1)];
                int src = y * (stride + 1) + 1;
                int dst = y * stride;
                for (int x = 0; x < stride; x++)
                {
                    int a = x >= bpp ? rows[dst + x - bpp] : 0;
                    int b = y > 0 ? rows[dst - stride + x] : 0;
                    int c = x >= bpp && y > 0 ? rows[dst - stride + x - bpp] : 0;
                    int predictor;
                    switch (filter)
                    {
                        case 1: predictor = a; break;
                        case 2: predictor = b; break;
                        case 3: predictor = (a + b) / 2; break;
                        case 4: predictor = Paeth(a, b, c); break;
                        default: predictor = 0; break;
                    }
                    rows[dst + x] = (byte)(raw[src + x] + predictor);
                }
            }
            return rows;
        }

        static int Paeth(int a, int b, int c)
        {
            int p = a + b - c;
            int pa = Math.Abs(p - a);
            int pb = Math.Abs(p - b);
            int pc = Math.Abs(p - c);
            return pa <= pb && pa <= pc ? a : pb <= pc ? b : c;
        }

        /// <summary>An 8-bit RGBA PNG of pixels given bottom row first.</summary>
        public static byte[] Encode(Color32[] pixels, int width, int height)
        {
            MemoryStream compressed = new MemoryStream();
            using (ZLibStream z = new ZLibStream(compressed, CompressionLevel.Optimal, true))
            {
                byte[] row = new byte[width * 4 + 1];
                for (int y = height - 1; y >= 0; y--)
                {
                    for (int x = 0; x < width; x++)
                    {
                        Color32 c = pixels[y * width + x];
                        row[1 + x * 4] = c.r;
                        row[2 + x * 4] = c.g;
                        row[3 + x * 4] = c.b;
                        row[4 + x * 4] = c.a;
                    }
                    z.Write(row, 0, row.Length);
                }
            }
            byte[] header = new byte[13];
            WriteInt(header, 0, width);
            WriteInt(header, 4, height);
            header[8] = 8;
            header[9] = 6;
            MemoryStream png = new MemoryStream();
            png.Write(Signature, 0, Signature.Length);
            WriteChunk(png, "IHDR", header);
            WriteChunk(png, "IDAT", compressed.ToArray());
            WriteChunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static void WriteChunk(Stream s, string type, byte[] body)
        {
            byte[] chunk = new byte[body.Length + 12];
            WriteInt(chunk, 0, body.Length);
            Encoding.ASCII.GetBytes(type, 0, 4, chunk, 4);
            body.CopyTo(chunk, 8);
            WriteInt(chunk, body.Length + 8, (int)Crc(chunk, 4, body.Length + 4));
            s.Write(chunk, 0, chunk.Length);
        }

        static uint Crc(byte[] data, int offset, int count)
        {
            if (crcTable == null)
            {
                uint[] table = new uint[256];
                for (uint n = 0; n < 256; n++)
                {
                    uint c = n;
                    for (int k = 0; k < 8; k++)
                    {
                        c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
                    }
                    table[n] = c;
                }
                crcTable = table;
            }
            uint crc = 0xFFFFFFFFu;
            for (int i = offset; i < offset + count; i++)
            {
                crc = crcTable[(crc ^ data[i]) & 0xFF] ^ (crc >> 8);
            }
            return crc ^ 0xFFFFFFFFu;
        }

        static int ReadInt(byte[] data, int pos)
        {
            return (data[pos] << 24) | (data[pos + 1] << 16) | (data[pos + 2] << 8) | data[pos + 3];
        }

        static void WriteInt(byte[] data, int pos, int value)
        {
            data[pos] = (byte)(value >> 24);
            data[pos + 1] = (byte)(value >> 16);
            data[pos + 2] = (byte)(value >> 8);
            data[pos + 3] = (byte)value;
        }
    }
}
