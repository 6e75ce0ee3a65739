/*
 * Decodes standard Base64 text back to its bytes, through the framework's Convert.
 */
using System;

namespace AlleTo.Utils.Encryption.Base64
{
    public class Base64Decoder
    {
        private readonly char[] input;

        public Base64Decoder(char[] input)
        {
            this.input = input;
        }

        public byte[] GetDecoded()
        {
            return Convert.FromBase64CharArray(input, 0, input.Length);
        }
    }
}
