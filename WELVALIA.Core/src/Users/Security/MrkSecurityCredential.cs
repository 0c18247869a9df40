/*
 * Holds a secret as bytes. The constructor stores the given array itself, and Create fills a new
 * 20-byte array from one cryptographic random generator shared by all instances.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace WELVALIA.Core.Users.Security
{
    public class MrkSecurityCredential
    {
        static readonly RNGCryptoServiceProvider Random = new RNGCryptoServiceProvider();

        public MrkSecurityCredential(byte[] secret)
        {
            PrivateSecret = secret;
        }

        public byte[] PrivateSecret { get; set; }

        public static MrkSecurityCredential Create()
        {
            var bytes = new byte[20];
            Random.GetBytes(bytes);
            return new MrkSecurityCredential(bytes);
        }
    }
}
