/*
 * Parses and normalizes IP addresses, IPv6 prefixes and 8-byte interface IDs. ParseIP adds rules
 * on top of IPAddress.Parse, and NormalizeIP_orNull wraps it to return canonical text or null. The
 * prefix and interface ID parsers strip whitespace and share ParseIPv6orHexString, which accepts
 * either colon notation or plain hex bytes.
 */
using NLog;
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;

namespace WELVALIA.Utilities
{
	public class IpParser
	{
		private static readonly Logger Logger = NLog.LogManager.GetCurrentClassLogger();

		public static IPAddress ParseIP(string str)
		{
			Logger.Trace("Parsing IP address: {0}", str);
			var ipAddr = IPAddress.Parse(str);
			if (ipAddr.AddressFamily == AddressFamily.InterNetwork)
			{
				var partsCount = str.Count(c => c == '.');
				if (partsCount != 3)
				{
					throw new FormatException("Invalid count of parts");
				}
			}
			else if (ipAddr.AddressFamily == AddressFamily.InterNetworkV6)
			{
				// IPv6 text ending in scope ID %0 is rejected.
				if (str.EndsWith("%0"))
				{
					throw new FormatException("Scope ID 0 not supported");
				}
			}
			else
			{
				throw new FormatException("Invalid IP address type: " +
					ipAddr.AddressFamily.ToString());
			}

			return ipAddr;
		}

		public static string NormalizeIP_orNull(string str)
		{
			if (string.IsNullOrEmpty(str))
			{
				return null;
			}

			try
			{
				return ParseIP(str).ToString();
			}
			catch
			{
				return null;
			}
		}

		/// <summary>
		/// Bytes holds ceil(BitsLength / 8) bytes, with every bit past BitsLength cleared.
		/// </summary>
		public class IPv6Prefix
		{
			public byte[] Bytes;
			public byte BitsLength;
		}

		public static string IPv6toIPv4_orOrig(string str)
		{
			Logger.Trace("Converting to IPv4: {0}", str);

			IPAddress tmpIP;
			if (IPAddress.TryParse(str, out tmpIP) && tmpIP.AddressFamily == AddressFamily.InterNetworkV6)
			{
				byte[] ipv6_bytes = tmpIP.GetAddressBytes();
				if (ipv6_bytes.Length != 16)
					return str; //IPv6 must have 16 bytes

				//The host must abort the execution of this procedure if the first
				//ten bytes of the IPv6 prefix in hexadecimal are not zeroes,
				for (int i = 0; i < 10; i++)
				{
					if (ipv6_bytes[i] != 0)
						return str;
				}
				//or if the next two bytes are not 0xffff.
				for (int i = 10; i < 12; i++)
				{
					if (ipv6_bytes[i] != 0xff)
						return str;
				}

				//3.    The host skips to the next step if the 32 bits after
				//96 or the remaining part of address not in the IPv6 format.
				//
				//4.    The 32 bits after 96 are regarded as an IPv4 address
				var ipv4_bytes = ipv6_bytes.Skip(12).Take(4).ToArray();
				var address = new IPAddress(ipv4_bytes).ToString();
				Logger.Trace("IPv4: {0}", address);
				return address;
			}

			return str;
		}

		public static IPv6Prefix ParseIPv6Prefix(string str)
		{
			Logger.Trace("Parsing IPv6 prefix: {0}", str);
			str = RemoveWhiteSpaceCharacters(str);

			string hex;
			string lenStr;
			int slashPos = str.IndexOf('/');
			if (slashPos != -1)
			{
				hex = str.Substring(0, slashPos);
				lenStr = str.Substring(slashPos + 1);
			}
			else
			{
				hex = str;
				lenStr = null;
			}

			var ipv6_bytes = ParseIPv6orHexString(hex, true);
			int len = 0;
			if (lenStr != null)
			{
				len = int.Parse(lenStr);
			}
			else
			{
				// Without "/len", the length runs up to the last non-zero byte: "2001:db8::" has
				// non-zero bytes through index 3, so its length is 32 bits.
				int newLen = ipv6_bytes.Length;
				for (int i = ipv6_bytes.Length - 1; i >= 0; --i)
				{
					if (ipv6_bytes[i] != 0)
						break;

					newLen = i;
				}
				len = newLen * 8;
			}

			if (len < 0 || len > 128)
			{
				throw new Exception("Invalid length: " + len);
			}

			//Round up
			var byteLen = (len + 8 - 1) / 8;
			var newBytes = new byte[byteLen];
			Array.Copy(ipv6_bytes, newBytes, Math.Min(newBytes.Length, ipv6_bytes.Length));
			//Clear lower bits
			for (int i = len; i < byteLen * 8; i++)
			{
				//(i / 8) byte index
				//(i % 8) bit index within the byte
				newBytes[i / 8] &= (byte)~(1 << (7 - (i % 8)));
			}

			return new IPv6Prefix
			{
				Bytes = newBytes,
				BitsLength = (byte)len
			};
		}

		public static byte[] ParseIPv6InterfaceId(string str)
		{
			Logger.Trace("Parsing IPv6 interface ID prefix: {0}", str);
			str = RemoveWhiteSpaceCharacters(str);

			var ipv6_bytes = ParseIPv6orHexString(str, false);
			int newLen = ipv6_bytes.Length;
			// Leading zero bytes are dropped and the rest is right-aligned in 8 bytes: "::1:2"
			// ends 00 01 00 02 with its first non-zero byte at index 13, so 01 00 02 land at
			// indexes 5 to 7. More than 8 significant bytes throws.
			for (int i = 0; i < ipv6_bytes.Length; ++i)
			{
				if (ipv6_bytes[i] != 0)
				{
					newLen = i;
					break;
				}
			}

			int len = ipv6_bytes.Length - newLen;
			if (len > 8)
			{
				throw new Exception("Interface ID bytes too long: " + len);
			}

			var newBytes = new byte[8];
			Array.Copy(ipv6_bytes, newLen, newBytes, newBytes.Length - len, len);
			return newBytes;
		}

		private static string RemoveWhiteSpaceCharacters(string str)
		{
			return new string(str.Where(c => !char.IsWhiteSpace(c)).ToArray());
		}

		private static byte[] ParseIPv6orHexString(string str, bool isPrefix)
		{
			if (str.Contains(':'))
			{
				IPAddress ipAddr;
				try
				{
					ipAddr = IPAddress.Parse(str);
				}
				catch (FormatException)
				{
					// Incomplete colon notation is retried as a prefix with "::" appended, or as
					// an interface ID with "::" prepended, so "2001:db8" reads as 2001:db8::.
					ipAddr = IPAddress.Parse(isPrefix ? str + "::" : "::" + str);
				}
				if (ipAddr.AddressFamily != AddressFamily.InterNetworkV6)
				{
					throw new Exception("Invalid AddressFamily: " +
						ipAddr.AddressFamily.ToString());
				}
				return ipAddr.GetAddressBytes();
			}
			return HexString.HexStringToBytes(str);
		}
	}
}
