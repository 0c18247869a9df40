/*
 * Handles logins for components that keep an offline cache. Each online login first records what
 * the client used while offline, then authenticates, and only on success hands back fresh offline
 * data. The ...New methods and MakeAssertionAndSync use SynchronizeExact, which compares the
 * reported OTP offsets with the cache state stored under the same cache key, applies offline FIDO
 * use and flags a recovery key used offline. The older entry points use the plain synchronizer
 * with a count taken from settings. FillOfflineData then saves the new cache state and fills the
 * result through callbacks, so each entry point decides which parts reach its result type.
 */
using System.Collections.Generic;
using System.Linq;
using WELVALIA.Core.Locking;
using WELVALIA.Core.Offline;
using WELVALIA.Core.Offline.OfflineCacheState;
using WELVALIA.Core.Services.Security;
using WELVALIA.Core.SettingsAccess;
using WELVALIA.Core.Storage;
using WELVALIA.Services.Interfaces;
using WELVALIA.Services.Interfaces.ApiDTOs;
using WELVALIA.Services.Interfaces.DTOs;
using WELVALIA.Services.Interfaces.Fido;
using WELVALIA.Services.Interfaces.Services;
using WELVALIA.Utilities.Realms;
using NLog;

namespace WELVALIA.Core.Services
{
    using Mrk = WELVALIA.Services.Interfaces.DTOs.Mrk;

    /// <summary>
    /// Two-factor authentication for components that also work offline (the credential
    /// provider): what the client used while offline is synchronized first, and after a successful
    /// login it gets the next OTP hashes, its recovery key and its FIDO credentials to cache.
    /// </summary>
    public class OfflineAuthenticationService : RetryableService, IOfflineAuthenticationService
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Does the actual authentication, and also supplies the offline cache key stored with a
        /// push challenge.
        /// </summary>
        private readonly IUserAuthenticationService _userAuthenticationService;
        private readonly IStorageProvider _storageProvider;
        private readonly IOfflineOtpsGenerator _offlineOtpsGenerator;
        private readonly IOfflineOtpsSynchronizer _offlineOtpsSynchronizer;
        /// <summary>
        /// Used only by SynchronizeExact. Unlike the plain synchronizer, it is given the stored
        /// cache state of the computer.
        /// </summary>
        private readonly IOfflineOtpsSynchronizerExact _offlineOtpsSynchronizerExact;
        private readonly IOfflineFidoGenerator _offlineFidoGenerator;
        private readonly IOfflineFidoSynchronizer _offlineFidoSynchronizer;
        private readonly IMrkManagementService _mrkManagementService;
        /// <summary>
        /// Supplies the FIDO origin for a component type and computer. Without an origin, no FIDO
        /// data is generated for the cache.
        /// </summary>
        private readonly IComponentSettingsService _componentSettingsService;

        public OfflineAuthenticationService(IUserAuthenticationService userAuthenticationService, IStorageProvider storageProvider,
            IOfflineOtpsGenerator offlineOtpsGenerator, IOfflineOtpsSynchronizer offlineOtpsSynchronizer, IOfflineOtpsSynchronizerExact offlineOtpsSynchronizerExact,
            IOfflineFidoGenerator offlineFidoGenerator, IOfflineFidoSynchronizer offlineFidoSynchronizer, IMrkManagementService mrkManagementService,
            IComponentSettingsService componentSettingsService)
        {
            _userAuthenticationService = userAuthenticationService;
            _storageProvider = storageProvider;
            _offlineOtpsGenerator = offlineOtpsGenerator;
            _offlineOtpsSynchronizer = offlineOtpsSynchronizer;
            _offlineOtpsSynchronizerExact = offlineOtpsSynchronizerExact;
            _offlineFidoGenerator = offlineFidoGenerator;
            _offlineFidoSynchronizer = offlineFidoSynchronizer;
            _mrkManagementService = mrkManagementService;
            _componentSettingsService = componentSettingsService;
        }

