/*
 * Derives an MRK string from a secret and a counter-and-salt byte array: an HMAC-SHA1 digest is
 * cut down to 80 bits, written in a 32-symbol alphabet and split into dash-separated groups of
 * four.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace WELVALIA.Core.Authentication.Mrk
{
    public class MrkGenerator
    {
        /// <summary>
        /// Writes the bytes as a number in base alphabet.Length, most significant digit first, then
        /// left-pads with alphabet[0] up to minLength; a zero value becomes all padding.
        /// </summary>
        static private string Base32Encoding(byte[] binCode, string alphabet, int minLength)
        {
            System.Numerics.BigInteger n = new System.Numerics.BigInteger(binCode);
            System.Numerics.BigInteger zero = new System.Numerics.BigInteger(0);
            System.Numerics.BigInteger d = new System.Numerics.BigInteger(alphabet.Length);
            string encoded = "";
            while (n.CompareTo(zero) > 0)
            {
                System.Numerics.BigInteger remainder;
                n = System.Numerics.BigInteger.DivRem(n, d, out remainder);
                encoded = alphabet[(int)remainder] + encoded;
            }

            while (encoded.Length < minLength)
            {
                encoded = alphabet[0] + encoded;
            }

            return encoded;
        }

        public static string Generate(MrkGeneratorData mrkData)
        {
            // 80 bits in base 32 give at most 16 digits, so longer lengths are rejected.
            if (mrkData.MrkLength > 16)
            {
                throw new Exception("Invalid MRK length: " + mrkData.MrkLength);
            }

            var hmGenerator = new HMACSHA1(mrkData.MrkSecret);
            var hmac = hmGenerator.ComputeHash(mrkData.CounterAndSaltAsBytes);
            int offset = hmac[19] & 0x7;
            var binCode = new byte[11];
            // Ten digest bytes from offset 0–7 are reversed into a little-endian array with a zero
            // top byte, so BigInteger reads them as a positive big-endian number.
            binCode[10] = 0;
            for (int i = 9; i >= 0; i--)
            {
                binCode[i] = hmac[offset];
                offset++;
            }

            var alphabet = "23456789ABCDEFGHJKLMNPQRSTUVWXYZ";
            var encodedMrk = Base32Encoding(binCode, alphabet, mrkData.MrkLength);

            var formattedMrk = new StringBuilder();
            for (int i = 0; i < mrkData.MrkLength; i++)
            {
                formattedMrk.Append(encodedMrk[i]);
                // A dash follows every fourth character except the last, e.g. length 10 gives
                // XXXX-XXXX-XX.
                if (i % 4 == 3 && i != (mrkData.MrkLength - 1))
                {
                    formattedMrk.Append('-');
                }
            }
            return formattedMrk.ToString();
        }
    }
}
