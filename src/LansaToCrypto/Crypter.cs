/*
 * Encrypts text into a file and reads it back with RC4, and hashes text with SHA-1. Both file
 * methods turn the text into UTF-8 bytes and pass them through the same RC4 routine; as RC4 only
 * XORs a key stream over the data, running it again with the same key restores the input, so
 * LoadAndDecryptRC4 returns what EncryptAndSaveRC4 wrote with that key.
 */
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace LansaToCrypto
{
    /// <summary>
    /// RC4 text files and the SHA-1 hash the login sends. A bare file name is taken from the
    /// documents folder; a full path is used as it is.
    /// </summary>
    public static class Crypter
    {
        public static void EncryptAndSaveRC4(string fileName, string content, string key)
        {
            File.WriteAllBytes(PathUtil.Instance.GetDocumentFilePath(fileName), RC4(Encoding.UTF8.GetBytes(content), key));
        }

        public static string LoadAndDecryptRC4(string fileName, string key)
        {
            return Encoding.UTF8.GetString(RC4(File.ReadAllBytes(PathUtil.Instance.GetDocumentFilePath(fileName)), key));
        }

        /// <summary>
        /// Lower-case hexadecimal SHA-1 of the UTF-8 text.
        /// </summary>
        public static string GetSha1Hash(string text)
        {
            using (var sha1 = SHA1.Create())
            {
                var hash = sha1.ComputeHash(Encoding.UTF8.GetBytes(text));
                var builder = new StringBuilder(hash.Length * 2);

                foreach (var b in hash)
                {
                    // "x2" gives two lower-case hex digits per byte, so the 20-byte SHA-1 hash
                    // becomes a 40-character string.
                    builder.Append(b.ToString("x2"));
                }

                return builder.ToString();
            }
        }

        private static byte[] RC4(byte[] data, string key)
        {
            var keyBytes = Encoding.UTF8.GetBytes(key);
            var s = new byte[256];

            for (int i = 0; i < 256; i++)
            {
                s[i] = (byte)i;
            }

            // Key scheduling: the key bytes, repeated cyclically, shuffle the identity
            // permutation; an empty key throws DivideByZeroException at the modulo.
            for (int i = 0, j = 0; i < 256; i++)
            {
                j = (j + s[i] + keyBytes[i % keyBytes.Length]) & 255;
                (s[i], s[j]) = (s[j], s[i]);
            }

            var output = new byte[data.Length];

            // Each output byte is the input byte XOR the next key-stream byte, and the permutation
            // keeps changing, so the output has the input's length and each position gets its own
            // stream byte.
            for (int n = 0, i = 0, j = 0; n < data.Length; n++)
            {
                i = (i + 1) & 255;
                j = (j + s[i]) & 255;
                (s[i], s[j]) = (s[j], s[i]);
                output[n] = (byte)(data[n] ^ s[(s[i] + s[j]) & 255]);
            }

            return output;
        }
    }
}
