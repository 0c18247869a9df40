/*
 * An immutable host/port pair with a "host:port" string form and a parser that returns null on
 * malformed input.
 */
using System;

using NLog;

namespace WELVALIA.Utilities
{
	public class HostnameAndPort
	{
		public string Hostname { get; private set; }

		public ushort Port { get; private set; }

		public HostnameAndPort(string hostname, ushort port)
		{
			Hostname = hostname;
			Port = port;
		}

		public override string ToString()
		{
			return Hostname + ":" + Port;
		}

		private static readonly Logger Logger = NLog.LogManager.GetCurrentClassLogger();

		public static HostnameAndPort TryParse(string str)
		{
			Logger.Trace("Parsing hostname and port: {0}", str);
			// The last colon separates the port so that IPv6 hosts work: "[fe80::1]:443" gives
			// host "fe80::1" and port 443. Brackets are stripped only when both are present.
			var lastColonIndex = str.LastIndexOf(':');
			if (lastColonIndex == -1)
			{
				Logger.Warn("Not parsing address due to incorrect format: {0}", str);
				return null;
			}

			var hostname = str.Substring(0, lastColonIndex);

			if (hostname.StartsWith("["))
			{
				if (!hostname.EndsWith("]"))
				{
					Logger.Warn("Hostname starts with [ but does not end with ]: {0}", str);
					return null;
				}
				hostname = hostname.Substring(1, hostname.Length - 2);
			}
			// An empty host, as in ":80" or "[]:80", returns null.
			if (string.IsNullOrEmpty(hostname))
			{
				Logger.Warn("Not parsing address due to incorrect hostname format: {0}", str);
				return null;
			}

			ushort port;
			// The port must parse as UInt16, so it must be 0 to 65535; an empty or larger port
			// returns null.
			if (!UInt16.TryParse(str.Substring(lastColonIndex + 1), out port))
			{
				Logger.Warn("Not parsing address due to incorrect port format: {0}", str);
				return null;
			}

			Logger.Trace("Parsed hostname: {0}, port: {1}", hostname, port);
			return new HostnameAndPort(hostname, port);
		}
	}
}
