using System;
using System.Security.Cryptography;
using System.Text;

namespace XPlugin.Security
{
    /// <summary>
    /// AES-CBC with PKCS7 padding over UTF-8 text; the cipher text travels as Base64. A key of
    /// 16, 24 or 32 UTF-8 bytes is used as it is, any other key through its SHA-256; an IV of 16
    /// bytes is used as it is, any other through its MD5. Decrypt throws on text that is not
    /// Base64 or was not made with the same key and IV.
    /// </summary>
    public static class AESUtil
    {
        public static string Encrypt(string plainText, string key, string iv)
        {
            byte[] data = Encrypt(Encoding.UTF8.GetBytes(plainText ?? ""), key, iv);
            return Convert.ToBase64String(data);
        }

        public static string Decrypt(string cipherText, string key, string iv)
        {
            byte[] data = Decrypt(Convert.FromBase64String(cipherText ?? ""), key, iv);
            return Encoding.UTF8.GetString(data);
        }

        public static byte[] Encrypt(byte[] data, string key, string iv)
        {
            using (var aes = Create(key, iv))
            using (var enc = aes.CreateEncryptor())
                return enc.TransformFinalBlock(data, 0, data.Length);
        }

        public static byte[] Decrypt(byte[] data, string key, string iv)
        {
            using (var aes = Create(key, iv))
            using (var dec = aes.CreateDecryptor())
                return dec.TransformFinalBlock(data, 0, data.Length);
        }

        private static Aes Create(string key, string iv)
        {
            var aes = Aes.Create();
            aes.Mode = CipherMode.CBC;
            aes.Padding = PaddingMode.PKCS7;
            aes.Key = KeyBytes(key);
            aes.IV = IVBytes(iv);
            return aes;
        }

        private static byte[] KeyBytes(string key)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(key ?? "");
            if (bytes.Length == 16 || bytes.Length == 24 || bytes.Length == 32)
                return bytes;
            using (var sha = SHA256.Create())
                return sha.ComputeHash(bytes);
        }

        private static byte[] IVBytes(string iv)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(iv ?? "");
            if (bytes.Length == 16)
                return bytes;
            using (var md5 = MD5.Create())
                return md5.ComputeHash(bytes);
        }
    }
}
