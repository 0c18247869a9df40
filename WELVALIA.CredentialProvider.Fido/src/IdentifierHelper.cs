/*
 * Makes 32-byte random identifiers with a cryptographic generator that is created on first use.
 */
using System.Security.Cryptography;

namespace WELVALIA.CredentialProvider.Fido
{
    static class IdentifierHelper
    {
        private static RandomNumberGenerator _crypto;

        internal static byte[] NewId()
        {
            if (_crypto == null)
            {
                _crypto = RandomNumberGenerator.Create();
            }

            // 32 bytes give 256 random bits for each identifier.
            var buff = new byte[32];
            _crypto.GetBytes(buff);
            return buff;
        }
    }
}
