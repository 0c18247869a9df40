/*
 * Prerequisite titled for Authentication Server domain membership whose check runs no test and
 * always returns Success.
 */
using WELVALIA.Installer.Shared.Tasks;

namespace WELVALIA.Installer.Shared.Prerequisites.NotImpl
{
	public class ContactableCoreOnDomainPrereq : PrerequisiteBase
	{
		public override string Title
		{
			get { return "Authentication Server Domain membership"; }
		}

		protected override TaskBase.ResultWrapper ExecuteInternal()
		{
			return Success;
		}
	}
}
