/*
 * Set methods turn their value into invariant text and pass it through SetString, which encrypts
 * it with AESUtil under the fixed Key and IV. Get methods call TryGet to decrypt, then parse the
 * text back to the asked type. Set and Get share the same text formats and the same Key and IV, so
 * a value reads back as it was written. Changing Key or IV makes every stored entry fail to
 * decrypt, and each Get then gives its default.
 */
using System;
using System.Globalization;
using System.Security.Cryptography;
using UnityEngine;

namespace XPlugin.Security
{
    /// <summary>
    /// Typed settings over the engine's PlayerPrefs, each value stored AES-encrypted (AESUtil, with
    /// this class's key and IV) as a string under the plain key. A value is written as its
    /// invariant text, so any Get reads back what the matching Set wrote; a missing key, a value
    /// that does not decrypt (e.g. written by plain PlayerPrefs) or one that does not parse as the
    /// asked type gives the default.
    /// </summary>
    public static class PlayerPrefsAES
    {
        private const string Key = "XPlugin.Security.PlayerPrefsAES";
        private const string IV = "XPlugin.Security";

        /// <summary>
        /// True for any PlayerPrefs entry under the key, even one this class did not write, so a
        /// true answer does not promise that a Get returns the stored value.
        /// </summary>
        public static bool hasKey(string key)
        {
            return PlayerPrefs.HasKey(key);
        }

        public static void SetString(string key, string value)
        {
            PlayerPrefs.SetString(key, AESUtil.Encrypt(value ?? "", Key, IV));
        }

        public static string GetString(string key, string defaultValue = "")
        {
            return TryGet(key, out string text) ? text : defaultValue;
        }

        public static void SetBool(string key, bool value)
        {
            SetString(key, value ? "1" : "0");
        }

        public static bool GetBool(string key, bool defaultValue = false)
        {
            // Only the exact texts "1" and "0" that SetBool writes are read as a bool; any other
            // decrypted text gives the default.
            if (!TryGet(key, out string text))
                return defaultValue;
            if (text == "1")
                return true;
            return text == "0" ? false : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            SetString(key, value.ToString(CultureInfo.InvariantCulture));
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            // NumberStyles.Integer accepts a sign and surrounding whitespace; a number outside the
            // int range fails TryParse and gives the default.
            return TryGet(key, out string text) && int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out int v)
                ? v
                : defaultValue;
        }

        public static void SetLong(string key, long value)
        {
            SetString(key, value.ToString(CultureInfo.InvariantCulture));
        }

        public static long GetLong(string key, long defaultValue = 0L)
        {
            return TryGet(key, out string text) && long.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out long v)
                ? v
                : defaultValue;
        }

        public static void SetFloat(string key, float value)
        {
            // The "R" round-trip format writes enough digits for float.TryParse to give back the
            // same float.
            SetString(key, value.ToString("R", CultureInfo.InvariantCulture));
        }

        public static float GetFloat(string key, float defaultValue = 0f)
        {
            return TryGet(key, out string text) && float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out float v)
                ? v
                : defaultValue;
        }

        public static void SetDouble(string key, double value)
        {
            SetString(key, value.ToString("R", CultureInfo.InvariantCulture));
        }

        public static double GetDouble(string key, double defaultValue = 0d)
        {
            return TryGet(key, out string text) && double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out double v)
                ? v
                : defaultValue;
        }

        private static bool TryGet(string key, out string text)
        {
            text = null;
            if (!PlayerPrefs.HasKey(key))
                return false;
            string stored = PlayerPrefs.GetString(key, "");
            // An empty stored string counts as missing, and no decryption is tried.
            if (string.IsNullOrEmpty(stored))
                return false;
            // Only FormatException (not Base64) and CryptographicException (wrong key, IV or
            // padding) become a miss; any other exception reaches the caller.
            try
            {
                text = AESUtil.Decrypt(stored, Key, IV);
                return true;
            }
            catch (FormatException)
            {
                return false;
            }
            catch (CryptographicException)
            {
                return false;
            }
        }
    }
}
