/*
 * Picks the environment for the hosting web application. It asks each product's factory for a
 * bootstrapper in a fixed order, and the first non-null one builds the environment. The order
 * decides which product wins when more than one probe matches, and the generic bootstrapper is
 * tried last. When no probe matches, a trace is logged and null is returned, so callers must
 * handle a missing environment.
 */
using WELVALIA.IISFilter.Environment.DynamicsCrm;
using WELVALIA.IISFilter.Environment.Exchange;
using WELVALIA.IISFilter.Environment.Generic;
using WELVALIA.IISFilter.Environment.RemoteDesktopWeb;
using WELVALIA.IISFilter.Environment.RemoteWebAccess;
using WELVALIA.IISFilter.Environment.SharePoint;
using NLog;

namespace WELVALIA.IISFilter.Environment
{
    public static class EnvironmentFactory
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public static IEnvironment CreateEnvironment()
        {
            var bootstrapper = GetBootstrapper();

            if (bootstrapper == null)
            {
                Logger.Trace("No bootstrapper for current application. Cannot construct environment.");
                return null;
            }

            // For the bootstrappers shown, this step registers the component before the
            // environment is built.
            var environment = bootstrapper.CreateEnvironment();

            // The environment fills the {0} slot, so the log shows its ToString result.
            Logger.Info("Constructed environment: {0}", environment);

            return environment;
        }

        private static IEnvironmentBootstrapper GetBootstrapper()
        {
            IEnvironmentBootstrapper bootstrapper;

            bootstrapper = ExchangeEnvironmentFactory.GetExchangeBootstrapper();
            if (bootstrapper != null) return bootstrapper;

            bootstrapper = ExchangeEnvironmentFactory.GetExchangeControlPanelBootstrapper();
            if (bootstrapper != null) return bootstrapper;

            bootstrapper = RemoteDesktopWebEnvironmentFactory.GetRemoteDesktopWebBootstrapper();
            if (bootstrapper != null) return bootstrapper;

            bootstrapper = SharePointEnvironmentFactory.GetSharePointBootstrapper();
            if (bootstrapper != null) return bootstrapper;

            bootstrapper = DynamicsCrmEnvironmentFactory.GetDynamicsCrmBootstrapper();
            if (bootstrapper != null) return bootstrapper;

            bootstrapper = RemoteWebAccessEnvironmentFactory.GetRemoteWebAccessEnvironmentBootstrapper();
            if (bootstrapper != null) return bootstrapper;

            // Even the generic fallback can yield null, which is why its result is checked as
            // well.
            bootstrapper = GenericEnvironmentFactory.GetGenericBootstrapper();
            if (bootstrapper != null) return bootstrapper;

            Logger.Trace("Unable to determine bootstrapper for current application");

            return null;
        }
    }
}
