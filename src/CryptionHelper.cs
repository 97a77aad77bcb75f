/*
 * Symmetric encryption of short values for links (unsubscribe, subscribe-confirm): AES with a key
 * and IV derived from the key text; the cipher is written as hex so it is safe in a URL.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace NorteNor.Modules.xBlog
{
    public static class CryptionHelper
    {
        private static ICryptoTransform Create(string Key, bool Encrypt)
        {
            using (Aes aes = Aes.Create())
            using (SHA256 sha = SHA256.Create())
            using (MD5 md5 = MD5.Create())
            {
                byte[] key = sha.ComputeHash(Encoding.UTF8.GetBytes(Key));
                byte[] iv = md5.ComputeHash(key);
                return Encrypt ? aes.CreateEncryptor(key, iv) : aes.CreateDecryptor(key, iv);
            }
        }

        public static string EncryptString1(string Value, string Key)
        {
            byte[] data = Encoding.UTF8.GetBytes(Value);
            using (ICryptoTransform t = Create(Key, true))
            {
                return string.Concat(t.TransformFinalBlock(data, 0, data.Length).Select(b => b.ToString("x2")));
            }
        }

        /// <summary>
        /// Throws on a cipher that was not made with this key.
        /// </summary>
        public static string DecryptString1(string Value, string Key)
        {
            byte[] data = Enumerable.Range(0, Value.Length / 2).Select(i => Convert.ToByte(Value.Substring(i * 2, 2), 16)).ToArray();
            using (ICryptoTransform t = Create(Key, false))
            {
                return Encoding.UTF8.GetString(t.TransformFinalBlock(data, 0, data.Length));
            }
        }
    }
}
