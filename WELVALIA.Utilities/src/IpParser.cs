/*
 * Parses and normalizes IP text. ParseIP tightens IPAddress.Parse by requiring four dotted IPv4
 * parts and rejecting scope %0, NormalizeIP_orNull returns the canonical text or null, and
 * IPv6toIPv4_orOrig unwraps IPv4-mapped addresses. ParseIPv6Prefix and ParseIPv6InterfaceId first
 * remove whitespace, then accept either IPv6 notation or plain hex through the shared
 * ParseIPv6orHexString.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Linq;

namespace WELVALIA.Utilities
{
  public class IpParser
  {
		private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();

	  /// <summary>
	  /// Prefix bytes trimmed to the whole bytes covering BitsLength, with any bits past BitsLength
	  /// cleared.
	  /// </summary>
	  public class IPv6Prefix
		{
			public byte[] Bytes;
			public byte BitsLength;
		}

	  public static IPAddress ParseIP(string str)
	  {
			Logger.Trace("Parsing IP address: {0}", str);
		  var address = IPAddress.Parse(str); // throws an exception if the address is invalid
		  if (address.AddressFamily == AddressFamily.InterNetwork)
		  {
				// IPv4
				// .NET also accepts shortened forms like "123.456" as valid addresses
				// IP address should have 4 dotted segments
				if (str.Count(c => c == '.') != 3) throw new FormatException("Invalid count of parts");
		  }
		  else if (address.AddressFamily == AddressFamily.InterNetworkV6)
		  {
				// IPv6
				if (str.EndsWith("%0")) throw new FormatException("Scope ID 0 not supported");
		  }
		  else
			{
				throw new FormatException("Invalid IP address type: " + address.AddressFamily);
			}
		  return address;
	  }

		// returns a parsed address or NULL if unable to parse
	  public static string NormalizeIP_orNull(string str)
	  {
		  if (string.IsNullOrEmpty(str)) return null;
		  try
		  {
			  // The canonical form is compressed, e.g. "2001:0db8:0000::1" becomes "2001:db8::1";
			  // any parse failure yields null.
			  return ParseIP(str).ToString();
		  }
		  catch
		  {
				return null;
		  }
	  }

		// convert formatted like "::ffff:a.b.c.d" into "a.b.c.d"
	  public static string IPv6toIPv4_orOrig(string str)
	  {
		  Logger.Trace("Converting to IPv4: {0}", str);
		  IPAddress address;
		  // Anything else, including IPv4 or unparsable text, comes back unchanged.
		  if (IPAddress.TryParse(str, out address) && address.AddressFamily == AddressFamily.InterNetworkV6)
		  {
			  var addrBytes = address.GetAddressBytes();
			  if (addrBytes.Length != 16) return str;
			  // "::ffff:a.b.c.d" consists of zeros, 0xFFFF and IPv4 address
			  const int prefixLength = 10;
			  for (var i = 0; i < prefixLength; i++)
			  {
				  if (addrBytes[i] != 0) return str;
			  }
			  const int ffffLength = 2;
			  for (var i = prefixLength; i < prefixLength + ffffLength; i++)
			  {
				  if (addrBytes[i] != 0xFF) return str;
			  }
			  const int ipv4BytesCount = 4;
			  var res = new IPAddress(addrBytes.Skip(prefixLength + ffffLength).Take(ipv4BytesCount).ToArray());
			  var result = res.ToString();
			  Logger.Trace("IPv4: {0}", result);
			  return result;
		  }
		  return str;
	  }

	  public static IPv6Prefix ParseIPv6Prefix(string str)
	  {
		  Logger.Trace("Parsing IPv6 prefix: {0}", str);
		  str = RemoveWhiteSpaceCharacters(str);
		  string prefixStr;
		  string lenghtStr;
		  var separatorPos = str.IndexOf('/');
		  if (separatorPos != -1)
		  {
			  prefixStr = str.Substring(0, separatorPos);
			  lenghtStr = str.Substring(separatorPos + 1);
		  }
		  else
		  {
			  prefixStr = str;
			  lenghtStr = null;
		  }

		  var bytes = ParseIPv6orHexString(prefixStr, true);
		  int bitsLength = 0;
		  if (lenghtStr != null)
		  {
			  bitsLength = int.Parse(lenghtStr);
		  }
		  else
		  {
			  // Without /n, the length runs to the last nonzero byte, e.g. "2001:db8::" has four
			  // significant bytes and gives 32 bits. An all-zero value gives 0 bits and an empty
			  // array.
			  var length = bytes.Length;
			  for (int i = bytes.Length - 1; i >= 0; i--)
			  {
				  if (bytes[i] != 0) break;
				  length = i;
			  }
			  bitsLength = length * 8;
		  }
		  if (bitsLength < 0 || bitsLength > 128) throw new Exception("Invalid length: " + bitsLength);
		  // Rounds up to whole bytes; if an explicit length is longer than the input, the extra
		  // bytes stay zero.
		  var prefixByteLen = (bitsLength + 8 - 1)/8;
		  var prefixBytes = new byte[prefixByteLen];
		  Array.Copy(bytes, prefixBytes, Math.Min(prefixBytes.Length, bytes.Length));
		  // Clears the bits beyond bitsLength in the last byte, e.g. "2001:dbf::/30" turns 0xbf
		  // into 0xbc.
		  for (int i = bitsLength; i < prefixByteLen*8; i++)
		  {
			  prefixBytes[i/8] = (byte)(prefixBytes[i/8] & ~(1 << (7 - (i%8))));
		  }
		  return new IPv6Prefix
		  {
				Bytes = prefixBytes,
				BitsLength = (byte) bitsLength
		  };
	  }

		public static byte[] ParseIPv6InterfaceId(string str)
		{
			Logger.Trace("Parsing IPv6 interface ID prefix: {0}", str);
			str = RemoveWhiteSpaceCharacters(str);
			var bytes = ParseIPv6orHexString(str, false);
			// Leading zero bytes are skipped and the rest is right-aligned into eight bytes, e.g.
			// "::1:2" gives 00 00 00 00 00 01 00 02. More than eight significant bytes throws, and
			// all zeros gives eight zero bytes.
			int index = bytes.Length;
			for (int i = 0; i < bytes.Length; i++)
			{
				if (bytes[i] != 0)
				{
					index = i;
					break;
				}
			}
			var length = bytes.Length - index;
			if (length > 8) throw new Exception("Interface ID bytes too long: " + length);
			var result = new byte[8];
			Array.Copy(bytes, index, result, result.Length - length, length);
			return result;
		}

		private static string RemoveWhiteSpaceCharacters(string str)
		{
			return new string(str.Where(c => !char.IsWhiteSpace(c)).ToArray());
		}

		private static byte[] ParseIPv6orHexString(string str, bool isPrefix)
	  {
			if (str.Contains(':'))
			{
				// IPv6
				IPAddress address;
				try
				{
					address = IPAddress.Parse(str);
				}
				catch (FormatException)
				{
					// Retries a shortened form by adding :: at the end for a prefix ("2001:db8"
					// becomes "2001:db8::") or at the start for an interface ID ("1:2" becomes
					// "::1:2").
					address = IPAddress.Parse(isPrefix ? str + "::" : "::" + str);
				}
				if (address.AddressFamily != AddressFamily.InterNetworkV6) throw new Exception("Invalid AddressFamily: " + address.AddressFamily);
			  return address.GetAddressBytes();
			}
			else
			{
				return HexString.HexStringToBytes(str);
			}
	  }
  }
}