        public TwoFactorAuthenticationTypes StartTwoFactorAuthentication(UserRealm_WithAutoRegParams realm, string username, string ip, WhitelistComponent wlComponent)
        {
            // The start and type queries below add nothing offline-specific and pass straight
            // through.
            return _userAuthenticationService.StartTwoFactorAuthentication(realm, username, ip, wlComponent);
        }

        public Start2FaResult StartTwoFactorAuthenticationWithPush(UserRealm_WithAutoRegParams realm, string username, string ip, WhitelistComponent wlComponent, PushComponent pushComponent)
        {
            return _userAuthenticationService.StartTwoFactorAuthenticationWithPush(realm, username, ip, wlComponent, pushComponent);
        }

        public TwoFactorAuthenticationTypes GetAuthenticationTypes(UserRealm realm, string username)
        {
            return _userAuthenticationService.GetAuthenticationTypes(realm, username);
        }

        public TwoFactorAuthenticationTypes GetAuthenticationTypesWithPush(UserRealm realm, string username)
        {
            return _userAuthenticationService.GetAuthenticationTypesWithPush(realm, username);
        }

        /// <summary>
        /// An automatic sync is a postponed authentication: the OTP used offline is checked like any
        /// other, and the cache is refreshed only when it passes.
        /// </summary>
        public AuthenticateAndSyncResult AuthenticateAndSyncNew(LastUsedOfflineOtpHashesWithOffsets lastUsedOfflineOtps, bool? mrkUsedOffline, UserRealm realm, string username, string otp, string offlineOtpsHashSalt, string callerName, string machineName, string componentType, bool isAutoSync, bool generateSelfEnrollmentKey, int componentCompatibility, List<FidoCredential> offlineFido)
        {
            // Defaults are added before the realm key is extracted, so synchronizing,
            // authenticating and generating all use the same realm key.
            realm = RealmUtils.AddRealmDefaults(realm);
            // Only caller name, machine name and component type are known here. The resulting
            // computer key and component type are what the stored cache state and recovery key are
            // looked up by.
            var caller = CallerParamsGetter.ConvertAuthenticationCallerParams(null, callerName, machineName, null, null, null, componentType);
            // Synchronizing runs before authenticating and regardless of its outcome, so offline
            // use is recorded even when the online OTP is wrong.
            SynchronizeExact(realm, username, caller, lastUsedOfflineOtps, mrkUsedOffline, offlineOtpsHashSalt, offlineFido);

            // No computer name and no MrkComponent are passed; the caller is identified by caller
            // name, machine name and component type alone.
            var authResult = _userAuthenticationService.AuthenticateInternal(realm, username, otp, null, callerName, machineName, null, componentType, generateSelfEnrollmentKey);
            var result = new AuthenticateAndSyncResult { AuthenticationResult = authResult };
            // On failure the result carries only the authentication result; hashes, recovery key
            // and FIDO data stay unset.
            if (authResult.Authenticated)
            {
                // All three setters write into result, so this entry point returns FIDO
                // credentials along with hashes and recovery key.
                FillOfflineData(realm, username, caller, offlineOtpsHashSalt, data => result.OfflineOtpHashes = data, mrk => result.MasterRecoveryKey = mrk, fido => result.Fido = fido);
            }
            return result;
        }

