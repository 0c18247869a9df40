/*
 * Keeps an offline store of per-user sign-in material (OTP hashes, master recovery key, FIDO
 * credentials, enabled authentication types) alongside global, machine, FIDO and realm settings,
 * all held in one CacheData object. The constructor loads that object once through an
 * OfflineOtpCacheFile; if loading throws, the instance stays alive but most public methods throw
 * CacheNotLoadedException. Per-user values are serialized to JSON and encrypted through
 * IEncryptionFacade before being stored as strings on UserData. Encryption uses impersonation
 * parameters when given, and otherwise uses material set up earlier by PrepareForLaterEncryption.
 * Reads decrypt into a fresh object, so a change only persists when a matching Put method runs.
 * Access to the cache data is serialized by one lock, and every mutation rewrites the whole file
 * through Save.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELVALIA.CredentialProvider.NamedPipeProxyService.DTOs;
using WELVALIA.CredentialProvider.NamedPipeProxyService.Fido;
using WELVALIA.Constants;
using WELVALIA.CredentialProvider.NamedPipeProxyService.OfflineCache.Encryption;
using WELVALIA.Services.Interfaces.ApiDTOs;
using WELVALIA.Services.Interfaces.DTOs;
using WELVALIA.Utilities;
using WELVALIA.Utilities.Realms;
using JetBrains.Annotations;
using NLog;

namespace WELVALIA.CredentialProvider.NamedPipeProxyService.OfflineCache
{



    /// <summary>
    /// Thread-safe offline cache: public entry points take _locker before touching _cacheData, and
    /// private Get/Put helpers assume the caller already holds it.
    /// </summary>
    public class OfflineOtpCache : IOfflineOtpCache
    {

        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// File backend chosen in the constructor; it is read once by Load and rewritten in full by
        /// every Save.
        /// </summary>
        private OfflineOtpCacheFile _cacheFile;
        /// <summary>
        /// Guards _cacheData and every file write; Save relies on callers holding it.
        /// </summary>
        private readonly object _locker = new object();

        /// <summary>
        /// Turns an entered OTP plus salt into the hash form that is compared against the cached
        /// soft and hard hash lists.
        /// </summary>
        private OtpHashMaker _hashMaker = new OtpHashMaker();
        /// <summary>
        /// Starts empty and is replaced by the loaded data; if loading throws, it keeps this empty
        /// value, but loadingFailed then blocks its use.
        /// </summary>
        private CacheData _cacheData = new CacheData();
        /// <summary>
        /// Decides how per-user JSON strings are encrypted and decrypted, either immediately with
        /// impersonation parameters or with per-user material prepared earlier.
        /// </summary>
        private IEncryptionFacade userEncryption;
        /// <summary>
        /// Set only in the constructor and never cleared, so a failed load makes this instance
        /// reject requests for its whole lifetime.
        /// </summary>
        private bool loadingFailed = false;

        /// <summary>
        /// Thrown by CheckLoadingFailed so that callers can tell an unusable cache apart from an
        /// ordinary miss.
        /// </summary>
        internal class CacheNotLoadedException : Exception
        {
            public CacheNotLoadedException(string message) : base(message)
            {
            }
        }
        /// <summary>
        /// protectFile picks which of two file locations is used and is also passed to the file
        /// backend with encryptFile; construction itself never throws for a bad cache file.
        /// </summary>
        internal OfflineOtpCache(IEncryptionFacade userEncryption, bool encryptFile, bool protectFile)
        {
            this.userEncryption = userEncryption;

            string filePath = protectFile ? WELVALIAConstants.OfflineOtpCacheFileLocation : WELVALIAConstants.OfflineOtpCacheFileLocation_Unprotected;
            _cacheFile = new OfflineOtpCacheFile(filePath, ".tmp", encryptFile: encryptFile, protectFile: protectFile);

            // Load failures are caught rather than propagated, so the service can still start; the
            // failure is remembered in loadingFailed instead.
            try
            {
                _cacheData = _cacheFile.Load();

                // A null result means there is no cache yet, which is treated as a normal empty
                // start rather than as a failure.
                if (_cacheData == null)
                {
                    Logger.Info(
                        $"Cache does not exist, starting with empty cache");

                    _cacheData = new CacheData();
                }

                // Dumps the loaded configurations at trace level so the restored state can be
                // inspected in logs.
                Logger.Trace($"Cached machine configuration count: {_cacheData.MachineConfigurations.Count}");
                foreach (KeyValuePair<CredentialProviderType, ComponentSettings> pair in _cacheData.MachineConfigurations)
                {
                    Logger.Trace($"Cached type: '{pair.Key}', configuration: {Newtonsoft.Json.JsonConvert.SerializeObject(pair.Value)}");
                }

                foreach (KeyValuePair<CredentialProviderType, LocalLoginSettings> pair in _cacheData.GlobalConfiguration)
                {
                    Logger.Trace($"Cached global {pair.Key} configuration: {Newtonsoft.Json.JsonConvert.SerializeObject(pair.Value)}");
                }

                Logger.Trace($"Cached user count: {_cacheData.Users.Count}");
            }
            catch (Exception e)
            {
                // The registry check only chooses the log level, Error when the windows_login
                // provider is registered and Debug otherwise; both branches mark the cache as
                // failed.
                if (NamedPipeProxyService.Util.CPRegistryUtil.CredentialProviderRegistered("windows_login"))
                {
                    //Its an issue only if the plugin is registered
                    Logger.Error($"Error while reading offline cache: {e.Message}");
                }
                else
                {
                    Logger.Debug($"Unreadable unused offline cache: {e.Message}");
                }
                loadingFailed = true;
            }
        }

        /// <summary>
        /// Returns the stored global settings for this provider type, or null when none has been
        /// stored yet.
        /// </summary>
        public LocalLoginSettings GetGlobalConfig(CredentialProviderType cpType)
        {
            CheckLoadingFailed();

            lock (_locker)
            {
                Logger.Trace($"Get global configuration for type: {cpType}");

                if (_cacheData.GlobalConfiguration.ContainsKey(cpType))
                {
                    return (_cacheData.GlobalConfiguration[cpType]);
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Replaces or adds the entry for cpType, then writes the whole cache to disk while still
        /// holding the lock.
        /// </summary>
        public void SetGlobalConfig(LocalLoginSettings config, CredentialProviderType cpType)
        {
            CheckLoadingFailed();

            lock (_locker)
            {
                Logger.Trace($"Set global configuration ({cpType})");

                if (_cacheData.GlobalConfiguration.ContainsKey(cpType))
                {
                    _cacheData.GlobalConfiguration[cpType] = config;
                }
                else
                {
                    _cacheData.GlobalConfiguration.Add(cpType, config);
                }

                Save();
            }
        }


        /// <summary>
        /// Returns whatever FIDO settings object was last stored by SetFidoConfig or loaded from
        /// the file.
        /// </summary>
        public FidoSettings GetFidoConfig()
        {
            CheckLoadingFailed();

            lock (_locker)
            {
                Logger.Trace($"Get fido configuration");

                return _cacheData.FidoConfiguration;
            }
        }

        /// <summary>
        /// Overwrites the single FIDO settings value and persists the cache immediately.
        /// </summary>
        public void SetFidoConfig(FidoSettings config)
        {
            CheckLoadingFailed();

            lock (_locker)
            {
                Logger.Trace($"Set fido configuration");

                _cacheData.FidoConfiguration = config;

                Save();
            }
        }

        /// <summary>
        /// Looks up the machine-level settings for this provider type; returns null when the type
        /// has no entry.
        /// </summary>
        public ComponentSettings GetMachineConfig(CredentialProviderType cpType)
        {
            CheckLoadingFailed();

            lock (_locker)
            {
                Logger.Trace($"Get machine configuration for type: {cpType}");

                if (_cacheData.MachineConfigurations.ContainsKey(cpType))
                {
                    return (_cacheData.MachineConfigurations[cpType]);
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Upserts the machine settings for cpType and saves, so every call costs a full file
        /// write.
        /// </summary>
        public void SetMachineConfig(ComponentSettings config, CredentialProviderType cpType)
        {
            CheckLoadingFailed();

            lock (_locker)
            {
                Logger.Trace($"Set machine configuration ({cpType})");

                if (_cacheData.MachineConfigurations.ContainsKey(cpType))
                {
                    _cacheData.MachineConfigurations[cpType] = config;
                }
                else
                {
                    _cacheData.MachineConfigurations.Add(cpType, config);
                }

                Save();
            }
        }

        /// <summary>
        /// Decrypts the user's hash record and returns only its LastHashes part; returns null when
        /// the user or their hash record is missing.
        /// </summary>
        public LastUsedOfflineOtpHashesWithOffsets GetLastHashes(UserKey user, [CanBeNull] ImpersonationParams impersonationParamsOrNull)
        {
            CheckLoadingFailed();

            Logger.Trace($"Get last hashes for the user {user}");

            lock (_locker)
            {
                var userHashes = GetUserHashesInternal(user, impersonationParamsOrNull);
                if (userHashes != null)
                {
                    return userHashes.LastHashes;
                }
                else
                {
                    Logger.Debug($"Cannot resolve last hashes for the user {user} (user was not found)");
                    return null;
                }
            }
        }

        /// <summary>
        /// Returns false both when the MRK has not been used and when no MRK record exists, so
        /// callers cannot tell those cases apart.
        /// </summary>
        public bool GetMrkUsed(UserKey user, [CanBeNull] ImpersonationParams impersonationParamsOrNull)
        {
            CheckLoadingFailed();

            Logger.Trace($"Get if MRK was used for the user {user}");

            lock (_locker)
            {
                var userHashes = GetUserMasterRecoveryKeyInternal(user, impersonationParamsOrNull);
                if (userHashes != null)
                {
                    return userHashes.Used;
                }
                else
                {
                    Logger.Debug($"Cannot resolve MRK used for the user {user} (user was not found)");
                    return false;
                }
            }
        }

        /// <summary>
        /// Builds a new list holding only credentials whose OfflineCounter is above zero and
        /// returns null if there are none. For example, counters 0, 2 and 0 give a list with one
        /// credential. GetFido takes the lock, but the filtering here runs after that lock is
        /// released.
        /// </summary>
        public FidoCredentialList GetUsedFido(UserKey user, [CanBeNull] ImpersonationParams impersonationParamsOrNull)
        {
            CheckLoadingFailed();

            Logger.Trace($"Get used fido for the user {user}");

            FidoCredentialList fideCredentials = this.GetFido(user, impersonationParamsOrNull);
            if (fideCredentials != null)
            {
                // A separate list is built so the filtering does not alter the credential list
                // returned by GetFido.
                var usedCredentials = new FidoCredentialList(new List<WELVALIA.Services.Interfaces.Fido.FidoCredential>());
                uint counter = 0;
                fideCredentials.Credentials.ForEach(cred =>
                {
                    if (cred.OfflineCounter > 0)
                    {
                        usedCredentials.Credentials.Add(cred);
                        // Credentials are only added when OfflineCounter is positive, so a
                        // positive sum here simply means the list is non-empty.
                        counter += cred.OfflineCounter;
                    }
                });

                if (counter > 0)
                {
                    return usedCredentials;
                } 
            }

            return null;
        }

        /// <summary>
        /// Under the lock, decrypts the user's FIDO list, finds the credential whose descriptor id
        /// matches, and advances its signature counter. It then re-encrypts and saves the list. The
        /// nested lock taken inside GetFido succeeds because C# Monitor locks are reentrant for the
        /// same thread.
        /// </summary>
        public void SetUsedFido(UserKey user, UsedFido usedFido, [CanBeNull] ImpersonationParams impersonationParamsOrNull)
        {
            lock (_locker)
            {
            FidoCredentialList fideCredentials = GetFido(user, impersonationParamsOrNull);
            var creds = fideCredentials?.Credentials;
            // A missing user, a missing FIDO record or a null credential list all end here without
            // saving anything.
            if (creds == null)
            {
                Logger.Error($"Can not find credentials for updating counter, user {user}, counter {usedFido.SignatureCounter}");
                return;
            }

            // Descriptor ids are compared byte by byte with SequenceEqual, because array equality
            // would only compare references.
            int signintIndex = creds.FindIndex(
                    (f) => f.Descriptor.Id.SequenceEqual(usedFido.DescriptorId));

            // No credential matched the used descriptor, so only an error is logged; the list is
            // still saved below.
            if (signintIndex == -1)
            {
                Logger.Error($"Can not find credentials for updating counter, user {user}, counter {usedFido.SignatureCounter}");
            }
            else if (creds[signintIndex].SignatureCounter < usedFido.SignatureCounter){
                creds[signintIndex].SignatureCounter = usedFido.SignatureCounter;
                creds[signintIndex].OfflineCounter += 1;
                Logger.Debug($"Updated offline Fido Signature counter for user {user}: {creds[signintIndex].SignatureCounter}->{usedFido.SignatureCounter}");

            }
            else
            {
                Logger.Error($"Older stored offline Fido Signature counter for user {user}, is not lower old: {creds[signintIndex].SignatureCounter} new: {usedFido.SignatureCounter}");

            }

            // Runs in every branch that found a credential list, so the list is rewritten even
            // when no counter changed.
            PutUserFidoInternal(user, fideCredentials, impersonationParamsOrNull);
            }

        }


        /// <summary>
        /// Shared write path for the encrypted per-user fields. It serializes data to compact JSON
        /// and encrypts it, then finds or creates the single UserData for the key and lets setter
        /// choose which field receives the ciphertext. It does not save; each Put method calls Save
        /// afterwards.
        /// </summary>
        private void SetDataToUser(UserKey user, ImpersonationParams impersonationParamsOrNull, Object data, Action<UserData, string> setter)
        {
            string plainStr = Newtonsoft.Json.JsonConvert.SerializeObject(data, Newtonsoft.Json.Formatting.None);

            string encryptedStr;
            // Impersonation parameters select immediate encryption; without them the facade must
            // already hold material prepared by PrepareForLaterEncryption for this user.
            if (impersonationParamsOrNull != null)
            {
                encryptedStr = userEncryption.User_EncryptNow(plainStr, user, impersonationParamsOrNull);
            } else
            {
                encryptedStr = userEncryption.User_Encrypt_UsingPrepared(plainStr, user);
            }
            

            // SingleOrDefault throws if two entries share a key; creating an entry only when none
            // is found keeps at most one entry per key along this path.
            UserData userData = _cacheData.Users.SingleOrDefault(x => x.UserKey == user);
            if (userData == null)
            {
                Logger.Trace($"Adding user data: {user}");

                userData = new UserData() { UserKey = user };
                _cacheData.Users.Add(userData);
            }

            setter(userData, encryptedStr);
        }

        /// <summary>
        /// Returns the decrypted authentication types for the user, or null when the user or that
        /// field is missing.
        /// </summary>
        public CachedAuthenticationTypes GetAuthenticationTypes(UserKey user, [CanBeNull] ImpersonationParams impersonationParamsOrNull)
        {
            CheckLoadingFailed();

            Logger.Trace($"Retrieve authentication types for the user {user}");

            lock (_locker)
            {
                var cachedAuthenticationTypes = GetUserAuthenticationTypesInternal(user, impersonationParamsOrNull);
                if (cachedAuthenticationTypes != null)
                {
                    return cachedAuthenticationTypes;
                }
                else
                {
                    Logger.Debug($"Cannot resolve authentication types for the user {user}");
                    return null;
                }
            }
        }

        /// <summary>
        /// Checks an OTP against the cached hashes. Returns UserNotCached if the types or the
        /// hashes are missing, and EmptyCache if enabled lists have nothing left. Otherwise returns
        /// Success with a remaining count, or InvalidOtp after raising the failure counter. The
        /// updated hash record is persisted in both the Success and InvalidOtp cases.
        /// </summary>
        public CheckOtpResult CheckOtpOffline(UserKey user, string otp, string salt, [CanBeNull] ImpersonationParams impersonationParamsOrNull)
        {
            CheckLoadingFailed();

            lock (_locker)
            {
                Logger.Debug($"Verifying the user {user}");

                var cachedAuthenticationTypes = GetUserAuthenticationTypesInternal(user, impersonationParamsOrNull);
                if (cachedAuthenticationTypes == null)
                {
                    Logger.Trace("User was not found in cache");
                    return new CheckOtpResult(CheckOtpResult.State.UserNotCached, 0);
                }

                var userHashes = GetUserHashesInternal(user, impersonationParamsOrNull);
                if (userHashes == null)
                {
                    Logger.Trace("User was not found in cache");
                    return new CheckOtpResult(CheckOtpResult.State.UserNotCached, 0);
                }

                Logger.Trace("Checking otp in cache");

                // Only spaces are removed, so "123 456" is hashed as "123456"; other separators
                // stay part of the OTP.
                string trimmedOtp = otp.Replace(" ", String.Empty);
                string hash = _hashMaker.Compute(trimmedOtp, salt);
                Logger.Trace("Finding hash: {0}", hash);

                bool isAnyTokenTypeToCheck = false;
                bool availableItemForOtpType = false;
                bool found = false;

                // When both lists are enabled, the reported count is the larger of the two
                // remaining counts, worked out after the check has consumed a hash.
                int remainingHashCount = 0;
                if (cachedAuthenticationTypes.AllTwoFaTypes.SoftTokens)
                {

                    isAnyTokenTypeToCheck = true;
                    // Availability is read before CheckAndUpdate consumes anything, so a list with
                    // exactly one hash left still counts as available for this attempt.
                    availableItemForOtpType = availableItemForOtpType || userHashes.SoftOtpHashes.RemainingCount() > 0;
                    Logger.Trace("Soft tokens enabled");
                    Logger.Trace("Soft hash count: {0}", userHashes.SoftOtpHashes.Count);

                    if (!found)
                    {
                        Logger.Trace("Checking soft hash list");
                        // CheckAndUpdate changes the decrypted copy; that change only reaches the
                        // file through PutUserHashesInternal below.
                        found = userHashes.SoftOtpHashes.CheckAndUpdate(hash);
                    }
                    remainingHashCount = Math.Max(remainingHashCount, userHashes.SoftOtpHashes.RemainingCount());
                }

                if (cachedAuthenticationTypes.AllTwoFaTypes.HardTokens)
                {
                    isAnyTokenTypeToCheck = true;
                    availableItemForOtpType = availableItemForOtpType || userHashes.HardOtpHashes.RemainingCount() > 0;
                    Logger.Trace("Hard tokens enabled");
                    Logger.Trace("Hard hash count: {0}", userHashes.HardOtpHashes.Count);

                    // The hard list is only searched when the soft list did not match, so one OTP
                    // consumes at most one hash.
                    if (!found)
                    {
                        Logger.Trace("Checking hard hash list");
                        found = userHashes.HardOtpHashes.CheckAndUpdate(hash);
                    }
                    remainingHashCount = Math.Max(remainingHashCount, userHashes.HardOtpHashes.RemainingCount());
                }
                
                // With neither soft nor hard enabled, isAnyTokenTypeToCheck stays false and found
                // stays false, so the call ends as InvalidOtp with an incremented failure count,
                // not EmptyCache.
                if (isAnyTokenTypeToCheck && !availableItemForOtpType)
                {
                    Logger.Trace("There is no available item in the offline cache");
                    return new CheckOtpResult(CheckOtpResult.State.EmptyCache, 0);
                }

                if (found)
                {
                    PutUserHashesInternal(user, userHashes, impersonationParamsOrNull);

                    return new CheckOtpResult(CheckOtpResult.State.Success, remainingHashCount);
                }
                else
                {
                    // This counter is what CheckOtpFailuresLimit later compares against its limit
                    // of 10.
                    userHashes.OtpfailureCount++;
                    Logger.Trace("OTP failure ({0})", userHashes.OtpfailureCount);
                    //Saved now to make sure the failure count survives.
                    PutUserHashesInternal(user, userHashes, impersonationParamsOrNull);
                    return new CheckOtpResult(CheckOtpResult.State.InvalidOtp, 0);
                }
            }
        }

        /// <summary>
        /// Compares the entered MRK with the cached one, ignoring dashes and letter case. On a
        /// match it sets Used, re-encrypts and saves the record, and returns Success. A record with
        /// no key gives EmptyCache.
        /// </summary>
        public CheckMrkResult CheckMrkOffline(UserKey user, string mrk, [CanBeNull] ImpersonationParams impersonationParamsOrNull)
        {
            CheckLoadingFailed();

            lock (_locker)
            {
                Logger.Debug($"Verifying the user {user}");


                var hashes = GetUserMasterRecoveryKeyInternal(user, impersonationParamsOrNull);
                if (hashes == null)
                {
                    Logger.Trace("User was not found in cache");
                    return new CheckMrkResult(CheckMrkResult.State.UserNotCached);
                }

                Logger.Trace("Checking MRK in cache");
                if (hashes.MasterRecoveryKey == null || hashes.MasterRecoveryKey.Key == null)
                {
                    Logger.Trace("There is no available item in the offline cache");
                    return new CheckMrkResult(CheckMrkResult.State.EmptyCache);
                }
                   
                // For example, a stored "ABCD-EFGH" matches an entered "abcdefgh", because dashes
                // are stripped from both and case is ignored.
                if (String.Equals(RemoveDashes(hashes.MasterRecoveryKey.Key), RemoveDashes(mrk), StringComparison.OrdinalIgnoreCase))
                {
                    Logger.Trace("MRK used");
                    hashes.Used = true;
                    PutUserMasterRecoveryKeyInternal(user, hashes, impersonationParamsOrNull);

                    return new CheckMrkResult(CheckMrkResult.State.Success);
                }
                return new CheckMrkResult(CheckMrkResult.State.InvalidMrk);
            }
        }

        /// <summary>
        /// Strips every dash so that grouped and ungrouped forms of a key compare equal.
        /// </summary>
        private static string RemoveDashes(string mrk)
        {
            return mrk.Replace("-", "");
        }

        /// <summary>
        /// Counts UserData entries only; entries whose encrypted fields were cleared by
        /// ClearOtpsIfNotNeeded still count, so a non-empty result does not mean hashes are
        /// present.
        /// </summary>
        public bool IsUserCacheEmpty()
        {
            CheckLoadingFailed();

            lock (_locker)
            {
                return _cacheData.Users.Count == 0;
            }
        }

        /// <summary>
        /// Stores the new authentication types, then removes soft or hard hashes and FIDO data for
        /// types that are now disabled, and resets the MRK when two-factor authentication is off.
        /// Each step saves separately, so if a later step throws, the earlier ones are already on
        /// disk; the exception is logged and rethrown.
        /// </summary>
        public void UpdateUser(UserKey user, CachedAuthenticationTypes types, [CanBeNull] ImpersonationParams impersonationParamsOrNull)
        {
            CheckLoadingFailed();

            lock (_locker)
            {
                Logger.Debug($"Save user data (authentication types: {types}) for {user},");

                try
                {
                    PutUserAuthenticationTypesInternal(user, types, impersonationParamsOrNull);

                    DeleteCacheForDisabledAuthenticationTypes(user, impersonationParamsOrNull, types);
                    DeleteMrkIfNoAuthenticationTypeIsEnabled(user, impersonationParamsOrNull, types);
                }
                catch (Exception e)
                {
                    Logger.Error($"Updating user error: {e.Message}");
                    throw;
                }
            }
        }

        /// <summary>
        /// A null argument leaves the matching stored entry untouched, while a non-null one
        /// replaces it; hashes, MRK and FIDO are each encrypted and saved in turn.
        /// </summary>
        public void UpdateUser(UserKey user, OfflineOtpHashes hashes, Mrk mrk, FidoCredentialList fidoCredentials, [CanBeNull] ImpersonationParams impersonationParamsOrNull)
        {
            CheckLoadingFailed();

            lock (_locker)
            {
                try
                {
                    if (hashes != null)
                    {
                        Logger.Debug($"Save user data offline (hashes: {(hashes.Soft != null ? hashes.Soft.Count.ToString() : "<null>")}/{(hashes.Hard != null ? hashes.Hard.Count.ToString() : "<null>")})");

                        // A fresh UserHashes record resets the failure count to zero and discards
                        // any consumption state from the previous record.
                        var userHashes = new UserHashes();
                        userHashes.OtpfailureCount = 0;
                        userHashes.AssignOfflineHashes(hashes);

                        Logger.Debug("Save user data - hashes");
                        PutUserHashesInternal(user, userHashes, impersonationParamsOrNull);
                    }
                    else
                    {
                        Logger.Debug("Save user data - no hashes");
                    }

                    if (mrk != null)
                    {
                        Logger.Debug("Save user data - MRK");
                        // A new record leaves Used at its default, false, so a freshly delivered
                        // MRK starts as unused.
                        UserMasterRecoveryKey userMrk = new UserMasterRecoveryKey()
                        {
                            MasterRecoveryKey = mrk,
                        };
                        PutUserMasterRecoveryKeyInternal(user, userMrk, impersonationParamsOrNull);
                    }
                    else
                    {
                        Logger.Debug("Save user data - no MRK");
                    }

                    if (fidoCredentials != null)
                    {
                        Logger.Debug("Save user data - FIDO");

                        
                        PutUserFidoInternal(user, fidoCredentials, impersonationParamsOrNull);
                    }
                    else
                    {
                        Logger.Debug("Save user data - no FIDO");
                    }

                }
                catch (Exception e)
                {
                    Logger.Error($"Updating user error: {e.Message}");
                    throw;
                }
            }   
        }


        /// <summary>
        /// When no global configuration asks for OTP caching, this removes the encrypted hashes,
        /// MRK and FIDO data from every user. Authentication types and the UserData entries
        /// themselves are kept. It saves only if something was actually removed; with an empty
        /// GlobalConfiguration, nothing counts as needed, so everything is cleared.
        /// </summary>
        public void ClearOtpsIfNotNeeded()
        {
            CheckLoadingFailed();

            lock (_locker)
            {
                bool otpsNeeded = OtpsNeeded_internal();

                if (!otpsNeeded)
                {
                    bool anythingRemoved = false;

                    foreach (UserData userData in _cacheData.Users)
                    {
                        if (userData.EncryptedHashes != null)
                        {
                            Logger.Info($"Offline hashes not needed, clearing: {userData.UserKey}");

                            userData.EncryptedHashes = null;
                            anythingRemoved = true;
                        }
                        
                        if (userData.EncryptedMasterRecoveryKey != null)
                        {
                            Logger.Info($"Offline MRK not needed, clearing: {userData.UserKey}");

                            userData.EncryptedMasterRecoveryKey = null;
                            anythingRemoved = true;
                        }

                        if (userData.EncryptedFido != null)
                        {
                            Logger.Info($"Offline FIDO not needed, clearing: {userData.UserKey}");

                            userData.EncryptedFido = null;
                            anythingRemoved = true;
                        }
                    }

                    if (anythingRemoved)
                    {
                        Save();
                    }
                }
            }
        }

        /// <summary>
        /// Public locked wrapper around OtpsNeeded_internal.
        /// </summary>
        public bool OtpsNeeded()
        {
            CheckLoadingFailed();

            lock (_locker)
            {
                return OtpsNeeded_internal();
            }
        }

        /// <summary>
        /// Does not lock, because its callers already hold _locker. It returns true as soon as one
        /// setting uses OfflineOTPMode.Cache, and false when the dictionary is empty.
        /// </summary>
        private bool OtpsNeeded_internal()
        {
            //Return true if any of the global configs specifies to cache OTPs

            foreach (LocalLoginSettings settings in _cacheData.GlobalConfiguration.Values)
            {
                if (settings.OfflineMode == OfflineOTPMode.Cache)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns a count to show the user, or null when the types or hashes are missing. When
        /// both token types are enabled and both lists were cached, it takes the smaller remaining
        /// count, whereas CheckOtpOffline reports the larger. For example, soft 3 and hard 15
        /// remaining give (true, 3).
        /// </summary>
        public RemainingOtpResult GetRemainingOtpCount(UserKey user, [CanBeNull] ImpersonationParams impersonationParamsOrNull)
        {
            CheckLoadingFailed();

            lock (_locker)
            {
                var cachedAuthenticationTypes = GetUserAuthenticationTypesInternal(user, impersonationParamsOrNull);
                var userHashes = GetUserHashesInternal(user, impersonationParamsOrNull);
                if (cachedAuthenticationTypes != null && userHashes != null)
                {
                    //Calculating remaining OTP count the same way as in checking
                    int remaningOtpCountSoft = 0;
                    int remaningOtpCountHard = 0;

                    //Calc soft remaining
                    if (cachedAuthenticationTypes.AllTwoFaTypes.SoftTokens)
                    {
                        remaningOtpCountSoft = userHashes.SoftOtpHashes.RemainingCount();
                    }

                    //Calc hard remaining
                    if (cachedAuthenticationTypes.AllTwoFaTypes.HardTokens)
                    {
                        remaningOtpCountHard = userHashes.HardOtpHashes.RemainingCount();
                    }

                    //Calc effective remaining based on soft/hard enabled
                    int remainingCount = 0;
                    if (cachedAuthenticationTypes.AllTwoFaTypes.SoftTokens && cachedAuthenticationTypes.AllTwoFaTypes.HardTokens)
                    {
                        Logger.Trace("Both soft and hard tokens are enabled");
                        //Both enabled
                        if (userHashes.SoftOtpHashes.Count > 0 && userHashes.HardOtpHashes.Count > 0)
                        {
                            //Both was cached
                            Logger.Trace("Both soft and hard tokens were cached");
                            remainingCount = Math.Min(remaningOtpCountSoft, remaningOtpCountHard);
                        }
                        else if (userHashes.SoftOtpHashes.Count > 0)
                        {
                            Logger.Trace("Only soft was cached, considering only soft remaining count");
                            //Only soft cached
                            remainingCount = remaningOtpCountSoft;
                        }
                        else if (userHashes.HardOtpHashes.Count > 0)
                        {
                            Logger.Trace("Only hard was cached, considering only hard remaining count");
                            //Only hard cached
                            remainingCount = remaningOtpCountHard;
                        }
                        else
                        {
                            Logger.Trace("Nothing was cached, remaining count is 0");
                            //Nothing cached
                            remainingCount = 0;
                        }

                    }
                    else if (cachedAuthenticationTypes.AllTwoFaTypes.SoftTokens)
                    {
                        Logger.Trace("Only soft is enabled, considering only soft remaining count");
                        //Only soft is enabled
                        remainingCount = remaningOtpCountSoft;

                    }
                    else if (cachedAuthenticationTypes.AllTwoFaTypes.HardTokens)
                    {
                        Logger.Trace("Only hard is enabled, considering only hard remaining count");
                        //Only hard is enabled
                        remainingCount = remaningOtpCountHard;

                    }
                    else
                    {
                        Logger.Trace("Nothing enabled, no remaining count");
                        // With no token type enabled there is nothing to report, so it returns a
                        // non-null result with the show flag off.
                        return new RemainingOtpResult(false, 0);
                    }

                    Logger.Trace("Remaining count to report: {0}", remainingCount);

                    // Counts of 9 or less are reported; a count of 10 or more is hidden by
                    // returning (false, 0).
                    if (remainingCount < 10)
                    {
                        Logger.Trace("Remaining count to report is below threshold, it will be shown");
                        return new RemainingOtpResult(true, remainingCount);
                    }
                    else
                    {
                        Logger.Trace("Remaining count to report is above threshold, not showing");
                        return new RemainingOtpResult(false, 0);
                    }
                }
                else
                {
                    Logger.Debug($"Cannot resolve remaining OTP count for the user {user}");
                    return null;
                }
            }
        }

        /// <summary>
        /// Returns null when the user has no hash record, otherwise whether the failure count is
        /// above 10. A count of 10 gives false and 11 gives true. logInfo is false here so the
        /// per-call debug line about hashes is not logged.
        /// </summary>
        public bool? CheckOtpFailuresLimit(UserKey user, [CanBeNull] ImpersonationParams impersonationParamsOrNull)
        {
            CheckLoadingFailed();

            Logger.Trace("Checking failure status");
            lock (_locker)
            {
                var hashes = GetUserHashesInternal(user, impersonationParamsOrNull, false);
                if (hashes == null)
                {
                    return null;
                }

                long failureLimit = 10;
                Logger.Trace($"Failure status for user {user} is {hashes.OtpfailureCount}/{failureLimit}");
                return (hashes.OtpfailureCount > failureLimit);
            }
        }

        /// <summary>
        /// Delegates to the encryption facade so that later calls without impersonation parameters
        /// can use the prepared path; this runs outside _locker.
        /// </summary>
        public void PrepareForLaterEncryption(UserKey user, ImpersonationParams impersonationParams)
        {
            CheckLoadingFailed();
            userEncryption.User_PrepareForLaterEncryption(user, impersonationParams);
        }

        /// <summary>
        /// Drops the prepared encryption material for one user; later prepared-path calls for that
        /// user depend on the facade having it again.
        /// </summary>
        public void UnprepareEncryption(UserKey user)
        {
            CheckLoadingFailed();
            userEncryption.User_Unprepare(user);
        }

        /// <summary>
        /// Drops prepared encryption material for all users at once.
        /// </summary>
        public void UnprepareAllEncryptions()
        {
            CheckLoadingFailed();
            userEncryption.User_UnprepareAll();
        }

        /// <summary>
        /// Looks up a realm using the normalized key, so lookups ignore case and keep domain and
        /// computer names apart; returns null when unknown.
        /// </summary>
        public UserRealm_WithAutoRegParams GetKnownRealm_OrNull(string domainOrComputerName, bool isDomainUser)
        {
            CheckLoadingFailed();

            string normalizedDomainStr = NormalizeDomainStr(domainOrComputerName, isDomainUser);

            lock (_locker)
            {
                Logger.Trace($"Get realm: {normalizedDomainStr}");
                if (_cacheData.Realms.ContainsKey(normalizedDomainStr))
                {
                    return _cacheData.Realms[normalizedDomainStr];
                    
                } else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Upserts the realm under its normalized key and saves the cache.
        /// </summary>
        public void SetKnownRealm(string domainOrComputerName, bool isDomainUser, UserRealm_WithAutoRegParams realm)
        {
            CheckLoadingFailed();

            string normalizedDomainStr = NormalizeDomainStr(domainOrComputerName, isDomainUser);

            lock (_locker)
            {
                Logger.Trace($"Set known realm ({normalizedDomainStr}:{realm})");

                if (_cacheData.Realms.ContainsKey(normalizedDomainStr))
                {
                    _cacheData.Realms[normalizedDomainStr] = realm;
                }
                else
                {
                    _cacheData.Realms.Add(normalizedDomainStr, realm);
                }

                Save();
            }

        }

        /// <summary>
        /// For example, ("CORP", true) gives "domain:corp" and ("PC1", false) gives "computer:pc1",
        /// so a domain and a computer with the same name never collide.
        /// </summary>
        private string NormalizeDomainStr(string domainOrComputerName, bool isDomainUser)
        {
            return (isDomainUser ? "domain" : "computer") + ":" + domainOrComputerName.ToLowerInvariant();
        }

        #region Authentication types

        /// <summary>
        /// Decrypts and deserializes the stored authentication types. It returns null when the user
        /// entry or the encrypted field is missing. JSON members that the type does not declare are
        /// ignored.
        /// </summary>
        private CachedAuthenticationTypes GetUserAuthenticationTypesInternal(UserKey user, [CanBeNull] ImpersonationParams impersonationParamsOrNull)
        {
            UserData userData = _cacheData.Users.SingleOrDefault(x => x.UserKey == user);
            if (userData == null)
            {
                return null;
            }

            var encryptedStr = userData.EncryptedAuthenticationTypes;
            if (encryptedStr == null)
            {
                return null;
            }

            string decryptedStr;
            if (impersonationParamsOrNull != null)
            {
                decryptedStr = userEncryption.User_DecryptNow(encryptedStr, user, impersonationParamsOrNull);
            } else
            {
                decryptedStr = userEncryption.User_Decrypt_UsingPrepared(encryptedStr, user);
            }
            
            CachedAuthenticationTypes result = Newtonsoft.Json.JsonConvert.DeserializeObject<CachedAuthenticationTypes>(
                decryptedStr,
                new Newtonsoft.Json.JsonSerializerSettings() { MissingMemberHandling = Newtonsoft.Json.MissingMemberHandling.Ignore });

            Logger.Debug($"Cached user {user}, enabled: {result.TwoFactorAuthEnabled}, authentication types: {result.AllTwoFaTypes}");

            return result;
        }

        /// <summary>
        /// Encrypts and stores the types on the user's entry, creating it if needed, and then
        /// saves.
        /// </summary>
        private void PutUserAuthenticationTypesInternal(UserKey user, CachedAuthenticationTypes data, ImpersonationParams impersonationParamsOrNull)
        {
            SetDataToUser(user, impersonationParamsOrNull, data, (userData, encryptedStr) =>
            {
                userData.EncryptedAuthenticationTypes = encryptedStr;
            });

            Save();
        }

        #endregion

        #region Hashes

        /// <summary>
        /// Same decrypt-and-deserialize pattern as for authentication types. The result is a
        /// detached copy, so consumed hashes or failure counts only persist through
        /// PutUserHashesInternal; logInfo controls only the debug summary.
        /// </summary>
        private UserHashes GetUserHashesInternal(UserKey user, [CanBeNull] ImpersonationParams impersonationParamsOrNull, bool logInfo = true)
        {
            UserData userData = _cacheData.Users.SingleOrDefault(x => x.UserKey == user);
            if (userData == null)
            {
                return null;
            }

            var encryptedStr = userData.EncryptedHashes;
            if (encryptedStr == null)
            {
                return null;
            }

            string decryptedStr;
            if (impersonationParamsOrNull != null)
            {
                decryptedStr = userEncryption.User_DecryptNow(encryptedStr, user, impersonationParamsOrNull);
            }
            else
            {
                decryptedStr = userEncryption.User_Decrypt_UsingPrepared(encryptedStr, user);
            }

            UserHashes result = Newtonsoft.Json.JsonConvert.DeserializeObject<UserHashes>(
                decryptedStr,
                new Newtonsoft.Json.JsonSerializerSettings() { MissingMemberHandling = Newtonsoft.Json.MissingMemberHandling.Ignore });

            if (logInfo)
            {
                Logger.Debug("Cached user {0}, remaining hashes: {1} (soft), {2} (hard), {3} (failures)", user, GetHashInfo(result.SoftOtpHashes), GetHashInfo(result.HardOtpHashes), result.OtpfailureCount);
            }

            return result;
        }

        /// <summary>
        /// Replaces the user's encrypted hash record with this one and writes the cache file.
        /// </summary>
        private void PutUserHashesInternal(UserKey user, UserHashes data, ImpersonationParams impersonationParamsOrNull)
        {
            SetDataToUser(user, impersonationParamsOrNull, data, (userData, encryptedStr) =>
            {
                userData.EncryptedHashes = encryptedStr;
            });

            Save();
        }

        #endregion

        /// <summary>
        /// Clears soft or hard hash lists for disabled token types and rewrites the hash record
        /// even when nothing was cleared. It also removes stored FIDO data when FIDO is disabled.
        /// </summary>
        private void DeleteCacheForDisabledAuthenticationTypes(UserKey user, [CanBeNull] ImpersonationParams impersonationParamsOrNull, CachedAuthenticationTypes authenticationTypes)
        {
            var userHashes = GetUserHashesInternal(user, impersonationParamsOrNull);
            if (userHashes != null)
            {
                if (!authenticationTypes.AllTwoFaTypes.SoftTokens)
                {
                    userHashes.ClearSoft();
                }

                if (!authenticationTypes.AllTwoFaTypes.HardTokens)
                {
                    userHashes.ClearHard();
                }

                PutUserHashesInternal(user, userHashes, impersonationParamsOrNull);
            }

            if (!authenticationTypes.AllTwoFaTypes.FIDO)
            {
                // A null list clears EncryptedFido instead of encrypting a JSON null.
                PutUserFidoInternal(user, null, impersonationParamsOrNull);
            }

            
        }

        /// <summary>
        /// Stores an empty, encrypted record rather than removing the field. Afterwards
        /// CheckMrkOffline sees a record with no key and returns EmptyCache, and GetMrkUsed returns
        /// false.
        /// </summary>
        private void DeleteMrkIfNoAuthenticationTypeIsEnabled(UserKey user, ImpersonationParams impersonationParamsOrNull, CachedAuthenticationTypes authenticationTypes)
        {
            if (!authenticationTypes.TwoFactorAuthEnabled)
            {
                PutUserMasterRecoveryKeyInternal(user, new UserMasterRecoveryKey(), impersonationParamsOrNull);
            }
        }

        /// <summary>
        /// Formats remaining over total for logging, computed as total minus IndexOfLastHash minus
        /// one. For example, 20 hashes with IndexOfLastHash 4 give "15/20".
        /// </summary>
        private string GetHashInfo(UserHashes.HashContainer hashes)
        {
            int totalCount = hashes.Count;
            if (hashes.HashList == null)
            {
                return ("<none>");
            }
            else
            {
                return $"{totalCount - hashes.IndexOfLastHash - 1}/{totalCount}";
            }
        }

        /// <summary>
        /// Decrypts the user's MRK record; returns null when the user or the encrypted field is
        /// missing, which callers treat as the user not being cached.
        /// </summary>
        private UserMasterRecoveryKey GetUserMasterRecoveryKeyInternal(UserKey user, [CanBeNull] ImpersonationParams impersonationParamsOrNull, bool logInfo = true)
        {
            UserData userData = _cacheData.Users.SingleOrDefault(x => x.UserKey == user);
            if (userData == null)
            {
                return null;
            }

            var encryptedStr = userData.EncryptedMasterRecoveryKey;
            if (encryptedStr == null)
            {
                return null;
            }

            string decryptedStr;
            if (impersonationParamsOrNull != null)
            {
                decryptedStr = userEncryption.User_DecryptNow(encryptedStr, user, impersonationParamsOrNull);
            }
            else
            {
                decryptedStr = userEncryption.User_Decrypt_UsingPrepared(encryptedStr, user);
            }

            

            UserMasterRecoveryKey result = Newtonsoft.Json.JsonConvert.DeserializeObject<UserMasterRecoveryKey>(
                decryptedStr,
                new Newtonsoft.Json.JsonSerializerSettings() { MissingMemberHandling = Newtonsoft.Json.MissingMemberHandling.Ignore });

            if (logInfo)
            {
                Logger.Debug("Cached user {0}, MRK {1}", userData, result.MasterRecoveryKey != null && result.MasterRecoveryKey.Key != null ? "<present>" : "<none>");
            }

            return result;
        }

        /// <summary>
        /// Encrypts and stores the MRK record, creating the user entry if needed, then saves.
        /// </summary>
        private void PutUserMasterRecoveryKeyInternal(UserKey user, UserMasterRecoveryKey data, ImpersonationParams impersonationParamsOrNull)
        {
            SetDataToUser(user, impersonationParamsOrNull, data, (userData, encryptedStr) =>
            {
                userData.EncryptedMasterRecoveryKey = encryptedStr;
            });

            Save();
        }

        /// <summary>
        /// Decrypts the user's FIDO credential list, or returns null when the user or the encrypted
        /// field is missing; only this method logs the missing-FIDO case.
        /// </summary>
        private FidoCredentialList GetUserFidoInternal(UserKey user, [CanBeNull] ImpersonationParams impersonationParamsOrNull, bool logInfo = true)
        {
            UserData userData = _cacheData.Users.SingleOrDefault(x => x.UserKey == user);
            if (userData == null)
            {
                return null;
            }

            var encryptedStr = userData.EncryptedFido;
            if (encryptedStr == null)
            {
                if (logInfo)
                {
                    Logger.Debug("Cached user {0}, FIDO <none>", userData);
                }
                return null;
            }

            string decryptedStr;
            if (impersonationParamsOrNull != null)
            {
                decryptedStr = userEncryption.User_DecryptNow(encryptedStr, user, impersonationParamsOrNull);
            }
            else
            {
                decryptedStr = userEncryption.User_Decrypt_UsingPrepared(encryptedStr, user);
            }

            FidoCredentialList result = Newtonsoft.Json.JsonConvert.DeserializeObject<FidoCredentialList>(
                decryptedStr,
                new Newtonsoft.Json.JsonSerializerSettings() { MissingMemberHandling = Newtonsoft.Json.MissingMemberHandling.Ignore });

            if (logInfo)
            {
                Logger.Debug("Cached user {0}, FIDO <present>", userData);
            }

            return result;
        }



        /// <summary>
        /// Repeats the SetDataToUser steps inline so that null data can clear EncryptedFido.
        /// Otherwise it serializes and encrypts the list along the impersonated or prepared path,
        /// then saves.
        /// </summary>
        private void PutUserFidoInternal(UserKey user, FidoCredentialList data, ImpersonationParams impersonationParamsOrNull)
        { 
            UserData userData = _cacheData.Users.SingleOrDefault(x => x.UserKey == user);
            if (userData == null)
            {
                Logger.Trace($"Adding user data: {user}");

                userData = new UserData() { UserKey = user };
                _cacheData.Users.Add(userData);
            }

            if (data == null)
            {
                userData.EncryptedFido = null;
            } else
            {
                var plain = Newtonsoft.Json.JsonConvert.SerializeObject(data, Newtonsoft.Json.Formatting.None);

                String encrypted;
                if (impersonationParamsOrNull != null)
                {
                    encrypted = userEncryption.User_EncryptNow(plain, user, impersonationParamsOrNull);
                }
                else
                {
                    encrypted = userEncryption.User_Encrypt_UsingPrepared(plain, user);
                }

                userData.EncryptedFido = encrypted;
            }

            Save();
        }

        /// <summary>
        /// Writes the entire CacheData through the file backend. Failures are logged and rethrown,
        /// and any in-memory changes made before the call stay in place even though the file was
        /// not updated.
        /// </summary>
        private void Save()
        {
            //This must be under lock at all times

            Logger.Debug("Updating offline cache");

            try
            {
                Logger.Trace($"Cache user count: {_cacheData.Users.Count}");
                Logger.Trace($"Cache configuration count: {_cacheData.MachineConfigurations.Count}");
                _cacheFile.Save(_cacheData);
            }
            catch (Exception e)
            {
                Logger.Error($"Error while saving cache: {e.Message}");
                throw;
            }
        }
        /// <summary>
        /// Public locked entry point for reading a user's FIDO credentials; also used inside
        /// SetUsedFido, where the lock is already held.
        /// </summary>
        public FidoCredentialList GetFido(UserKey user, [CanBeNull] ImpersonationParams impersonationParamsOrNull)
        {
            CheckLoadingFailed();

            Logger.Trace($"Get fido credentials for the user {user}");

            lock (_locker)
            {
                return GetUserFidoInternal(user, impersonationParamsOrNull);
            }
        }

        /// <summary>
        /// Called first by most public methods, so after a failed load they throw before taking the
        /// lock or touching _cacheData.
        /// </summary>
        private void CheckLoadingFailed()
        {
            if (loadingFailed)
            {
                Logger.Error($"Offline cache loading failed. Cache does not handle any requests.");
                throw new CacheNotLoadedException("Offline cache loading failed. Cache does not handle any requests.");
            }
        }
    }

}
