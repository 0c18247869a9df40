/*
 * Checks internet reachability of the provisioning service and then the licensing gRPC endpoint,
 * after applying the proxy settings stored on this instance. Callers set the proxy through the
 * setters before the run, and the values are handed to GlobalProxy on every execution. Any
 * negative result or exception yields only a Warning, so a machine without internet access can
 * continue with reduced features.
 */
using System;
using System.Collections.Generic;
using System.IO;
using WELVALIA.Installer.Shared.Tasks;
using WELVALIA.Core;
using WELVALIA.Core.Thrift;
using WELVALIA.Utilities;
using WELVALIA.Utilities.NET4;
using WELVALIA.Utilities.Network;
using NLog;
using Grpc.Core;

namespace WELVALIA.Installer.Shared.Prerequisites
{
    public class SystemConnectivityPrereq : PrerequisiteBase
    {
        private static readonly NLog.Logger Logger = LogManager.GetCurrentClassLogger();

        public override string Title { get { return "System connectivity"; } }

        /// <summary>
        /// Used both as the Thrift client timeout and as the gRPC connect deadline.
        /// </summary>
        private const int ConnectTimeout = 20000; // 20 seconds

        /// <summary>
        /// The proxy starts disabled, with an empty server, port 0 and no credentials, until the
        /// setters change these values.
        /// </summary>
        bool _proxyEnabled = false;
        string _proxyServer = "";
        int _proxyPort = 0;
        string _proxyUser = "";
        string _proxyPassword = "";

        protected override TaskBase.ResultWrapper ExecuteInternal()
        {
            try
            {
                // SetProxy runs before both checks on every execution, with an empty host list and
                // this instance's proxy fields.
                GlobalProxy.SetProxy(new List<GlobalProxy.HostAndPort>(), _proxyEnabled, _proxyServer, _proxyPort, _proxyUser, _proxyPassword);
                bool serverIsOk = CheckProvisioningConnection();
                bool serverIsOk_P2 = false;
                // The licensing check runs only after the provisioning ping succeeds.
                if (serverIsOk)
                {
                    serverIsOk_P2 = CheckEcp3Connection();
                }
                // Both flags must be true; serverIsOk_P2 stays false when the first check fails.
                return serverIsOk & serverIsOk_P2 ? Success : Warning("System connectivity check failed. Without internet connection, only offline activation and limited functionality will be available.");
            }
            catch(Exception ex)
            {
                // Exceptions from the provisioning ping end up here, because
                // CheckProvisioningConnection does not catch them; the result is still only a
                // Warning.
                Logger.Error(ex, "Unhandled exception while attempting to ping provisioning service API or licensing through Pelvefen");
                return Warning("Problem performing system connectivity check. Without internet connection, only offline activation and limited functionality will be available.");
            }
        }

        /// <summary>
        /// throws exception if license check could not be executed successfully (it is not a connectivity problem)
        /// </summary>
        /// <returns>true if server is reachable</returns>
        static bool CheckEcp3Connection()
        {
            string rootCert = "";

            // When rootCert is null or empty the default SslCredentials are used; otherwise the
            // text of the named file becomes the root certificate.
            SslCredentials credentials = (String.IsNullOrEmpty(rootCert) ? new SslCredentials() : new SslCredentials(File.ReadAllText(rootCert)));
            Channel channel = new Channel("ecp.licensing.example", 443, credentials);
            bool success = false;

            try
            {
                // Blocks until the channel connects or the deadline passes; a timeout or error
                // surfaces as an exception from Wait and leaves success false.
                channel.ConnectAsync(DateTime.UtcNow.AddMilliseconds(ConnectTimeout)).Wait();
                success = true;

                Logger.Debug("Licensing through Pelvefen communication succeeded.");
            }
            catch (Exception e)
            {
                Logger.Debug("Licensing through Pelvefen communication failed with error. Error: " + e.ToString());
            }
            finally
            {
                try
                {
                    // The channel is shut down on every path, and a shutdown error is ignored so
                    // it cannot change the result.
                    channel.ShutdownAsync().Wait();
                }
                catch
                {
                }
            }

            return success;
        }

        bool CheckProvisioningConnection()
        {
            var provisioningServiceApi = new ThriftProvisioningServiceApi("https://provisioning.example/thrift/api/", null, ConnectTimeout);
            // Exceptions are not caught here; they propagate to ExecuteInternal.
            var provisioningIsOk = ((IProvisioningServiceApi)provisioningServiceApi).Ping(); // various exceptions are possible
            NLog.LogManager.GetCurrentClassLogger().Debug("Provisioning service API ping {0}.", provisioningIsOk ? "succeeded" : "failed");

            return provisioningIsOk;
        }
        /// <summary>
        /// The setters only store values; they take effect on the next ExecuteInternal.
        /// </summary>
        public void SetProxyEnabled(bool enabled)
        {
            _proxyEnabled = enabled;
        }
        public void SetProxyServer(string server)
        {
            _proxyServer = server;
        }
        public void SetProxyPort(int port)
        {
            _proxyPort = port;
        }
        public void SetProxyUser(string proxyUser)
        {
            _proxyUser = proxyUser;
        }
        public void SetProxyPassword(string ProxyPassword)
        {
            _proxyPassword = ProxyPassword;
        }
    }
}
