/*
 * Exposes the private Encrypt and Decrypt of CAntiKeys through reflection with a key and salt
 * chosen by the caller. It also builds random key strings from cryptographic random bytes drawn
 * through NextRandom.
 */
namespace PelreVan.Utils
{
    using System;
    using System.Reflection;
    using System.Security.Cryptography;

    public static class CAntiUtils
    {
        public static string Encrypt(string Value, string Key, string Salt)
        {
            var Method = typeof(CAntiKeys).GetMethod("Encrypt", BindingFlags.Static | BindingFlags.NonPublic);

            return (string)Method.Invoke(null, new object[] { Value, Key, Salt });
        }

        public static string Decrypt(string Value, string Key, string Salt)
        {
            var Method = typeof(CAntiKeys).GetMethod("Decrypt", BindingFlags.Static | BindingFlags.NonPublic);

            return (string)Method.Invoke(null, new object[] { Value, Key, Salt });
        }

        public static string GenerateRandomKey(int minLength, int maxLength)
        {
            RNGCryptoServiceProvider rng = new RNGCryptoServiceProvider();
            // The length is minLength plus 0 to maxLength - minLength. For example, 8 and 12 give
            // 8 to 12 characters, and a maxLength below minLength gives exactly minLength.
            char[] keyArray = new char[NextRandom(rng, maxLength - minLength + 1) + minLength];

            for (int i = 0; i < keyArray.Length; i++)
            {
                // Adding 33 to 0..93 gives printable ASCII 33..126, and the loop redraws backslash
                // (92) and double quote (34).
                int randomNum = NextRandom(rng, 94) + 0x21;
                while (randomNum == 92 || randomNum == 34)
                {
                    randomNum = NextRandom(rng, 94) + 0x21;
                }
                keyArray[i] = (char)randomNum;
            }
            return new string(keyArray);
        }

        private static int NextRandom(RNGCryptoServiceProvider rng, int maxExclusive)
        {
            // A zero or negative bound returns 0 instead of dividing by zero.
            if (maxExclusive <= 0)
            {
                return 0;
            }
            byte[] bytes = new byte[4];
            rng.GetBytes(bytes);
            return (int)(BitConverter.ToUInt32(bytes, 0) % (uint)maxExclusive);
        }
    }
}
