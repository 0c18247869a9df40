/*
 * Produces 32-byte identifiers from a cryptographic random generator that is created lazily on
 * first use and then reused for later calls.
 */
using System.Security.Cryptography;

namespace Core.Fido
{
	internal static class IdentifierHelper
    {
        private static RandomNumberGenerator _crypto;

        internal static byte[] NewId()
        {
            if (_crypto == null)
            {
                _crypto = RandomNumberGenerator.Create();
            }

            var buffer = new byte[32];
            _crypto.GetBytes(buffer);
            return buffer;
        }
    }
}
