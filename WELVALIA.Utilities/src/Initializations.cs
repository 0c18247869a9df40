/*
 * Adds TLS 1.2 and TLS 1.3 to the protocols that ServicePointManager allows, leaving the other
 * enabled protocols in place.
 */
using System;
using System.Net;
using Enum = System.Enum;
using Environment = System.Environment;

namespace WELVALIA.Utilities
{
	public static class Initializations
	{
		private const int tls12 = 3072;
		private const int tls13 = 12288;

		private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();

		public static void EnsureNewSecurityProtocolsEnabled()
		{
			Logger.Trace("SecurityProtocol (before): {0}", ServicePointManager.SecurityProtocol);
			// Zero means the system default is in use, and that setting is left alone.
			if (ServicePointManager.SecurityProtocol == 0) return;
			var envVersion = Environment.Version;
			Logger.Trace("Environment version: {0}", envVersion);
			if (envVersion.Major >= 4)
			{
				// On runtime 4 and later, only enum members that this runtime defines are OR-ed
				// in, so a value it does not know is never set.
				foreach (SecurityProtocolType protocolType in Enum.GetValues(typeof(SecurityProtocolType)))
				{
					var intType = (int)protocolType;
					if (intType == tls12 || intType == tls13) ServicePointManager.SecurityProtocol |= protocolType;
				}
			}
			else
			{
				try
				{
					ServicePointManager.SecurityProtocol |= (SecurityProtocolType)tls12;
				}
				catch (Exception e)
				{
					Logger.Warn(e, "Unable to initialize TLS 1.2 support.");
				}
				try
				{
					// A failure to add TLS 1.3 is ignored, while a failure for TLS 1.2 is logged.
					ServicePointManager.SecurityProtocol |= (SecurityProtocolType)tls13;
				}
				catch (Exception)
				{
					// ok
				}
			}
			Logger.Trace("SecurityProtocol (after): {0}", ServicePointManager.SecurityProtocol);
		}
	}
}
