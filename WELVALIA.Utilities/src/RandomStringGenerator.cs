using System;
using System.Security.Cryptography;

namespace WELVALIA.Utilities
{
    /// <summary>
    /// Random strings (API keys, secrets, invitation codes) drawn from a given character set.
    /// </summary>
    public static class RandomStringGenerator
    {
        private static readonly RNGCryptoServiceProvider Rng = new RNGCryptoServiceProvider();

        public static string GenerateRandomString(char[] charset, int length)
        {
            var bytes = new byte[3];
            var result = new char[length];
            for (var i = 0; i < length; i++)
            {
                Rng.GetNonZeroBytes(bytes);
                result[i] = charset[Math.Abs(BitConverter.ToInt16(bytes, 0)) % charset.Length];
            }
            return new string(result);
        }
    }
}
