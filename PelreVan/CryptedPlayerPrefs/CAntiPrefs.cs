namespace PelreVan.CryptedPlayerPrefs
{
    using System;
    using System.Reflection;
    using UnityEngine;

    /// <summary>
    /// Every preference name and value is stored as an encrypted string under the current key and
    /// salt. Changing either leaves earlier entries unreachable.
    /// </summary>
    public static class CAntiPrefs
    {
        /// <summary>
        /// Deletes all of the keys in the Player Preferences
        /// </summary>
        public static void DeleteAllKeys()
        {
            // Removes every preference, including ones not written through this class.
            PlayerPrefs.DeleteAll();
        }

        /// <summary>
        /// Deletes the specific key
        /// </summary>
        /// <param name="Key">The specific key to delete</param>
        public static void DeleteKey(string Key)
        {
            // Encrypt and Decrypt are private and looked up by name. Renaming them makes GetMethod
            // return null and breaks every method here. Their exceptions arrive wrapped in
            // TargetInvocationException.
            var Method = typeof(CAntiKeys).GetMethod("Encrypt", BindingFlags.Static | BindingFlags.NonPublic);
            // This finds the entry only because encryption is deterministic: a given name always
            // maps to the same stored key.
            PlayerPrefs.DeleteKey((string)Method.Invoke(null, new object[] { Key, CAntiKeys.GetPrefsKey(), CAntiKeys.GetPrefsSalt() }));
        }

        /// <summary>
        /// Sets a String in Player Preferences with the game Key and Salt
        /// </summary>
        /// <param name="Key">The exact name you want to give to the Preference</param>
        /// <param name="Value">The String value you want to store in the Preference</param>
        public static string SetString(string Key, string Value)
        {
            var Method = typeof(CAntiKeys).GetMethod("Encrypt", BindingFlags.Static | BindingFlags.NonPublic);
            PlayerPrefs.SetString((string)Method.Invoke(null, new object[] { Key, CAntiKeys.GetPrefsKey(), CAntiKeys.GetPrefsSalt() }), (string)Method.Invoke(null, new object[] { Value, CAntiKeys.GetPrefsKey(), CAntiKeys.GetPrefsSalt() }));
            return Value;
        }

        /// <summary>
        /// Gets a String in Player Preferences with the Key and Salt used in the game
        /// </summary>
        /// <param name="Key">The exact name of the Key you want to get</param>
        public static string GetString(string Key)
        {
            var MethodEncrypt = typeof(CAntiKeys).GetMethod("Encrypt", BindingFlags.Static | BindingFlags.NonPublic);
            var MethodDecrypt = typeof(CAntiKeys).GetMethod("Decrypt", BindingFlags.Static | BindingFlags.NonPublic);
            // The stored key is the encrypted name, and the stored value is decrypted with the
            // same key and salt.
            return (string)MethodDecrypt.Invoke(null, new object[] { PlayerPrefs.GetString((string)MethodEncrypt.Invoke(null, new object[] { Key, CAntiKeys.GetPrefsKey(), CAntiKeys.GetPrefsSalt() })), CAntiKeys.GetPrefsKey(), CAntiKeys.GetPrefsSalt() });
        }

        /// <summary>
        /// Sets a Int in Player Preferences with the game Key and Salt
        /// </summary>
        /// <param name="Key">The exact name you want to give to the Preference</param>
        /// <param name="Value">The Int value you want to store in the Preference</param>
        public static int SetInt(string Key, int Value)
        {
            var Method = typeof(CAntiKeys).GetMethod("Encrypt", BindingFlags.Static | BindingFlags.NonPublic);
            // Numbers are stored as encrypted text, so reads must use the matching Get method.
            // GetInt on a non-numeric value written by SetString throws FormatException.
            PlayerPrefs.SetString((string)Method.Invoke(null, new object[] { Key, CAntiKeys.GetPrefsKey(), CAntiKeys.GetPrefsSalt() }), (string)Method.Invoke(null, new object[] { Value.ToString(), CAntiKeys.GetPrefsKey(), CAntiKeys.GetPrefsSalt() }));
            return Value;
        }

        /// <summary>
        /// Gets a Int in Player Preferences with the Key and Salt used in the game
        /// </summary>
        /// <param name="Key">The exact name of the Key you want to get</param>
        public static int GetInt(string Key)
        {
            var MethodEncrypt = typeof(CAntiKeys).GetMethod("Encrypt", BindingFlags.Static | BindingFlags.NonPublic);
            var MethodDecrypt = typeof(CAntiKeys).GetMethod("Decrypt", BindingFlags.Static | BindingFlags.NonPublic);
            // Int32.Parse runs outside the reflection call, so a parse failure is not wrapped.
            return Int32.Parse((string)MethodDecrypt.Invoke(null, new object[] { PlayerPrefs.GetString((string)MethodEncrypt.Invoke(null, new object[] { Key, CAntiKeys.GetPrefsKey(), CAntiKeys.GetPrefsSalt() })), CAntiKeys.GetPrefsKey(), CAntiKeys.GetPrefsSalt() }));
        }

        /// <summary>
        /// Sets a Float in Player Preferences with the game Key and Salt
        /// </summary>
        /// <param name="Key">The exact name you want to give to the Preference</param>
        /// <param name="Value">The Float value you want to store in the Preference</param>
        public static float SetFloat(string Key, float Value)
        {
            var Method = typeof(CAntiKeys).GetMethod("Encrypt", BindingFlags.Static | BindingFlags.NonPublic);
            // "R" keeps enough digits for the float to parse back to the same value. Formatting
            // and parsing both use the current culture, so a culture change between save and load
            // can break GetFloat.
            PlayerPrefs.SetString((string)Method.Invoke(null, new object[] { Key, CAntiKeys.GetPrefsKey(), CAntiKeys.GetPrefsSalt() }), (string)Method.Invoke(null, new object[] { Value.ToString("R"), CAntiKeys.GetPrefsKey(), CAntiKeys.GetPrefsSalt() }));
            return Value;
        }

        /// <summary>
        /// Gets a Float in Player Preferences with the Key and Salt used in the game
        /// </summary>
        /// <param name="Key">The exact name of the Key you want to get</param>
        public static float GetFloat(string Key)
        {
            var MethodEncrypt = typeof(CAntiKeys).GetMethod("Encrypt", BindingFlags.Static | BindingFlags.NonPublic);
            var MethodDecrypt = typeof(CAntiKeys).GetMethod("Decrypt", BindingFlags.Static | BindingFlags.NonPublic);
            return float.Parse((string)MethodDecrypt.Invoke(null, new object[] { PlayerPrefs.GetString((string)MethodEncrypt.Invoke(null, new object[] { Key, CAntiKeys.GetPrefsKey(), CAntiKeys.GetPrefsSalt() })), CAntiKeys.GetPrefsKey(), CAntiKeys.GetPrefsSalt() }));
        }

        /// <summary>
        /// Sets a Double in Player Preferences with the game Key and Salt
        /// </summary>
        /// <param name="Key">The exact name you want to give to the Preference</param>
        /// <param name="Value">The Double value you want to store in the Preference</param>
        public static double SetDouble(string Key, double Value)
        {
            var Method = typeof(CAntiKeys).GetMethod("Encrypt", BindingFlags.Static | BindingFlags.NonPublic);
            // Same round-trip and culture rule as SetFloat, applied to double.
            PlayerPrefs.SetString((string)Method.Invoke(null, new object[] { Key, CAntiKeys.GetPrefsKey(), CAntiKeys.GetPrefsSalt() }), (string)Method.Invoke(null, new object[] { Value.ToString("R"), CAntiKeys.GetPrefsKey(), CAntiKeys.GetPrefsSalt() }));
            return Value;
        }

        /// <summary>
        /// Gets a Double in Player Preferences with the Key and Salt used in the game
        /// </summary>
        /// <param name="Key">The exact name of the Key you want to get</param>
        public static double GetDouble(string Key)
        {
            var MethodEncrypt = typeof(CAntiKeys).GetMethod("Encrypt", BindingFlags.Static | BindingFlags.NonPublic);
            var MethodDecrypt = typeof(CAntiKeys).GetMethod("Decrypt", BindingFlags.Static | BindingFlags.NonPublic);
            return double.Parse((string)MethodDecrypt.Invoke(null, new object[] { PlayerPrefs.GetString((string)MethodEncrypt.Invoke(null, new object[] { Key, CAntiKeys.GetPrefsKey(), CAntiKeys.GetPrefsSalt() })), CAntiKeys.GetPrefsKey(), CAntiKeys.GetPrefsSalt() }));
        }

        /// <summary>
        /// Checks if the key exists
        /// </summary>
        /// <param name="Key">The exact name of the Key you want to get</param>
        public static bool HasKey(string Key)
        {
            var Method = typeof(CAntiKeys).GetMethod("Encrypt", BindingFlags.Static | BindingFlags.NonPublic);
            // Only the encrypted name is checked. The value is neither decrypted nor validated.
            return PlayerPrefs.HasKey((string)Method.Invoke(null, new object[] { Key, CAntiKeys.GetPrefsKey(), CAntiKeys.GetPrefsSalt() }));
        }
    }
}
