/*
 * Encrypts strings to Base64 DES ciphertext and back, and holds one key and salt pair that
 * SetPrefsKeyAndSalt stores and the getters return. CAntiPrefs calls the private Encrypt and
 * Decrypt by reflection with that pair, so the pair must be set first.
 */
namespace PelreVan
{
    using System.IO;
    using System.Security.Cryptography;
    using System.Text;

    public static class CAntiKeys
    {
        private static string prefsKey;
        private static string prefsSalt;

        public static void SetPrefsKeyAndSalt(string key, string salt)
        {
            CAntiKeys.prefsKey = key;
            CAntiKeys.prefsSalt = salt;
        }

        private static string Encrypt(string val, string key, string salt)
        {
            // The first 8 bytes derived from the key and salt form the DES key, and the same pair
            // gives the same key on every call.
            Rfc2898DeriveBytes pdb = new Rfc2898DeriveBytes(key, Encoding.UTF8.GetBytes(salt), 0x1a4);
            MemoryStream ms = new MemoryStream();
            byte[] saltBytes = Encoding.UTF8.GetBytes(salt);
            CryptoStream cs = new CryptoStream(ms, new DESCryptoServiceProvider().CreateEncryptor(pdb.GetBytes(8), saltBytes), CryptoStreamMode.Write);
            // The raw salt bytes are written ahead of the ciphertext, so the output is the same
            // for the same input and can serve as a stored preference name.
            ms.Write(saltBytes, 0, saltBytes.Length);
            byte[] input = Encoding.UTF8.GetBytes(val);
            cs.Write(input, 0, input.Length);
            cs.FlushFinalBlock();
            return System.Convert.ToBase64String(ms.ToArray());
        }

        private static string Decrypt(string val, string key, string salt)
        {
            byte[] inputBytes = System.Convert.FromBase64String(val);
            MemoryStream ms = new MemoryStream(inputBytes);
            byte[] saltBytes = Encoding.UTF8.GetBytes(salt);
            // Reading the prefix into saltBytes skips past it to the ciphertext, and those bytes
            // then serve as the IV.
            ms.Read(saltBytes, 0, saltBytes.Length);
            Rfc2898DeriveBytes pdb = new Rfc2898DeriveBytes(key, Encoding.UTF8.GetBytes(salt), 0x1a4);
            CryptoStream cs = new CryptoStream(ms, new DESCryptoServiceProvider().CreateDecryptor(pdb.GetBytes(8), saltBytes), CryptoStreamMode.Read);
            return new StreamReader(cs).ReadToEnd();
        }

        public static string GetPrefsKey()
        {
            return prefsKey;
        }

        public static string GetPrefsSalt()
        {
            return prefsSalt;
        }
    }
}
