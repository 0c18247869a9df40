/*
 * Active Directory variant of the compatibility check: it looks up servers and recognises the
 * current computer in ActiveDirectory mode, passing no database type or connection string.
 */
using System.Collections.Generic;
using WELVALIA.Installer.Shared.Utilities;
using WELVALIA.Services.Interfaces;
using WELVALIA.Services.Interfaces.ApiDTOs;

namespace WELVALIA.Installer.Shared.Prerequisites
{
	public class OtherCoresDataCompatibilityPrereq_Ad : OtherCoresDataCompatibilityPrereq
	{
		protected override List<Server> GetServers()
		{
			return ServersUtil.GetServers(IntegrationMode.ActiveDirectory, null, null);
		}

		protected override bool IsCurrentComputer(string hostname)
		{
			return ServersUtil.IsCurrentComputer(IntegrationMode.ActiveDirectory, hostname);
		}
	}
}
