using System;
using System.Text;
using Newtonsoft.Json;

namespace WELVALIA.Core
{
    /// <summary>
    /// Reversible masking with no key: each UTF-8 byte is XORed with a fixed byte, and the result
    /// is Base64-encoded.
    /// </summary>
    public class ObfuscatedStorage
    {
        /// <summary>
        /// This is the delegate type of a method that can check the validity of a string.
        /// Must have the following shape: `bool Check(string data);`
        /// </summary>
        public delegate bool RawDataIsValid(string data);
        
        /// <summary>
        /// XOR with the same byte twice restores the original, so both directions share this
        /// constant. Changing it makes stored values unreadable. Example: '{' is 0x7B, and 0x7B ^
        /// 0xAA = 0xD1.
        /// </summary>
        const byte XorMask = 0xAA;

        /// <summary>
        /// Is the input data string valid JSON?
        /// </summary>
        /// 
        /// <remarks>
        /// <para>This method will return <code>false</code> when passing anything that does not look like JSON.</para>
        /// </remarks>
        /// 
        /// <returns>
        /// False if the supplied data is not looking like valid JSON.
        /// </returns>
        public static bool RawDataIsValidJson(string data)
        {
            // Only JsonReaderException counts as invalid; other exception types propagate to the
            // caller.
            try
            {
                JsonConvert.DeserializeObject(data);
                return true;
            }
            catch (JsonReaderException)
            {
                return false;
            }
        }

        /// <summary>
        /// Null input throws from Encoding.GetBytes. Empty input gives an empty string.
        /// </summary>
        public static string Obfuscate(string data)
        {
            var dataBytes = Encoding.UTF8.GetBytes(data);
            for (int i = 0; i < dataBytes.Length; i++)
            {
                var octet = dataBytes[i];
                octet = (byte)(octet ^ XorMask);
                dataBytes[i] = octet;
            }

            return Convert.ToBase64String(dataBytes);
        }

        /// <summary>
        /// Deobfuscates a string. Of course the obfuscated string can be verified via the lambda function too. It
        /// then is either the actual data, or it may indeed still already be in raw format. This function will
        /// then return it unchanged.
        /// </summary>
        /// <param name="obfuscatedData">String containing either an obfuscated data, or the raw data itself.</param>
        /// <param name="check">Function that can check, if the string itself is valid raw data.</param>
        public static string Deobfuscate(
            string obfuscatedData, 
            RawDataIsValid check)
        {
            byte[] dataBytes;
            try
            {
                // Text that is not Base64 may be stored raw. The check decides whether to return
                // it unchanged or rethrow the FormatException. Raw text that happens to be valid
                // Base64 is decoded, not returned as is.
                dataBytes = Convert.FromBase64String(obfuscatedData);
            }
            catch (FormatException)
            {
                if (check(obfuscatedData))
                {
                    return obfuscatedData;
                }
                else
                {
                    throw;
                }
            }

            for (int i = 0; i < dataBytes.Length; i++)
            {
                var octet = dataBytes[i];
                octet = (byte)(octet ^ XorMask);
                dataBytes[i] = octet;
            }

            return Encoding.UTF8.GetString(dataBytes);
        }
    }
}