        public AuthenticateAndSyncResult AuthenticateAndSync(LastUsedOfflineOtpHashes lastUsedOfflineOtps, UserRealm realm, string username, string computername, string otp, string offlineOtpsHashSalt, string callerName, string machineName, MrkComponent? mrkComponent)
        {
            realm = RealmUtils.AddRealmDefaults(realm);
            var caller = CallerParamsGetter.ConvertAuthenticationCallerParams(computername, callerName, machineName, mrkComponent, null, null, null);
            // Old clients report used hashes without offsets. Synchronization is skipped when they
            // report none.
            if (lastUsedOfflineOtps != null)
            {
                // The plain synchronizer has no stored state to compare against, so it is given
                // the configured hash count instead (20 when unset).
                _offlineOtpsSynchronizer.TrySynchronizeAll(realm.ExtractRealmKey(), username, lastUsedOfflineOtps, offlineOtpsHashSalt, OfflineOtpsCount(caller.ComponentType));
            }

            var authResult = _userAuthenticationService.AuthenticateInternal(realm, username, otp, computername, callerName, machineName, mrkComponent, null, false);
            var result = new AuthenticateAndSyncResult { AuthenticationResult = authResult };
            if (authResult.Authenticated)
            {
                // The FIDO setter does nothing, so this result type never carries FIDO data.
                FillOfflineData(realm, username, caller, offlineOtpsHashSalt, data => result.OfflineOtpHashes = data, mrk => result.MasterRecoveryKey = mrk, fido => { });
            }
            return result;
        }

        public PushChallengeAndSyncResult CheckPushChallengeAndSyncNew(LastUsedOfflineOtpHashesWithOffsets lastUsedOfflineOtps, bool? mrkUsedOffline, UserRealm realm, string username, string pushChallengeId, string offlineCacheKey, string offlineOtpsHashSalt, string callerName, string machineName, string componentType, bool generateSelfEnrollmentKey, bool isNewerThan2840, List<FidoCredential> offlineFido)
        {
            realm = RealmUtils.AddRealmDefaults(realm);
            var caller = CallerParamsGetter.ConvertAuthenticationCallerParams(null, callerName, machineName, null, null, null, componentType);
            // This runs on every poll, including polls that come back with NoChange.
            SynchronizeExact(realm, username, caller, lastUsedOfflineOtps, mrkUsedOffline, offlineOtpsHashSalt, offlineFido);

            // Returns NoChange while the phone has not answered, and DoNotAskAgain for an unknown
            // challenge or a refused answer.
            var pushResult = _userAuthenticationService.CheckPushChallengeInternal(realm, username, pushChallengeId, callerName, machineName, componentType, generateSelfEnrollmentKey);
            var result = new PushChallengeAndSyncResult { PushChallengeResult = pushResult };
            // An authorized push whose cache key does not match still reports Authorized, but
            // without any offline data.
            if (pushResult.Result == PushChallengeRes.Authorized && OfflineCacheKeyMatches(pushChallengeId, offlineCacheKey))
            {
                // Clients that are not flagged isNewerThan2840 get Fido set to null even when an
                // origin exists.
                FillOfflineData(realm, username, caller, offlineOtpsHashSalt, data => result.OfflineOtpHashes = data, mrk => result.MasterRecoveryKey = mrk, fido => result.Fido = isNewerThan2840 ? fido : null);
            }
            return result;
        }

        public AuthenticateAndSyncResult MakeAssertionAndSync(LastUsedOfflineOtpHashesWithOffsets lastUsedOfflineOtps, bool? mrkUsedOffline, UserRealm realm, string username, string clientResponse, string offlineOtpsHashSalt, string callerName, string machineName, string componentTyp, bool generateSelfEnrollmentKey, List<FidoCredential> offlineFido)
        {
            realm = RealmUtils.AddRealmDefaults(realm);
            var caller = CallerParamsGetter.ConvertAuthenticationCallerParams(null, callerName, machineName, null, null, null, componentTyp);
            // Offline FIDO use is applied here, before the assertion is checked. The same list is
            // then also handed to MakeAssertion.
            SynchronizeExact(realm, username, caller, lastUsedOfflineOtps, mrkUsedOffline, offlineOtpsHashSalt, offlineFido);

            var authResult = _userAuthenticationService.MakeAssertion(realm, username, clientResponse, callerName, machineName, componentTyp, generateSelfEnrollmentKey, offlineFido);
            var result = new AuthenticateAndSyncResult { AuthenticationResult = authResult };
            if (authResult.Authenticated)
            {
                FillOfflineData(realm, username, caller, offlineOtpsHashSalt, data => result.OfflineOtpHashes = data, mrk => result.MasterRecoveryKey = mrk, fido => result.Fido = fido);
            }
            return result;
        }

