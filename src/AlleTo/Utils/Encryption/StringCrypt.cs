/*
 * Scrambles strings with a repeating-key XOR and can Base64-encode the result. Decrypt undoes
 * Encrypt's steps in reverse order.
 */
using System.Text;
using AlleTo.Utils.Encryption.Base64;

namespace AlleTo.Utils.Encryption
{
    public class StringCrypt
    {

        public StringCrypt() {}

        /// <summary>
        /// The XOR output is turned into UTF-8 bytes before encoding, as Decrypt reads them back.
        /// </summary>
        public static string Encrypt(string unencryptedString, string key, bool base64EncodeFlag = true)
        {
            string encString = Xor(unencryptedString, key);
            if (base64EncodeFlag)
            {
                Base64Encoder encoder = new Base64Encoder(Encoding.UTF8.GetBytes(encString));
                encString = new string(encoder.GetEncoded());
            }
            return encString;
        }

        /// <summary>
        /// The decoded bytes are read back as UTF-8 text before the XOR.
        /// </summary>
        public static string Decrypt(string encryptedString, string key, bool base64EncodeFlag = true)
        {
            string decodedString;

            if (base64EncodeFlag){

                Base64Decoder decoder = new Base64Decoder(encryptedString.ToCharArray());
                decodedString = Xor(Encoding.UTF8.GetString(decoder.GetDecoded()), key);

            } else {

                decodedString = Xor(encryptedString, key);

            }

            return decodedString;
        }

        /// <summary>
        /// XOR with the same key undoes itself: 'A' (65) ^ 'k' (107) = 42, and 42 ^ 107 = 65. key
        /// must be non-empty, because i % 0 throws.
        /// </summary>
        private static string Xor(string source, string key)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < source.Length; i++)
            {
                sb.Append((char) (source[i] ^ key[i % key.Length]));
            }
            return sb.ToString();
        }
    }
}
