/*
 * Compares byte arrays by content so they can serve as dictionary keys; two nulls are equal, and
 * one null with one array is unequal.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace WELVALIA.CredentialProvider.Fido
{
    public class ByteArrayComparer : IEqualityComparer<byte[]>
    {
        public bool Equals(byte[] left, byte[] right)
        {
            if (left == null || right == null)
            {
                return left == right;
            }

            return left.SequenceEqual(right);
        }

        public int GetHashCode(byte[] key)
        {
            if (key == null)
            {
                throw new ArgumentNullException("key");
            }

            // Hashes the dash-separated hex text, so arrays with equal contents hash alike; for
            // example {1, 171} becomes "01-AB".
            return BitConverter.ToString(key).GetHashCode();
        }
    }
}
