using System.Security.Cryptography;
using System.Text;

namespace WELVALIA.Utilities.NET4.Encryption
{
    /// <summary>
    /// Encrypts strings with DPAPI (ProtectedData), for the current user or for the machine.
    /// </summary>
    public static class EncryptionUsingDpapi
    {
        public enum KeyType
        {
            PER_USER,
            PER_MACHINE
        }

        public static byte[] EncryptString(KeyType keyType, string data, byte[] entropy)
        {
            return ProtectedData.Protect(Encoding.UTF8.GetBytes(data), entropy,
                keyType == KeyType.PER_USER ? DataProtectionScope.CurrentUser : DataProtectionScope.LocalMachine);
        }

        /// <summary>
        /// Windows reads the key type from the data itself; Mono keeps one key per scope, so the
        /// machine key is tried when the user key does not fit.
        /// </summary>
        public static string DecryptString(byte[] encryptedData, byte[] entropy)
        {
            byte[] plain;
            try
            {
                plain = ProtectedData.Unprotect(encryptedData, entropy, DataProtectionScope.CurrentUser);
            }
            catch (CryptographicException)
            {
                plain = ProtectedData.Unprotect(encryptedData, entropy, DataProtectionScope.LocalMachine);
            }
            return Encoding.UTF8.GetString(plain);
        }
    }
}
