/*
 * Compresses text with LZF (UTF-8 bytes, then runs of literals and back references of up to 8 KB
 * distance), and the exact inverse.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace AlleTo.Utils.Compression
{
    public static class StringCompress
    {
        private const int HashBits = 14;
        /// <summary>
        /// Back-reference distances are stored minus one in 13 bits, 5 in the control byte and 8 in
        /// the next byte, giving distances 1 to 8192.
        /// </summary>
        private const int MaxOffset = 1 << 13;
        /// <summary>
        /// Lengths are stored minus two: a 7 in the control's top three bits means an extra byte
        /// adds up to 255, so a match is at most 264 bytes.
        /// </summary>
        private const int MaxLength = 2 + 7 + 255;

        public static byte[] CompressCLZF2(string text)
        {
            byte[] input = Encoding.UTF8.GetBytes(text);
            List<byte> output = new List<byte>(input.Length + 16);
            int[] table = new int[1 << HashBits];
            for (int k = 0; k < table.Length; k++)
            {
                // -1 marks a hash slot that has not yet seen a position.
                table[k] = -1;
            }

            int i = 0;
            int literalStart = 0;
            // Each step hashes three bytes, so the last two bytes are never matched and leave
            // through the final AddLiterals.
            while (i + 2 < input.Length)
            {
                int hash = (int)(((uint)(input[i] << 16 | input[i + 1] << 8 | input[i + 2]) * 2654435761u) >> (32 - HashBits));
                int reference = table[hash];
                // Each slot keeps only the latest position; since different triples can share a
                // slot, the bytes are compared again before a match is taken.
                table[hash] = i;
                int offset = i - reference - 1;
                if (reference >= 0 && offset < MaxOffset && input[reference] == input[i] && input[reference + 1] == input[i + 1] && input[reference + 2] == input[i + 2])
                {
                    AddLiterals(output, input, literalStart, i);
                    int length = 3;
                    int max = Math.Min(input.Length - i, MaxLength);
                    while (length < max && input[reference + length] == input[i + length])
                    {
                        length++;
                    }
                    int code = length - 2;
                    if (code < 7)
                    {
                        // For length 5 and offset 300 the code is 3, written as 97 (3<<5 | 1) and
                        // then 44; reference control bytes are always at least 32, which is how
                        // the decoder tells them from literal runs.
                        output.Add((byte)((code << 5) | (offset >> 8)));
                    }
                    else
                    {
                        output.Add((byte)((7 << 5) | (offset >> 8)));
                        output.Add((byte)(code - 7));
                    }
                    output.Add((byte)offset);
                    i += length;
                    literalStart = i;
                }
                else
                {
                    i++;
                }
            }
            AddLiterals(output, input, literalStart, input.Length);
            return output.ToArray();
        }

        public static string DecompressCLZF2(byte[] data)
        {
            List<byte> output = new List<byte>(data.Length * 2);
            int i = 0;
            while (i < data.Length)
            {
                int control = data[i++];
                // Below 32 the control byte is a literal count minus one.
                if (control < 32)
                {
                    for (int k = 0; k <= control; k++)
                    {
                        output.Add(data[i++]);
                    }
                }
                else
                {
                    int length = control >> 5;
                    if (length == 7)
                    {
                        length += data[i++];
                    }
                    int start = output.Count - ((control & 0x1f) << 8) - data[i++] - 1;
                    // Copying byte by byte lets a copy overlap its own output: after "ab", a
                    // reference of distance 2 and length 4 gives "ababab".
                    for (int k = 0; k < length + 2; k++)
                    {
                        output.Add(output[start + k]);
                    }
                }
            }
            return Encoding.UTF8.GetString(output.ToArray());
        }

        private static void AddLiterals(List<byte> output, byte[] input, int start, int end)
        {
            while (start < end)
            {
                int count = Math.Min(32, end - start);
                // A run header holds the count minus one, so 70 literals go out as runs of 32, 32
                // and 6, headed by 31, 31 and 5.
                output.Add((byte)(count - 1));
                for (int k = 0; k < count; k++)
                {
                    output.Add(input[start + k]);
                }
                start += count;
            }
        }
    }
}
