/*
 * Compares byte arrays by content rather than by reference, so arrays can serve as dictionary or
 * set keys.
 */
using System.Collections.Generic;
using System;
using System.Linq;

namespace Core.Fido
{
    public class ByteArrayComparer : IEqualityComparer<byte[]>
    {
        public bool Equals(byte[] left, byte[] right)
        {
            if (left == null || right == null)
            {
                // Two nulls count as equal, while a null against an array does not.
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

            // Hashes the hyphenated hex text of the bytes, so equal contents give equal hashes.
            return BitConverter.ToString(key).GetHashCode();
        }
    }
}
