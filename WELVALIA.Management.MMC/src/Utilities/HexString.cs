/*
 * Converts between byte arrays and hexadecimal text.
 */
using System;
using System.Text;

namespace WELVALIA.Utilities
{
	public class HexString
	{
		public static byte[] HexStringToBytes(string hexString)
		{
			// Odd lengths throw; each pair is parsed in base 16 with either letter case, so "0A1b"
			// gives 0x0A, 0x1B.
			if (hexString.Length % 2 != 0)
			{
				throw new Exception("Invalid hex string length: " + hexString.Length);
			}
			var res = new byte[hexString.Length / 2];
			for (var i = 0; i < res.Length; i++)
			{
				res[i] = Convert.ToByte(hexString.Substring(i * 2, 2), 16);
			}
			return res;
		}

		private static int HexDigitToNumber(char c)
		{
			if (c >= 'a' && c <= 'f')
				return 10 + (c - 'a');

			if (c >= 'A' && c <= 'F')
				return 10 + (c - 'A');

			if (c >= '0' && c <= '9')
				return (c - '0');

			throw new Exception("Invalid hex digit: " + c);
		}

		public static string BytesToHexString(byte[] bytes)
		{
			// Uppercase, two digits per byte, no separators: {0x0A, 0xFF} gives "0AFF".
			var sb = new StringBuilder(bytes.Length * 2);
			foreach (byte by in bytes)
			{
				sb.AppendFormat("{0:X2}", by);
			}
			return sb.ToString();
		}

		public static string BytesToHexString_WithSpaces(byte[] bytes)
		{
			var sb = new StringBuilder(bytes.Length * 2);
			foreach (byte by in bytes)
			{
				// Each byte is followed by a space, including the last one, so {0x0A, 0xFF} gives
				// "0A FF ".
				sb.AppendFormat("{0:X2} ", by);
			}
			return sb.ToString();
		}
	}
}
