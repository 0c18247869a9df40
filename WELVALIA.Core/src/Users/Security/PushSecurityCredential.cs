/*
 * Holds a public key and a counter. Create returns one with a null key and a counter of zero.
 */
using System;
using System.Security.Cryptography;

namespace WELVALIA.Core.Users.Security
{
    public class PushSecurityCredential
    {
        public PushSecurityCredential(byte[] key, Int64 counter)
        {
            PublicKey = key;
            Counter = counter;
        }
        public Byte[] PublicKey { get; set; }

        public Int64 Counter { get; set; }

        public static PushSecurityCredential Create()
        {
            return new PushSecurityCredential(null, 0);
        }
    }
}
