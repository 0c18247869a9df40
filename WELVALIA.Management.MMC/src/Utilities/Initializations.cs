using System;
using System.Net;

using NLog;

namespace WELVALIA.Utilities
{
	public static class Initializations
	{
		/// <summary>
		/// Numeric values of the Tls12 and Tls13 enum members, used so that the code compiles
		/// against frameworks that lack those names.
		/// </summary>
		private const int tls12 = 3072;
		private const int tls13 = 12288;

		private static readonly Logger Logger = NLog.LogManager.GetCurrentClassLogger();

		public static void EnsureNewSecurityProtocolsEnabled()
		{
			Logger.Trace("SecurityProtocol (before): {0}", ServicePointManager.SecurityProtocol);

			int systemProtocol = 0; //zero means that .NET framework 4.5 or later uses new TLS protocols (see https://msdn.microsoft.com/en-us/library/system.net.servicepointmanager.securityprotocol.aspx) 
			// Zero is SystemDefault; the OS then chooses the protocols, so nothing is forced.
			if (ServicePointManager.SecurityProtocol == (SecurityProtocolType)systemProtocol)
				return; //no need to do anything. System handles former deprecated protocols

			var clrVersion = Environment.Version;
			Logger.Trace("Environment version: {0}", clrVersion);

			if (clrVersion.Major >= 4) //.NET 4.5 or later => use all available new TLS protocols
			{
				// Only enum values this runtime defines are added, so an unsupported protocol is
				// never set.
				foreach (SecurityProtocolType value in Enum.GetValues(typeof(SecurityProtocolType)))
					if ((int)value == tls12 || (int)value == tls13)
						ServicePointManager.SecurityProtocol |= value;
			}
			else //.NET 3.0, 3.5 => try to add new TLS protocols (used only for Windows Server 2003)
			{
				try //CLR 2.0.50727 does not support TLS 1.1 and 1.2 (they were added later by Hotfix)
				{
					ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls12;
				}
				catch (Exception e)
				{
					Logger.Warn(e, "Unable to initialize TLS 1.2 support.");
				}
				try //Required only on some Windows 7 / 2008 systems (KB3154518)
				{
					ServicePointManager.SecurityProtocol |= (SecurityProtocolType)tls13;
				}
				catch (Exception)
				{ }
			}

			Logger.Trace("SecurityProtocol (after): {0}", ServicePointManager.SecurityProtocol);
		}
	}
}
