/*
 * Chooses an environment bootstrapper by checking the versions of DLLs in the web application. For
 * the main application, an OWA client DLL with major version 15 selects
 * Exchange2013AndNewerExchangeEnvironment. Failing that, a front-end proxy DLL with major version
 * 15 selects the front-end environment. For the control panel, its DLL with major version 15
 * selects the control panel environment. Each bootstrapper gets the detected version and a
 * delegate that builds the environment from config and config manager when invoked.
 */
using System;
using WELVALIA.IISFilter.Helper;
using NLog;

namespace WELVALIA.IISFilter.Environment.Exchange
{
    public static class ExchangeEnvironmentFactory
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public static IEnvironmentBootstrapper GetExchangeBootstrapper()
        {
            Version exchangeVersion =
                ApplicationDetectionHelper.GetWebApplicationDllVersion("Microsoft.Exchange.Clients.Owa.dll");
            // The OWA DLL is checked first, so if both DLLs report major version 15, the OWA
            // environment is used.
            if (exchangeVersion != null && exchangeVersion.Major == 15)
            {
                Logger.Trace("Constructing ExchangeBootstrapper for Exchange2013AndNewerExchangeEnvironment");
                // The lambda defers building the environment until the bootstrapper supplies
                // config and config manager.
                return new ExchangeBootstrapper((config, configManager) =>
                    new Exchange2013AndNewerExchangeEnvironment(config, configManager), exchangeVersion);
            }

            Version exchangeVersionFrontEnd =
                ApplicationDetectionHelper.GetWebApplicationDllVersion("Microsoft.Exchange.FrontEndHttpProxy.dll");
            if (exchangeVersionFrontEnd != null &&
                exchangeVersionFrontEnd.Major == 15)
            {
                Logger.Trace("Constructing ExchangeBootstrapper for Exchange2013AndNewerFrontEndEnvironment");
                return new ExchangeBootstrapper((config, configManager) =>
                    new Exchange2013AndNewerFrontEndEnvironment(config, configManager), exchangeVersionFrontEnd);
            }

            // Null means neither DLL was found with major version 15.
            return null;
        }

        public static IEnvironmentBootstrapper GetExchangeControlPanelBootstrapper()
        {
            Version exchangeCpVersion =
                ApplicationDetectionHelper.GetWebApplicationDllVersion("Microsoft.Exchange.Management.ControlPanel.dll");
            if (exchangeCpVersion != null && exchangeCpVersion.Major == 15)
            {
                Logger.Trace("Constructing ExchangeBootstrapper for Exchange2013AndNewerControlPanelEnvironment");
                return new ExchangeControlPanelBootstrapper((config, configManger) =>
                    new Exchange2013AndNewerControlPanelEnvironment(config, configManger), exchangeCpVersion);
            }

            // Null means the control panel DLL was absent or its major version was not 15.
            return null;
        }
    }
}
