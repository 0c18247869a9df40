/*
 * Checks, before uninstalling, whether the current user on this computer can reach and use the
 * management service, so that the device can later be deactivated from the subscription
 * automatically. It sets the connector's default configuration for the current computer and then
 * pings the management service. Any exception becomes a warning whose text depends on the
 * exception type, so this check never reports a failure.
 */
using System;

using WELVALIA.Installer.Shared.Tasks;
using WELVALIA.Services.Connector;
using WELVALIA.Services.Connector.ConnectionConfig;
using WELVALIA.Services.Interfaces.Exceptions;
using WELVALIA.Services.Interfaces.Services;
using NLog;


namespace WELVALIA.Installer.Shared.Prerequisites
{
	public class DeactivateLicensePrereq : PrerequisiteBase
	{
		public override string Title { get { return "Subscription deactivation"; } }

		private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

		protected override TaskBase.ResultWrapper ExecuteInternal()
		{
			Logger.Trace("Checking if management service is accessible");
			try
			{
				// The default configuration is set before Connector.Instance is read on the next
				// line, because the ping goes through that instance.
				Connector.SetDefaultConfig(ConfigCreator.CreateForSetup_CurrentComputerConfig());
				((IRetryableService)Connector.Instance.ApiService_Management).Ping();
				Logger.Trace("Management service accessible");
			}
			catch (Exception ex)
			{
				Logger.Warn(ex, "Management service not accessible");
				// The type checks run in order and the first match picks the message; any other
				// exception falls through to the generic unknown-error warning.
				if (ex is WelvaliaFailed2FA)
				{
					return Warning("The installer will not be able to automatically deactivate this device from the subscription if needed, because the current user " + Environment.UserName + " cannot change ALRILIX configuration (the user has 2FA enabled). Please disable 2FA for this user before uninstalling or deactivate this device manually.");
				}
				if (ex is WelvaliaNoAccessException)
				{
					return Warning("The installer will not be able to automatically deactivate this device from the subscription if needed, because the current user " + Environment.UserName + " cannot change ALRILIX configuration (the user is not in ALRILIX Admins group). Please use another user to uninstall ALRILIX or deactivate this device manually.");
				}
				if (ex is WelvaliaNoContactableServerException)
				{
					return Warning("The installer will not be able to automatically deactivate this device from the subscription if needed, because Authentication Server cannot be reached. Please make sure Authentication Server is still running or deactivate this device manually.");
				}
				return Warning("The installer will not be able to automatically deactivate this device from the subscription if needed (there was an unknown error). Please deactivate this device manually.");
			}
			return Success;
		}
	}
}
