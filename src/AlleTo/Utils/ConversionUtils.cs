/*
 * Reads "byte strings": hexadecimal text, two characters per byte ("0A1B" is 0x0A, 0x1B).
 */
using System;

namespace AlleTo.Utils
{
    public static class ConversionUtils
    {
        public enum ConversionType
        {
            BYTES,
            UINT_8
        }

        /// <summary>
        /// BYTES gives a byte[] of every pair; UINT_8 gives the first pair as a boxed byte.
        /// </summary>
        public static object FromByteString(string byteString, ConversionType type)
        {
            byte[] bytes = Convert.FromHexString(byteString);
            if (type == ConversionType.UINT_8)
            {
                return bytes[0];
            }
            return bytes;
        }
    }
}
