/*
 * Bundles the public, authentication and management services of one deployment behind retrying
 * proxies, all discovered through one shared service finder. For each service, a wrapper asks the
 * finder for a channel factory on demand, keeps only the latest factory and disposes the one it
 * replaces. The proxies receive the wrappers' CreateChannel methods as their only way to obtain
 * channels. One lock per Target serializes discovery and factory swaps across all three services.
 */
using System;
using System.ServiceModel;
using WELVALIA.Services.Connector.Services;
using WELVALIA.Services.Interfaces.Api;
using NLog;

namespace WELVALIA.Services.Connector
{
    /// <summary>
    /// This class represents a set of ALRILIX Services.
    /// It represents a target on which the ALRILIX is installed, or an entry point to the ALRILIX cloud (in case of cloud operation).
    /// </summary>
    public class Target : IDisposable
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private readonly ServiceWrapper<IApiService_Public> ServiceWrapper_Public;
        public readonly IApiService_Public ApiService_Public;

        private readonly ServiceWrapper<IApiService_Authentication> ServiceWrapper_Authentication;
        public readonly IApiService_Authentication ApiService_Authentication;

        private readonly ServiceWrapper<IApiService_Management> ServiceWrapper_Management;
        public readonly IApiService_Management ApiService_Management;

        public readonly RadiusAuthWrapper RadiusAuth;

        private WelvaliaServiceFinder finder;
        /// <summary>
        /// Shared with all three wrappers, so finder calls never overlap, whether they come from
        /// channel creation or from GetCurrentServerUri_OrNull.
        /// </summary>
        private object lockObj = new object();

        public Target(ConnectionConfig.Config config)
        {
            Logger.Debug("Service connection is initializing");
            
            finder = new WelvaliaServiceFinder(config);
            
            ServiceWrapper_Public = new ServiceWrapper<IApiService_Public>(finder, lockObj);
            ServiceWrapper_Authentication = new ServiceWrapper<IApiService_Authentication>(finder, lockObj);
            ServiceWrapper_Management = new ServiceWrapper<IApiService_Management>(finder, lockObj);

            // The proxies hold only the CreateChannel delegate and decide when to call it and
            // which refreshDiscovery and forceTest flags to pass.
            ApiService_Public = new ApiServiceWithRetry_Public(ServiceWrapper_Public.CreateChannel);
            ApiService_Authentication = new ApiServiceWithRetry_Authentication(ServiceWrapper_Authentication.CreateChannel);
            ApiService_Management = new ApiServiceWithRetry_Management(ServiceWrapper_Management.CreateChannel);

            // RADIUS requests go through the retrying authentication proxy rather than through a
            // raw channel.
            RadiusAuth = new RadiusAuthWrapper(ApiService_Authentication);
        }


        public string GetCurrentServerUri_OrNull()
        {
            lock (lockObj)
            {
                return finder.GetCurrentServerUri_OrNull();
            }
        }

        /// <summary>
        /// Disposes only the current channel factories, and none of these calls throws, because
        /// each wrapper swallows disposal errors.
        /// </summary>
        public void Dispose()
        {
            ServiceWrapper_Public.Dispose();
            ServiceWrapper_Authentication.Dispose();
            ServiceWrapper_Management.Dispose();
        }

        private class ServiceWrapper<TService> : IDisposable
        {
            private IDisposable ChannelFactory;
            private WelvaliaServiceFinder finder;
            private object lockObj;

            public ServiceWrapper(WelvaliaServiceFinder finder, object lockObj)
            {
                this.finder = finder;
                this.lockObj = lockObj;
            }

            public TService CreateChannel(bool refreshDiscovery, bool forceTest)
            {
                lock (lockObj)
                {
                    // The new factory is obtained before the old one is disposed, so if
                    // FindService throws, the previous factory stays in place.
                    var channelFactory = finder.FindService<TService>(refreshDiscovery, forceTest);
                    DisposeChannelFactory();
                    ChannelFactory = channelFactory;
                    return channelFactory.CreateChannel();
                }
            }

            public void Dispose()
            {
                DisposeChannelFactory();
            }

            private void DisposeChannelFactory()
            {
                try
                {
                    // Disposal errors are swallowed so that neither swapping nor disposing ever
                    // fails. The reference is overwritten or left as it is, not cleared.
                    ChannelFactory?.Dispose();
                }
                catch { }
            }
        }
    }
}
