using NLog;
using System.Linq;
using System.Text;
using WELVALIA.Installer.Shared.Tasks;
using WELVALIA.Installer.Shared.Utilities;
using WELVALIA.Installer.Shared.Utilities.Gpo;
using WELVALIA.Utilities.Network;
using WELVALIA.Utilities.Network.Dns;


namespace WELVALIA.Installer.Shared.Prerequisites
{
	public class LogOnAsServicePrereq_Uninstall : PrerequisiteBase
	{
		public override string Title { get { return "Manually fixed Log on as a service in GPO"; } }

		private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

		/* Prevents displaying incorrect warning if there would be multiple installations on one computer. Example:
		   - install first core (including new SA service account) and do not fix GPO manually
		   - but there would be an AD GPO for logon-as-a-service only giving rights to the first SA service account
		   - install second core (including new SA service account, that is different from the first one)
		   - uninstall second core (-> remove SA service account)
		   - there would still be the first SA service account in the first group policy
		   - now if uninstalling the last core, we would display warning that account must be removed from gpo manually. but it was already removed by installer. so do not display warning in this case.
		   
		   Note: this message may(?) still sometimes be made incorrectly (e.g. if there was 2 correct and 2 incorrectly installed core then the second incorrect one is removed...).
		         but this would be really hard to check. maybe we could check DNS or get list of other computers from AD but issue seems quite unlikely in practice. */
		protected override TaskBase.ResultWrapper ExecuteInternal()
		{
			try
			{
				// When another core's SRV record is found, the GPO entry may belong to that core,
				// so no warning is given.
				if (new DnsHelper().SrvRecordForOtherCoreExists_CheckOnlyUsingStandardDnsQuery())
				{
					Logger.Info("Other cores exist, it does not make sense to evaluate LogOnAsServicePrereq_Uninstall (because the settings in GPO can be for other cores).");
					return Success;
				}

				var gpoGetter = new GpoGetter_gpresult();

				var serviceAccount_name = NetworkProperties.WelvaliaServiceAccountName;
				var serviceAccount_domain = NetworkProperties.DomainNameOrThrow;	//we know domain exists because this is AD install
				bool modify_negative = false;
				// Despite the _negative names, this reads the positive right; a domain GPO still
				// listing the account means it was added by hand and is left after uninstall.
				const string right_name_negative = "SeServiceLogonRight";
				var result_negative = gpoGetter.GetUserRightsAssignmentList_OrNull(right_name_negative); //null if Gpo doesn't specify this user right
				string applied_string_gpoName_negative = null;

				// LocalGPO entries are skipped, since the installer manages local policy itself.
				if (result_negative != null && result_negative.GpoId != "LocalGPO" && result_negative.Items.Any(x => LogonAsServicePrereqUtils.IsSameUser(serviceAccount_name, serviceAccount_domain, x)))
				{
					modify_negative = true;
					applied_string_gpoName_negative = result_negative.GpoName;
				}
				if (modify_negative)
				{
					StringBuilder sb = new StringBuilder();
					sb.AppendFormat("The account {0} is explicitly specified in the \"Log on as a service\" list under the group policy \"{1}\".", serviceAccount_name, applied_string_gpoName_negative);
					sb.Append(' ');
					sb.AppendFormat("The account was probably added by the administrator manually.");
					sb.Append(' ');
					sb.AppendFormat("After uninstalling the last Authentication Server, it will not be needed. You can manually remove {0} from the \"Log on as a service\" list in the group policies.", serviceAccount_name);
					return Warning(sb.ToString());
				}
			}
			catch (System.Exception ex)
			{
				Logger.Trace(ex, "Error while checking logonAsService in GPO.");
				if (IsNotElevatedMode())
				{
					return Warning(AddElevatedModeMessage("Unable to check group policy."));
				}
				Logger.Error(ex, "Error while checking logonAsService in GPO, ignoring.");
			}
			return Success;
		}
	}
}
