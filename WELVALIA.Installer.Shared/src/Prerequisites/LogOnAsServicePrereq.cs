/*
 * Warns when group policy may undo or block the "Log on as a service" right that the installer
 * grants to its service account. It reads the effective user rights assignments with gpresult and
 * checks the allow right and the deny right separately. It then builds one warning text covering
 * whichever of the two need attention. If reading the policy fails, the user gets a warning only
 * when the installer is not elevated; otherwise the error is logged and the check passes.
 */
using NLog;
using System.Linq;
using System.Text;
using WELVALIA.Installer.Shared.Tasks;
using WELVALIA.Installer.Shared.Utilities;
using WELVALIA.Installer.Shared.Utilities.Gpo;
using WELVALIA.Utilities.Network;


namespace WELVALIA.Installer.Shared.Prerequisites
{
	public class LogOnAsServicePrereq : PrerequisiteBase
	{
		public override string Title { get { return "GPO affecting Log on as a service"; } }

		private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

		protected override TaskBase.ResultWrapper ExecuteInternal()
		{
			try
			{
				var gpoGetter = new GpoGetter_gpresult();

				var serviceAccount_name = NetworkProperties.WelvaliaServiceAccountName;
				// This throws when no domain is found; the exception is handled in the catch below
				// like any other policy read error.
				var serviceAccount_domain = NetworkProperties.DomainNameOrThrow;	//we know domain exists because this is AD install

				bool modify_positive = false;
				const string right_name_positive = "SeServiceLogonRight";
				var result_positive = gpoGetter.GetUserRightsAssignmentList_OrNull(right_name_positive); //null if Gpo doesn't specify this user right
				string applied_string_gpoName_positive = null;

				// The allow list matters only when a domain policy (not LocalGPO) defines it and
				// none of its entries names the service account. IsSameUser compares
				// case-insensitively and accepts NAME, FQDN\NAME or the first domain label\NAME.
				if (result_positive != null && result_positive.GpoId != "LocalGPO" && !result_positive.Items.Any(x => LogonAsServicePrereqUtils.IsSameUser(serviceAccount_name, serviceAccount_domain, x)))
				{
					modify_positive = true;
					applied_string_gpoName_positive = result_positive.GpoName;
				}

				bool modify_negative = false, presentInNegative = false;
				const string right_name_negative = "SeDenyServiceLogonRight";
				string applied_string_gpoName_negative = null;

				var result_negative = gpoGetter.GetUserRightsAssignmentList_OrNull(right_name_negative);
				if (result_negative == null)
				{
					// When gpresult reports no deny setting, the secedit reader is tried as a
					// second source.
					result_negative = new GpoGetter_secedit().GetUserRightsAssignmentList_OrNull(right_name_negative);
				}
				// Any non-empty deny list triggers the warning, even one that does not contain the
				// service account; presentInNegative only adds the extra note about an explicit
				// entry.
				if (result_negative != null && result_negative.Items.Count > 0)
				{
					modify_negative = true;
					presentInNegative = result_negative.Items.Any(x => LogonAsServicePrereqUtils.IsSameUser(serviceAccount_name, serviceAccount_domain, x));
					applied_string_gpoName_negative = result_negative.GpoName;
				}

				if (modify_positive || modify_negative)
				{
					StringBuilder sb = new StringBuilder();
					sb.AppendFormat("The installer will create the account {0} which will be added to the \"Log on as a service\" list under the local policy.", serviceAccount_name);
					if (modify_positive)
					{
						sb.Append('\n');
						sb.AppendFormat("The \"Log on as a service\" list is defined in the group policy \"{0}\". This will cause the loss of settings made by the installer.", applied_string_gpoName_positive);
						sb.Append(' ');
						sb.AppendFormat("Please make sure the account {0} will be granted \"Log on as a service\" rights, e.g. by manually specifying {0} in the \"Log on as a service\" list in the group policy.", serviceAccount_name);
					}
					if (modify_negative)
					{
						sb.Append('\n');
						sb.AppendFormat("\"Deny log on as a service\" is defined in the group policy \"{0}\" which can cause the settings made by the installer to be invalid.", applied_string_gpoName_negative);
						sb.Append(' ');
						sb.AppendFormat("Please make sure the account {0} will be granted \"Log on as a service\" rights, i.e. it will not be denied by the \"Deny log on as a service\".", serviceAccount_name);
						if (presentInNegative)
						{
							sb.Append(' ');
							sb.AppendFormat("Note: the account {0} is explicitly specified in \"Deny log on as a service\".", serviceAccount_name);
						}
					}
					return Warning(sb.ToString());
				}
			}
			catch (System.Exception ex)
			{
				Logger.Trace(ex, "Error while checking logonAsService in GPO.");
				Logger.Info("Unable to check logonAsService in GPO. The installation will continue, but if the core service fails to start, it could be probably because of the {0} account not having \"Log on as a service\" rights.", "ALRILIXSrv_");
				// Without elevation the read error gets a warning for the user; in elevated mode
				// the error is only logged and the method falls through to Success.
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
