/*
 * Holds a hostname and a 16-bit port and parses them from host:port text, returning null instead
 * of throwing on malformed input.
 */
using System;
using System.Net.Sockets;

namespace WELVALIA.Utilities
{
  public class HostnameAndPort
  {
		private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();

	  public HostnameAndPort(string hostname, ushort port)
	  {
		  Hostname = hostname;
		  Port = port;
	  }

	  public string Hostname { get; private set; }
	  public ushort Port { get; private set; }

	  public override string ToString()
	  {
			return Hostname + ":" + Port;
	  }

	  public static HostnameAndPort TryParse(string str)
	  {
			Logger.Trace("Parsing hostname and port: {0}", str);
			// Splitting at the last colon lets a bracketed IPv6 host contain colons, e.g.
			// "[::1]:443" gives host ::1 and port 443.
			var separatorIndex = str.LastIndexOf(':');
			if (separatorIndex == -1)
			{
				Logger.Warn("Not parsing address due to incorrect format: {0}", str);
				return null; // unable to parse
			}
			var hostname = str.Substring(0, separatorIndex);
			if (hostname.StartsWith("["))
			{
				if (!hostname.EndsWith("]"))
				{
					Logger.Warn("Hostname starts with [ but does not end with ]: {0}", str);
					return null; // unable to parse
				}
				hostname = hostname.Substring(1, hostname.Length - 2);
			}
			// An empty host, as in ":80" or "[]:80", returns null.
			if (string.IsNullOrEmpty(hostname))
			{
				Logger.Warn("Not parsing address due to incorrect hostname format: {0}", str);
				return null; // unable to parse
			}
			ushort port;
			// The port must be a whole number from 0 to 65535. Anything else, including an empty
			// port after a trailing colon, returns null.
			if (!ushort.TryParse(str.Substring(separatorIndex + 1), out port))
			{
				Logger.Warn("Not parsing address due to incorrect port format: {0}", str);
				return null; // unable to parse
			}
			Logger.Trace("Parsed hostname: {0}, port: {1}", hostname, port);
			return new HostnameAndPort(hostname, port);
	  }
  }
}
