/*
 * Keeps text save files in a folder under the persistent data path, one file per key, either as
 * plain UTF-8 or AES-encrypted. Save writes the new bytes to a ".tmp" file beside the target and
 * then replaces or moves it over the old one, so a write that fails partway leaves the old file
 * untouched. An encrypted file is the four-byte marker, then the 16-byte IV, then the cipher text.
 * Read checks the marker to choose between decrypting and plain decoding.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

namespace GameClient
{
    /// <summary>
    /// Names of the save files kept by CacheFile (SubIslandMap is followed by the stage number).
    /// </summary>
    public enum EFileType
    {
        SaveData,
        HomeData,
        SaveDataSub,
        SubIslandMap,
    }

    /// <summary>
    /// Text files named by key in RootDir (the "Cache" folder under the persistent data folder).
    /// Save replaces a file whole (written aside, then moved in). An encrypted file holds a marker,
    /// a random IV and the AES-CBC bytes of the UTF-8 text; Read tells the two kinds apart.
    /// </summary>
    public static class CacheFile
    {
        private static readonly byte[] Marker = Encoding.ASCII.GetBytes("XCF1");
        /// <summary>
        /// The key is 32 bytes, a SHA-256 hash, so AES runs with a 256-bit key that is the same for
        /// every save; only the IV changes between saves.
        /// </summary>
        private static readonly byte[] Key = SHA256.Create().ComputeHash(Encoding.UTF8.GetBytes("GameClient.CacheFile"));

        public static string RootDir
        {
            get
            {
                var dir = Path.Combine(Application.persistentDataPath, "Cache");
                // CreateDirectory does nothing when the folder already exists, so every path
                // lookup also makes sure the folder is there.
                Directory.CreateDirectory(dir);
                return dir;
            }
        }

        public static bool IsFileExist(string key)
        {
            return File.Exists(PathOf(key));
        }

        /// <summary>
        /// False (and text null) when there is no file or it cannot be read.
        /// </summary>
        public static bool Read(string key, out string text)
        {
            text = null;
            var path = PathOf(key);
            if (!File.Exists(path))
            {
                return false;
            }
            try
            {
                var bytes = File.ReadAllBytes(path);
                // The choice rests on the marker alone; a decryption failure throws and is
                // reported through the catch like an I/O error.
                text = IsEncrypted(bytes) ? Decrypt(bytes) : Encoding.UTF8.GetString(bytes);
                return true;
            }
            catch (Exception e)
            {
                Debug.LogError("CacheFile: cannot read " + key + ": " + e.Message);
                text = null;
                return false;
            }
        }

        public static void Save(string key, string text, bool encrypt)
        {
            var path = PathOf(key);
            // Null text is saved like empty text: an empty plain file, or an encrypted file of 36
            // bytes (4 marker + 16 IV + one padding block of 16).
            var bytes = encrypt ? Encrypt(text ?? "") : Encoding.UTF8.GetBytes(text ?? "");
            var temp = path + ".tmp";
            File.WriteAllBytes(temp, bytes);
            if (File.Exists(path))
            {
                // File.Replace needs an existing destination, hence Move for a first save; the
                // null argument means no backup copy is kept.
                File.Replace(temp, path, null);
            }
            else
            {
                File.Move(temp, path);
            }
        }

        public static void DeleteFile(string key)
        {
            var path = PathOf(key);
            // Deleting a key with no file does nothing.
            if (File.Exists(path))
            {
                File.Delete(path);
            }
        }

        private static string PathOf(string key)
        {
            return Path.Combine(RootDir, key);
        }

        private static bool IsEncrypted(byte[] bytes)
        {
            // Anything under 20 bytes (4 marker + 16 IV) cannot hold an encrypted payload and is
            // read as plain text.
            if (bytes.Length < Marker.Length + 16)
            {
                return false;
            }
            for (int i = 0; i < Marker.Length; i++)
            {
                if (bytes[i] != Marker[i]) return false;
            }
            return true;
        }

        private static byte[] Encrypt(string text)
        {
            using (var aes = Aes.Create())
            {
                aes.Key = Key;
                // A fresh random IV on each save makes equal texts encrypt differently; it is
                // stored unencrypted because Decrypt needs it.
                aes.GenerateIV();
                var plain = Encoding.UTF8.GetBytes(text);
                byte[] cipher;
                using (var encryptor = aes.CreateEncryptor())
                {
                    cipher = encryptor.TransformFinalBlock(plain, 0, plain.Length);
                }
                var result = new byte[Marker.Length + aes.IV.Length + cipher.Length];
                Buffer.BlockCopy(Marker, 0, result, 0, Marker.Length);
                Buffer.BlockCopy(aes.IV, 0, result, Marker.Length, aes.IV.Length);
                Buffer.BlockCopy(cipher, 0, result, Marker.Length + aes.IV.Length, cipher.Length);
                return result;
            }
        }

        private static string Decrypt(byte[] bytes)
        {
            using (var aes = Aes.Create())
            {
                aes.Key = Key;
                // The 16 bytes match the AES block size that Encrypt wrote after the marker; both
                // sides rely on the default CBC mode and padding of Aes.Create.
                var iv = new byte[16];
                Buffer.BlockCopy(bytes, Marker.Length, iv, 0, iv.Length);
                aes.IV = iv;
                int offset = Marker.Length + iv.Length;
                using (var decryptor = aes.CreateDecryptor())
                {
                    return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(bytes, offset, bytes.Length - offset));
                }
            }
        }
    }
}
