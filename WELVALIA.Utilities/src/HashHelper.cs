/*
 * Returns the MD5 of the UTF-8 text as uppercase hex byte pairs joined by dashes.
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
