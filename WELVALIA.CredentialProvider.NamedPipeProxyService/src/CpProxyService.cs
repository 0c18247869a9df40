/*
 * Builds the proxy service's parts in dependency order and tears them down in reverse. Start
 * creates one encryption facade and one offline cache on top of it. That cache is shared by the
 * auto-sync, the registration and both pipes, and the pipes are started last. Stop relies on Start
 * having completed, because every field is set only there.
 */
using System;
using WELVALIA.CredentialProvider.NamedPipeProxyService.DTOs;
using WELVALIA.CredentialProvider.NamedPipeProxyService.Fido;
using WELVALIA.CredentialProvider.NamedPipeProxyService.OfflineCache;
using WELVALIA.CredentialProvider.NamedPipeProxyService.OfflineCache.Encryption;
using WELVALIA.CredentialProvider.NamedPipeProxyService.OfflineCache.Encryption.Impersonation;
using WELVALIA.CredentialProvider.NamedPipeProxyService.Services;
using WELVALIA.CredentialProvider.NamedPipeProxyService.TFA;
using WELVALIA.CredentialProvider.NamedPipeProxyService.Util;
using WELVALIA.Services.Connector;
using WELVALIA.Services.Connector.ConnectionConfig;
using WELVALIA.Utilities.Config;

namespace WELVALIA.CredentialProvider.NamedPipeProxyService {
    /// <summary>
    /// The proxy service: the offline cache with its auto-sync, the startup registration and the
    /// two pipes (system and run-as public). Users' cache data is encrypted as the user; where
    /// Windows logon is not available (Mono) the service's own account stands in for the user.
    /// </summary>
    public class CpProxyService {
        private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Created first in Start because the cache is built on it, and ended last in Stop, after
        /// every part that holds the cache has stopped.
        /// </summary>
        private IEncryptionFacade _encryption;
        private OfflineCacheAutoSync _autoSync;
        private Registration _registration;
        private NamedPipeService _systemPipe;
        private NamedPipeService _publicPipe;

        public void Start() {
            Logger.Info("Starting credential provider proxy service");
            // Runs before any other part of the service is constructed.
            Connector.SetDefaultConfig(ConfigCreator.CreateForAuthComponents("windows_login", 10));
            FidoProxyCP.SetFidoMetadataServiceAccessToken(Helper.GetStringSetting("FIDOMetadataServiceAccessToken", null, false));

            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
                _encryption = new EncryptionFacade(c => new WindowsIdentityImpersonationWithProfile(c));
            else
                _encryption = new EncryptionFacade(c => new DummyImpersonation(c));
            var cache = new OfflineOtpCache(_encryption, true, true);
            // The auto-sync receives a factory rather than a single authenticator: each call with
            // a sid builds a new online authenticator bound to that sid and to the same cache.
            _autoSync = new OfflineCacheAutoSync(cache, sid => new AlrilixAuthenticator_Online(true, new WarningsCollector(),
                CredentialProviderUsageScenario.Standard, null, cache, sid, null, new OfflineCacheKeyResult(), false));
            _registration = new Registration(cache);

            // Both pipes share one storage instance, so anything stored through one pipe can be
            // read through the other.
            var runAsStorage = new RunAsPasswordStorage();
            _systemPipe = new NamedPipeService(cache, _autoSync, false, runAsStorage);
            _publicPipe = new NamedPipeService(cache, _autoSync, true, runAsStorage);
            // The pipes start last, so no request can arrive before the cache, auto-sync and
            // registration exist.
            _systemPipe.Start();
            _publicPipe.Start();
            Logger.Info("Credential provider proxy service started");
        }

        public void Stop() {
            Logger.Info("Stopping credential provider proxy service");
            // The pipes stop first, so no new request can reach the parts shut down after them.
            _publicPipe.Stop();
            _systemPipe.Stop();
            _registration.EndBackgroundStartupTasks();
            _autoSync.Terminate();
            _encryption.End();
            Logger.Info("Credential provider proxy service stopped");
        }
    }
}
