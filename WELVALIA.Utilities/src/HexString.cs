/*
 * Converts between byte arrays and uppercase hexadecimal text.
 */
using System;

namespace WELVALIA.Utilities
{
	public class HexString
	{
		/// <summary>
		/// Reads each two-character pair as one byte, e.g. "0aFF" gives 0x0A, 0xFF. An odd length
		/// throws, as does any pair that Convert.ToByte rejects.
		/// </summary>
		public static byte[] HexStringToBytes(string hexString)
		{
			if (hexString.Length%2 != 0) throw new Exception("Invalid hex string length: " + hexString.Length);
			var result = new byte[hexString.Length/2];
			for (var i = 0; i < result.Length; i++)
			{
				result[i] = Convert.ToByte(hexString.Substring(i*2, 2), 16);
			}
			return result;
		}

		private static int HexDigitToNumber(char c)
		{
			if (c >= 'a' && c <= 'f') return 10 + (c - 'a');
			if (c >= 'A' && c <= 'F') return 10 + (c - 'A');
			if (c >= '0' && c <= '9') return c - '0';
			throw new Exception("Invalid hex digit: " + c);
		}

		public static string BytesToHexString(byte[] bytes)
		{
			var sb = new System.Text.StringBuilder(bytes.Length*2);
			foreach (byte b in bytes)
				sb.AppendFormat(@"{0:X2}", b);
			return sb.ToString();
		}

		/// <summary>
		/// Writes a space after every byte, including the last, e.g. 0x0A, 0xFF gives "0A FF ".
		/// </summary>
		public static string BytesToHexString_WithSpaces(byte[] bytes)
		{
			var sb = new System.Text.StringBuilder(bytes.Length*2);
			foreach (byte b in bytes)
				sb.AppendFormat(@"{0:X2} ", b);
			return sb.ToString();
		}
	}
}
