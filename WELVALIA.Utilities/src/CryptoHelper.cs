using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace WELVALIA.Utilities
{
    /// <summary>
    /// Encryption of secured config values and hashing of stored passwords. Encrypted strings are
    /// Base64 of the random IV followed by the AES-256-CBC cipher text, so every process that knows
    /// the key can read them.
    /// </summary>
    public static class CryptoHelper
    {
        // Placeholder key; supply the deployment's own 32-byte value.
        private static readonly byte[] keyBytes = { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00,
            0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00,
            0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };

        private const int SaltLength = 16;

        public static string EncryptStringToStringWithIV_Aes(string plainText)
        {
            using (var aes = new AesCryptoServiceProvider())
            {
                aes.Key = keyBytes;
                aes.GenerateIV();
                using (var encryptor = aes.CreateEncryptor())
                using (var ms = new MemoryStream())
                {
                    ms.Write(aes.IV, 0, aes.IV.Length);
                    using (var cs = new CryptoStream(ms, encryptor, CryptoStreamMode.Write))
                    {
                        var data = Encoding.UTF8.GetBytes(plainText);
                        cs.Write(data, 0, data.Length);
                    }
                    return Convert.ToBase64String(ms.ToArray());
                }
            }
        }

        /// <summary>
        /// Throws on text that is not Base64, too short to hold the IV, or not encrypted with the
        /// key.
        /// </summary>
        public static string DecryptStringFromStringWithIV_Aes(string cipherText)
        {
            var allBytes = Convert.FromBase64String(cipherText);
            using (var aes = new AesCryptoServiceProvider())
            {
                var iv = new byte[aes.BlockSize / 8];
                if (allBytes.Length < iv.Length)
                    throw new CryptographicException("Encrypted value too short");
                Array.Copy(allBytes, iv, iv.Length);
                aes.Key = keyBytes;
                aes.IV = iv;
                using (var decryptor = aes.CreateDecryptor())
                {
                    var plain = decryptor.TransformFinalBlock(allBytes, iv.Length, allBytes.Length - iv.Length);
                    return Encoding.UTF8.GetString(plain);
                }
            }
        }

        /// <summary>
        /// Random salt, Base64 encoded.
        /// </summary>
        public static string generateSalt()
        {
            var salt = new byte[SaltLength];
            using (var rng = new RNGCryptoServiceProvider())
            {
                rng.GetBytes(salt);
            }
            return Convert.ToBase64String(salt);
        }

        /// <summary>
        /// SHA-256 of the UTF-8 text as a hex string; callers append the salt to the data.
        /// </summary>
        public static string HashDataWithoutSalt(string data)
        {
            using (var algorithm = new SHA256CryptoServiceProvider())
            {
                return HexString.BytesToHexString(algorithm.ComputeHash(Encoding.UTF8.GetBytes(data)));
            }
        }
    }
}
