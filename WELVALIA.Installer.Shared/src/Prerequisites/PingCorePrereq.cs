/*
 * Checks that the Authentication Server answers a ping through the static Connector, using the
 * setup AD configuration. A false ping, a compatibility mismatch and any other exception each
 * become a Failure with its own user message, so the check never throws.
 */
using WELVALIA.Core;
using WELVALIA.Installer.Shared.Tasks;
using WELVALIA.Services.Connector;
using WELVALIA.Services.Connector.ConnectionConfig;
using WELVALIA.Services.Interfaces.Exceptions;
using WELVALIA.Services.Interfaces.Services;
using NLog;

namespace WELVALIA.Installer.Shared.Prerequisites
{
    public class PingCorePrereq : PrerequisiteBase
    {
        private static readonly NLog.Logger Logger = LogManager.GetCurrentClassLogger();

        public override string Title { get { return "Authentication Server connectivity"; } }

        protected override TaskBase.ResultWrapper ExecuteInternal()
        {
            try
            {
                // Order matters: the setup AD configuration is installed as the connector default
                // before Connector.Instance is read for the ping.
                Connector.SetDefaultConfig(ConfigCreator.CreateForSetup_AD());
                WELVALIA.Services.Interfaces.Api.IApiService_Public pingService = Connector.Instance.ApiService_Public;
                // The cast throws InvalidCastException if the service does not implement
                // IRetryableService; that lands in the general catch and yields the generic
                // failure.
                bool coreIsOk = ((WELVALIA.Services.Interfaces.Services.IRetryableService)pingService).Ping();
                NLog.LogManager.GetCurrentClassLogger().Debug("Authentication Server ping {0}.", coreIsOk ? "succeeded" : "failed");

                return coreIsOk ? Success : Failure("Authentication Server connectivity check failed. Please verify that Authentication Server is installed and accessible.");
            }
            catch (WelvaliaCompatibilityMismatchException e)
            {
                Logger.Error(e, "Compatibility mismatch while attempting to ping Authentication Server");
                return Failure("There was a compatibility error while performing the Authentication Server connectivity check: " + e.Message + "");
            }
            catch (System.Exception e)
            {
                Logger.Error(e, "Unhandled exception while attempting to ping Authentication Server");
                return Failure("Error while performing Authentication Server connectivity check. Please verify that Authentication Server is installed, accessible and compatible with the version you are installing.");
            }
        }
    }
}