        public PushChallengeAndSyncRes CheckPushChallengeAndSync(LastUsedOfflineOtpHashes lastUsedOfflineOtps, UserRealm realm, string username, string pushChallengeId, string offlineCacheKey, string computername, string offlineOtpsHashSalt, string callerName, string machineName, MrkComponent? mrkComponent)
        {
            realm = RealmUtils.AddRealmDefaults(realm);
            var caller = CallerParamsGetter.ConvertAuthenticationCallerParams(computername, callerName, machineName, mrkComponent, null, null, null);
            if (lastUsedOfflineOtps != null)
            {
                _offlineOtpsSynchronizer.TrySynchronizeAll(realm.ExtractRealmKey(), username, lastUsedOfflineOtps, offlineOtpsHashSalt, OfflineOtpsCount(caller.ComponentType));
            }

            // The old push check carries no caller details, so no self-enrollment key is
            // requested.
            var pushResult = _userAuthenticationService.CheckPushChallenge(realm, username, pushChallengeId);
            var result = new PushChallengeAndSyncRes { PushChallengeResult = pushResult };
            if (pushResult == PushChallengeRes.Authorized && OfflineCacheKeyMatches(pushChallengeId, offlineCacheKey))
            {
                FillOfflineData(realm, username, caller, offlineOtpsHashSalt, data => result.OfflineOtpHashes = data, mrk => result.MasterRecoveryKey = mrk, fido => { });
            }
            return result;
        }

        /// <summary>
        /// The key the client was given with the push must come back, so the cache is handed only
        /// to the computer that started the login.
        /// </summary>
        private bool OfflineCacheKeyMatches(string pushChallengeId, string offlineCacheKey)
        {
            // The key was stored with the challenge when the push was started.
            var stored = _userAuthenticationService.GetPushChallengeOfflineCacheKey(pushChallengeId);
            // A challenge without a stored key passes for any client. Otherwise the strings must
            // be equal, so a client sending null passes only when nothing was stored.
            return stored == null || stored == offlineCacheKey;
        }

        private int OfflineOtpsCount(string componentType)
        {
            // The settings of the component type decide the count. A missing LocalLoginSettings or
            // an unset count both give 20.
            var localLogin = new ComponentTypeSettingsAccess(_storageProvider.Get().settingsProvider).GetComponentTypeSettings(componentType).LocalLoginSettings;
            return localLogin?.OfflineOtpsCountSetting ?? 20;
        }

