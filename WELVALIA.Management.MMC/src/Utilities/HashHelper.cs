/*
 * Hashes the UTF-8 bytes of a string with MD5 and formats them as dash-separated uppercase hex
 * pairs.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace WELVALIA.Utilities
{
	public static class HashHelper
	{
		public static string GetChecksum(string data)
		{
			return BitConverter.ToString(FipsAwareMD5.md5(Encoding.UTF8.GetBytes(data)));
		}
	}
}
