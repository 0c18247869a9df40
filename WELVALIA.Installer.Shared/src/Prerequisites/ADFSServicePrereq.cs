using System.Linq;
using WELVALIA.Installer.Shared.Tasks;

namespace WELVALIA.Installer.Shared.Prerequisites
{
	public class ADFSServicePrereq : PrerequisiteBase
	{
		public override string Title
		{
			get { return "AD FS service"; }
		}

		protected override ResultWrapper ExecuteInternal()
		{
			// this check has been added because we couldn't find a better way to validate AD FS that work on both Windows Server 2008 and 2008 R2

			bool adfsServicePresent = System.ServiceProcess.ServiceController.GetServices().Any(s => s.ServiceName == "adfssrv");
			if (adfsServicePresent)
				return Success;

			return Failure($"AD FS service '{"adfssrv"}' is not present. Please install Active Directory Federation Services server role before re-running setup.");
		}
	}
}