        /// <summary>
        /// Offline use is checked against the state saved with the cache the client holds (same
        /// cache key); a recovery key used offline is invalidated at the next online login.
        /// </summary>
        private void SynchronizeExact(UserRealm realm, string username, CallerParamsGetter.CallerParams caller, LastUsedOfflineOtpHashesWithOffsets lastUsedOfflineOtps, bool? mrkUsedOffline, string hashSalt, List<FidoCredential> offlineFido)
        {
            var realmKey = realm.ExtractRealmKey();
            var storage = _storageProvider.Get();
            // Exact OTP sync needs both the reported offsets and a computer key, because the cache
            // state is stored per user, realm, computer and component type.
            if (lastUsedOfflineOtps != null && caller.ComputerKey != null)
            {
                var ocs = storage.ocsStorage.LoadOcs(realmKey, username, caller.ComputerKey, caller.ComponentType);
                // The client's cache key must equal the stored one element by element. Otherwise
                // the offsets refer to a different cache, and only a debug line is written.
                if (ocs != null && ocs.CacheKey != null && lastUsedOfflineOtps.CacheKey != null && ocs.CacheKey.SequenceEqual(lastUsedOfflineOtps.CacheKey))
                {
                    _offlineOtpsSynchronizerExact.TrySynchronizeAll(realmKey, username, lastUsedOfflineOtps, hashSalt, ocs, true);
                }
                else
                {
                    Logger.Debug("Offline cache of {0} does not match the stored state, not synchronizing", UserAndRealm(username, realmKey));
                }
            }
            // FIDO use is synchronized whenever a list is given, independent of the OTP checks
            // above and of the computer key.
            if (offlineFido != null)
            {
                _offlineFidoSynchronizer.Synchronize(realmKey, username, offlineFido);
            }
            // The flag is nullable, and only an explicit true marks the key. A computer key and a
            // component type are needed to find the stored record.
            if (mrkUsedOffline == true && caller.ComputerKey != null && caller.ComponentType != null)
            {
                // Load, flag and save all happen inside the lock for this user and realm, so they
                // do not interleave with another recovery-key update that takes the same lock.
                using (ObjectsLocking.LockMrk(username, realmKey))
                {
                    var mrk = storage.mrkStorage.LoadMrk(realmKey, username, caller.ComputerKey, caller.ComponentType);
                    // Only this flag is changed; the rest of the record is written back as it was
                    // loaded.
                    mrk.UpdateAfterOnlineLogin = true;
                    storage.mrkStorage.SaveMrk(realmKey, username, caller.ComputerKey, caller.ComponentType, mrk);
                }
            }
        }

        private static string UserAndRealm(string username, RealmKey realmKey)
        {
            return WELVALIA.Utilities.LogStrings.UserAndRealm(username, realmKey);
        }

        /// <summary>
        /// The next OTP hashes (when the component type caches OTPs), the recovery key of this
        /// computer and the FIDO credentials of its origin; the state behind the hashes is saved
        /// for the next sync.
        /// </summary>
        private void FillOfflineData(UserRealm realm, string username, CallerParamsGetter.CallerParams caller, string hashSalt,
            System.Action<OfflineOtpHashes> setHashes, System.Action<Mrk> setMrk, System.Action<OfflineFido> setFido)
        {
            // Without a computer key or component type there is nowhere to store state, so nothing
            // is filled and the result fields keep their defaults.
            if (caller.ComputerKey == null || caller.ComponentType == null)
            {
                return;
            }
            var realmKey = realm.ExtractRealmKey();
            var localLogin = new ComponentTypeSettingsAccess(_storageProvider.Get().settingsProvider).GetComponentTypeSettings(caller.ComponentType).LocalLoginSettings;
            // Hashes are generated only in Cache mode and when a salt is given; otherwise no
            // hashes are returned and no state is saved.
            if (localLogin != null && localLogin.OfflineMode == OfflineOTPMode.Cache && hashSalt != null)
            {
                // For example, with OfflineOtpsCountSetting unset, 20 hashes are generated.
                var generated = _offlineOtpsGenerator.GenerateAll(realmKey, username, hashSalt, localLogin.OfflineOtpsCountSetting ?? 20);
                // The state is saved under the cache-state lock before setHashes runs, so hashes
                // reach the result only after their state has been stored.
                using (ObjectsLocking.LockOcs(username, realmKey))
                {
                    _storageProvider.Get().ocsStorage.SaveOcs(realmKey, username, caller.ComputerKey, caller.ComponentType, generated.StateToSave);
                }
                setHashes(generated.HashesToSend);
            }
            // Only the windows_login component type receives a recovery key.
            if (caller.ComponentType == "windows_login")
            {
                setMrk(_mrkManagementService.GetMasterRecoveryKey(realm, username, caller.ComputerKey, caller.ComponentType));
            }
            // With no FIDO origin configured for this component and computer, the result gets no
            // FIDO data.
            var origin = _componentSettingsService.GetFidoOrigin_OrNull(caller.ComponentType, caller.ComputerKey);
            if (origin != null)
            {
                setFido(_offlineFidoGenerator.GenerateAll(realmKey, username, origin));
            }
        }
    }
}
