/*
 * Decides whether a usable Active Directory DNS server can be found before setup goes on. The
 * lookups run in order. An existing SRV record ends the check with success. Otherwise an NS record
 * is sought, and then the master name server from an SOA record as a fallback that yields a
 * warning. The outcome is a failure only when both lookups find nothing or any lookup throws. The
 * uninstall variant reuses the same check but downgrades failures to warnings.
 */
using NLog;
using WELVALIA.Installer.Shared.Tasks;
using WELVALIA.Utilities.Network;
using WELVALIA.Constants;
using WELVALIA.Utilities.Network.Dns;

namespace WELVALIA.Installer.Shared.Prerequisites
{
	/// <summary>
	/// Prerequisite check for AD DNS.  
	/// </summary>
	public class ActiveDirectoryDnsPrereq : PrerequisiteBase
	{
		private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

		private readonly DomainHelper _domainHelper;
		private readonly DnsHelper _dnsHelper;

		public ActiveDirectoryDnsPrereq(DomainHelper domainHelper)
		{
			_domainHelper = domainHelper;
			// Each instance creates its own DnsHelper. Its FullHostName also supplies the host
			// named in the manual SRV record instructions.
			_dnsHelper = new DnsHelper();
		}

		public override string Title
		{
			get { return "Active Directory DNS"; }
		}

		protected override ResultWrapper ExecuteInternal()
		{
			try
			{
				Logger.Trace("Checking if our DNS record already exists");
				if (_dnsHelper.SrvRecordForCurrentCoreExists_CheckOnlyUsingStandardDnsQuery())
				{
					Logger.Debug("Existing SRV record found, skipping AD DNS prerequisite");
					return Success;
				}


				if (!_dnsHelper.NameServerLocated())
				{
					if (!_dnsHelper.SoaNameServerLocated())
					{
						Logger.Trace("Unable to locate any name servers.");
						// AD DNS Server is a required prereq that should always be present or we can't try updating for them.
						return Failure("Unable to locate an Active Directory DNS server.  Please verify your DNS settings before re-running setup.\n" + $"If you use a custom DNS server, please create {WELVALIAConstants.WELVALIASrvName} SRV record pointing to {_dnsHelper.FullHostName} manually (see documentation for more information).");
					}
					else
					{
						Logger.Trace("Located an AD DNS server in an SOA record.");
						return Warning("Unable to locate an NS record for an AD DNS server in this domain. The installer will attempt to use the Master Name Server from an SOA record instead.");
					}
				}

				return Success;
			}
			catch (System.Exception e)
			{
				Logger.Error(e, "Error while locating an Active Directory DNS server.");
				return Failure("Error while locating an Active Directory DNS server.  Please verify your DNS settings before re-running setup.");
			}
		}
	}

	public class ActiveDirectoryDnsPrereq_Uninstall : ActiveDirectoryDnsPrereq
	{
		public ActiveDirectoryDnsPrereq_Uninstall(DomainHelper domainHelper) : base(domainHelper)
		{
		}

		public override string Title
		{
			// For example, the title becomes 'Active Directory DNS - Uninstall'.
			get { return WrapTitleUninst(base.Title); }
		}

		protected override ResultWrapper ExecuteInternal()
		{
			// WrapResultUninst turns a failure from the install check into a warning; other
			// outcomes pass through unchanged.
			return WrapResultUninst(base.ExecuteInternal());
		}
	}
}
