/*
 * Holds the inputs for MRK generation and packs the counter and salt into one byte array.
 */
using System;
using System.Linq;

namespace WELVALIA.Core.Authentication.Mrk
{
    public class MrkGeneratorData
    {
        public readonly byte[] MrkSecret;
        public readonly long Counter;
        public readonly string Salt;
        public readonly int MrkLength;

        public MrkGeneratorData(byte[] mrkSecret, long counter, string salt, int mrkLength)
        {
            MrkSecret = mrkSecret;
            Counter = counter;
            // The salt is upper-cased with invariant culture, so salts differing only in letter
            // case give the same bytes; a null salt throws here.
            Salt = salt.ToUpperInvariant();
            MrkLength = mrkLength;
        }

        /// <summary>
        /// The 8 counter bytes come first in big-endian order, followed by each salt char as two
        /// bytes in machine order. On a little-endian machine, counter 1 and salt "AB" give 00 00
        /// 00 00 00 00 00 01 41 00 42 00.
        /// </summary>
        public byte[] CounterAndSaltAsBytes
        {
            get
            {
                var counterBytes = BitConverter.GetBytes(Counter);

                if (BitConverter.IsLittleEndian)
                {
                    counterBytes = Enumerable.Reverse(counterBytes).ToArray();
                }

                var saltBytesLength = Salt.Length*2;
                var buffer = new byte[counterBytes.Length + saltBytesLength];
                System.Buffer.BlockCopy(counterBytes, 0, buffer, 0, counterBytes.Length);
                System.Buffer.BlockCopy(Salt.ToCharArray(), 0, buffer, counterBytes.Length, saltBytesLength);

                return buffer;
            }
        }
    }
}
