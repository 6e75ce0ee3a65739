/*
 * Standard Base64 (with '=' padding) of a byte array, through the framework's Convert.
 */
using System;

namespace AlleTo.Utils.Encryption.Base64
{
    public class Base64Encoder
    {
        private readonly byte[] input;

        public Base64Encoder(byte[] input)
        {
            this.input = input;
        }

        public char[] GetEncoded()
        {
            return Convert.ToBase64String(input).ToCharArray();
        }
    }
}
