/*
 * Checks internet connectivity by pinging the provisioning service API through a Thrift client.
 * The setters only store the proxy settings, which are read when ExecuteInternal builds the
 * client, so they must be set before the task runs. By default no proxy is used. A failed ping or
 * any exception gives a failure asking the user to check the connection. A successful ping through
 * a proxy also sends a usage event.
 */
using System;
using WELVALIA.Core;
using WELVALIA.Core.Services;
using WELVALIA.Core.Settings;
using WELVALIA.Core.Thrift;
using WELVALIA.Installer.Shared.Events;
using WELVALIA.Installer.Shared.Tasks;

using NLog;

namespace WELVALIA.Installer.Shared.Prerequisites {

    public class PingProvPrereq : PrerequisiteBase {
        
        private const int ConnectTimeout = 20000;
        private bool _proxyEnabled = false;
        private string _proxyServer = "";
        private int _proxyPort = 0;
        private string _proxyUser = "";
        private string _proxyPassword = "";

        public override string Title {
            get { return "System connectivity"; }
        }
        
        protected override TaskBase.ResultWrapper ExecuteInternal() {
            try {
                IProvisioningServiceApi s = new ThriftProvisioningServiceApi("https://provisioning.example/business/api/", new InMemoryThriftCredentialStorage(), _proxyEnabled, _proxyServer, _proxyPort, _proxyUser, _proxyPassword, ConnectTimeout);
                var success = s.Ping();
                Logger.Debug("Provisioning service API ping {0}.", success ? "succeeded" : "failed");
                // The proxy event is sent only when the ping worked with the proxy enabled. It
                // reuses the same client and its proxy settings.
                if (success && _proxyEnabled) {
                    SendEventAboutUsingProxy(s);
                }
                return success
                    ? Success
                    : Failure("System connectivity check failed. Please verify that you are connected to the Internet.");
            } catch (Exception e) {
                Logger.ErrorException("Unhandled exception while attempting to ping provisioning service API", e);
                return Failure("Error while performing system connectivity check. Please verify that you are connected to the Internet.");
            }
        }

        public void SetProxyEnabled(bool enabled) {
            _proxyEnabled = enabled;
        }

        public void SetProxyServer(string server) {
            _proxyServer = server;
        }

        public void SetProxyPort(int port) {
            _proxyPort = port;
        }

        public void SetProxyUser(string proxyUser) {
            _proxyUser = proxyUser;
        }

        public void SetProxyPassword(string ProxyPassword) {
            _proxyPassword = ProxyPassword;
        }

        private static void SendEventAboutUsingProxy(IProvisioningServiceApi provisioningServiceApi) {
            // The statistics service is built just for this one event, and its settings provider
            // is backed by in-memory storage.
            var statisticsService = new StatisticsService(provisioningServiceApi, new JsonSettingsProvider(new InMemorySettingsStorage()));
            InstallerEvent usingProxyEvent = new UsingProxyEvent();
            Events.InstallerEventDispatcher.DispatchEvent_WithProvidedStatisticsService(statisticsService, usingProxyEvent);
        }

        private static readonly NLog.Logger Logger = LogManager.GetCurrentClassLogger();
    }
}
