/*
 * Captures the domain name, host name and user name once, when an instance is built; the getters
 * return these snapshots, not live values.
 */
using System;

namespace WELVALIA.Installer.Shared
{
	public class InstallerEnvironmentVars
	{
		private readonly string _domainName = WELVALIA.Utilities.Network.NetworkProperties.DomainNameOrNull;
		private readonly string _hostname = WELVALIA.Utilities.Network.NetworkProperties.HostName;
		private readonly string _username = System.Environment.UserName;

		/// <summary>
		/// May be null
		/// </summary>
		public string DomainName
		{
			get { return _domainName; }
		}
		public string Hostname
		{
			get { return _hostname; }
		}
		public string Username
		{
			get { return _username; }
		}
	}
}
