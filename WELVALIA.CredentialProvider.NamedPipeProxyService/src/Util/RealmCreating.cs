using System;
using WELVALIA.CredentialProvider.NamedPipeProxyService.OfflineCache;
using WELVALIA.CredentialProvider.NamedPipeProxyService.Services;
using WELVALIA.Services.Interfaces.DTOs;
using WELVALIA.Utilities.Realms;

namespace WELVALIA.CredentialProvider.NamedPipeProxyService.Util {
    /// <summary>
    /// The realm of the logging-on user: their AD domain, or this computer for a local account.
    /// Online it is looked up and remembered in the offline cache (when one is given); offline, or
    /// when the lookup fails, the remembered realm is used, and null means unknown.
    /// </summary>
    public static class RealmCreating {
        private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();

        public static UserRealm_WithAutoRegParams CreateUserRealm(string domainOrComputer, bool isDomainUser, IOfflineOtpCache cache, bool isOnlineLogin, WarningsCollector warnings) {
            if (isOnlineLogin) {
                try {
                    var realm = isDomainUser ? StandardRealms.CreateRealmForAdDomain(domainOrComputer) : StandardRealms.CurrentWindowsComputer;
                    if (cache != null) {
                        try {
                            OfflineCacheErrorHandling.WithWarningsCollecting(warnings, WarningFails.SET_KNOWN_REALM, () => cache.SetKnownRealm(domainOrComputer, isDomainUser, realm));
                        }
                        catch (Exception e) {
                            Logger.Error(e, "Unable to save realm to offline cache, ignoring.");
                        }
                    }
                    return realm;
                }
                catch (Exception e) {
                    if (cache == null) {
                        throw;
                    }
                    Logger.Warn(e, "Unable to get realm of {0}, using the one known from earlier", domainOrComputer);
                }
            }
            if (cache == null) {
                return null;
            }
            try {
                return OfflineCacheErrorHandling.WithWarningsCollecting(warnings, WarningFails.GET_KNOWN_REALM, () => cache.GetKnownRealm_OrNull(domainOrComputer, isDomainUser));
            }
            catch (Exception e) {
                Logger.Error(e, "Unable to get realm from offline cache, ignoring.");
                return null;
            }
        }
    }
}
