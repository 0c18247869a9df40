using System;
using System.Collections.Generic;

namespace WELVALIA.Utilities
{
	/// <summary>
	/// Base32 as in RFC 4648 (A-Z, 2-7); case-insensitive, trailing '=' padding ignored.
	/// </summary>
	public static class Base32Encoding
	{
		private const string Alphabet = "ABCDEFGHIJKLMNOPQRSTUVWXYZ234567";

		/// <summary>
		/// Throws FormatException for a character outside the alphabet.
		/// </summary>
		public static byte[] ToBytes(string input)
		{
			var text = input.TrimEnd('=').ToUpperInvariant();
			var bytes = new List<byte>(text.Length * 5 / 8);
			int buffer = 0, bits = 0;
			foreach (var c in text)
			{
				var value = Alphabet.IndexOf(c);
				if (value < 0)
					throw new FormatException("Invalid base32 character: " + c);
				buffer = (buffer << 5) | value;
				bits += 5;
				if (bits >= 8)
				{
					bits -= 8;
					bytes.Add((byte)(buffer >> bits));
					buffer &= (1 << bits) - 1;
				}
			}
			return bytes.ToArray();
		}
	}
}
