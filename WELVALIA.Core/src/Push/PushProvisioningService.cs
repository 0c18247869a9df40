/*
 * Stores the phone messages polled from a provisioning service. Token public keys are queued and
 * matched to users on one background task, while push challenge signatures are indexed by
 * challenge id and saved synchronously. PushProvisioningServiceThread runs the polling loop,
 * sleeping between calls in big or small intervals. It also sends push notifications and records
 * an empty signature placeholder per sent challenge, which can then be looked up by challenge id
 * and expired by cleanupSignatures. When cleanup finds no signatures left, the loop returns to big
 * intervals. One static lock guards signature storage across every storage instance.
 */
using WELVALIA.Core.Notifications;
using WELVALIA.Core.Push.Crypto;
using WELVALIA.Core.Storage;
using WELVALIA.Core.ThriftPush;
using WELVALIA.Core.Users;
using WELVALIA.Core.Locking;
using WELVALIA.Services.Interfaces;
using WELVALIA.Services.Interfaces.Exceptions;
using WELVALIA.Services.Interfaces.Services;
using NLog;
using WELVALIA.Utilities;
using WELVALIA.Utilities.Collections;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using WELVALIA.Services.Interfaces.StringEnums;
using WELVALIA.Constants;
using WELVALIA.Core.Licensing;
using JsonReaderException = Newtonsoft.Json.JsonReaderException;
using JsonConvert = Newtonsoft.Json.JsonConvert;
using ThriftPhoneMessage = WELVALIA.Core.Thrift.Api.PhoneMessages2;
using ThriftTokenInfo = WELVALIA.Core.Thrift.Api.TokenInfo;

namespace WELVALIA.Core.Push
{
    /// <summary>
    /// Search cache for one received token, filled in SaveTokenKeys. Entry i belongs to the i-th
    /// token in the dictionary's enumeration order, and both loops there rely on that pairing.
    /// </summary>
    internal class TokenSearchData
    {
        /// <summary>
        /// Holds every candidate user found for the token. When parsedUserId is not null, only a
        /// matching AD Guid adds a user; otherwise an internal phone or parsed external phone equal
        /// to parsedPhone does.
        /// </summary>
        public List<WELVALIAUser> users;
        public string parsedPhone, parsedUserId;
    }

    /// <summary>
    /// One queued unit of background work: the tokens of one savePhoneMessages call and the
    /// optional signal completed after they are handled.
    /// </summary>
    internal class ProcessingBatch
    {
        public Dictionary<string, WELVALIA.Core.Thrift.Api.TokenInfo> Tokens { get; set; }
        /// <summary>
        /// Set to true after the batch is handled, whether or not saving succeeded, so it tells a
        /// waiter only that processing finished.
        /// </summary>
        public TaskCompletionSource<bool> ProcessedSignal { get; set; }
    }

    public class PushProvisioningServiceStorage : IPushProvisioningServiceStorage
    {
        private readonly IThriftPushProvSignaturesStorage _signaturesStorage;
        private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Static, so all instances of this class serialize access to their signature storage
        /// through this one lock.
        /// </summary>
        private static readonly object _signaturesStorageLock = new object();
        private readonly IStorageProvider _storageProvider;
        private readonly ConcurrentQueue<ProcessingBatch> _pendingBatches = new ConcurrentQueue<ProcessingBatch>();
        /// <summary>
        /// True while a DrainBatchQueue task runs. It is read and written only under
        /// _batchProcessingLock, which keeps at most one drain task alive.
        /// </summary>
        private bool _batchProcessingRunning;
        private readonly object _batchProcessingLock = new object();

        public PushProvisioningServiceStorage(IThriftPushProvSignaturesStorage signaturesStorage, IStorageProvider storageProvider)
        {
            _signaturesStorage = signaturesStorage;
            _storageProvider = storageProvider;
        }

        /// <summary>
        /// Token keys go to a background task, while signatures are saved before this returns. A
        /// caller can wait on the optional signal for token processing; the signal completes at
        /// once when there are no tokens.
        /// </summary>
        public void savePhoneMessages(ThriftPhoneMessage phoneMessages, TaskCompletionSource<bool> tokensProcessedSignal = null)
        {
            Dictionary<string, ThriftTokenInfo> tokens = phoneMessages.Tokens;
            var hasTokens = tokens != null && tokens.Count > 0;

            if (hasTokens)
            {
                var processingBatch = new ProcessingBatch
                {
                    Tokens = hasTokens ? tokens : null,
                    ProcessedSignal = tokensProcessedSignal
                };

                _pendingBatches.Enqueue(processingBatch);
                Logger.Trace("Enqueued batch for background processing: {0} token(s), (queue depth: {1})", hasTokens ? tokens.Count : 0, _pendingBatches.Count);
            }
            else
            {
                tokensProcessedSignal?.SetResult(true);
            }

            // Start background task if not already running
            lock (_batchProcessingLock)
            {
                // The check and the set happen under one lock, so two callers cannot both start a
                // drain task. The check also starts a task for batches left queued when none is
                // running.
                if (!_pendingBatches.IsEmpty && !_batchProcessingRunning)
                {
                    _batchProcessingRunning = true;
                    // The caller does not wait for this task, and exceptions from SaveTokenKeys
                    // are caught inside the drain loop.
                    Task.Run(() => DrainBatchQueue());
                }
            }

            // Unlike tokens, signatures are stored synchronously on the calling thread.
            if (phoneMessages.Signatures != null && phoneMessages.Signatures.Count > 0)
            {
                SaveSignatures(phoneMessages.Signatures);
            }

            Logger.Trace(
                "Phone messages: {0},{1}",
                phoneMessages.Tokens != null ? phoneMessages.Tokens.Count : 0,
                phoneMessages.Signatures != null ? phoneMessages.Signatures.Count : 0
            );
        }

        /// <summary>
        /// Background task that processes batches of token keys from the queue.
        /// Ensures operations are performed sequentially and blocking heavy operations do not cause thrift timeouts.
        /// </summary>
        private void DrainBatchQueue()
        {
            Logger.Debug("Started background task to drain batch queue");

            // Batches are taken in arrival order and handled one at a time on this single task
            // until the queue is seen empty.
            while (_pendingBatches.TryDequeue(out var batch))
            {
                try
                {
                    if (batch.Tokens != null && batch.Tokens.Count > 0)
                    {
                        SaveTokenKeys(batch.Tokens);
                    }
                }
                catch (Exception e)
                {
                    // An exception abandons only the rest of this batch, and the loop moves on to
                    // the next one.
                    Logger.Error(e, "Error while saving token keys from queue");
                }
                finally
                {
                    batch.ProcessedSignal?.SetResult(true);
                }
            }

            Logger.Debug("Finished background task to drain batch queue");

            // Cleared under the same lock that savePhoneMessages uses to decide whether to start a
            // new task.
            lock (_batchProcessingLock)
            {
                _batchProcessingRunning = false;
            }
        }

        public Option<SignatureData> getSignature(string challengeId)
        {
            lock (_signaturesStorageLock)
            {
                var signature = _signaturesStorage.getSignature(challengeId);
                // A null result from storage becomes None.
                return signature != null ? new Some<SignatureData>(signature) : new None<SignatureData>();
            }
        }

        public bool deleteSignature(string challengeId)
        {
            lock (_signaturesStorageLock)
            {
                return _signaturesStorage.deleteSignature(challengeId);
            }
        }

        public string getOfflineCacheKey(string challengeId)
        {
            lock (_signaturesStorageLock)
            {
                return _signaturesStorage.getOfflineCacheKey(challengeId);
            }
        }

        /// <summary>
        /// Stores a placeholder whose Signature carries only the timestamp. pushTimeout is passed
        /// as the lifetime in seconds, which SignatureData uses to fix the expiration.
        /// </summary>
        public void insertEmptySignature(string challengeId, String challengeJson, String timestamp, String offlineCacheKey, int pushTimeout)
        {
            lock (_signaturesStorageLock)
            {
                _signaturesStorage.SaveOne(
                    challengeId,
                    new WELVALIA.Core.Thrift.Api.Signature { Timestamp = timestamp },
                    challengeJson, offlineCacheKey, pushTimeout
                );
            }
        }

        /// <summary>
        /// Removes entries whose Expiration is earlier than the current local time. Returns true
        /// when none remain, and the polling loop then returns to big timeouts.
        /// </summary>
        public bool cleanupSignatures()
        {
            lock (_signaturesStorageLock)
            {
                var signatures = _signaturesStorage.Load();
                var timestamp = SignatureTimestampGenerator.Now;

                // ToList materializes the expired entries, so the collection is not modified while
                // it is being enumerated.
                var expiredSignatures = signatures
                    .Where(sign => sign.Value.Expiration < timestamp)
                    .ToList();

                if (expiredSignatures.Count > 0)
                {
                    Logger.Trace("Cleaning up {0} signatures", expiredSignatures.Count);
                }

                foreach (var expiredSign in expiredSignatures)
                {
                    signatures.Remove(expiredSign.Key);
                }

                return signatures.Count == 0;
            }
        }

        /// <returns>null if not valid (empty) json or a valid object that could be empty</returns>
        private PtaPublicKeyTransferData GetKeyData(string keyJson, WELVALIAUser user)
        {
            try
            {
                return JsonConvert.DeserializeObject<PtaPublicKeyTransferData>(keyJson);
            }
            catch (JsonReaderException e)
            {
                // Only JSON syntax errors are caught here. The user and phone are logged, and the
                // null return tells the caller to skip this user.
                Logger.Trace("Received invalid public key data for user {0}:{1}: {2}", LogStrings.UserAndRealm(user.AD.Username, user.Realm), user.GetPushNotificationPhoneNumber(), e.Message);
            }

            return null;
        }


        /// <summary>
        /// Extract user keys from sync and save them
        /// </summary>
        /// <param name="tokens">Extracted sync data</param>
        private void SaveTokenKeys(Dictionary<string, ThriftTokenInfo> tokens)
        {
            if (tokens.Count > 0)
            {
                Logger.Info("Received {0} token(s)", tokens.Count);
            }

            //create search caches
            List<TokenSearchData> searchData = new List<TokenSearchData>(tokens.Count);
            // Phone and id are parsed once per token here rather than once per user in the scan
            // below.
            foreach (var token in tokens)
            {
                var parsedPhone = PhoneNumberParser.Parse(token.Value.PhoneNumber);
                var parsedUserId = UserIdParser.Parse(token.Key);
                var combinedData = new TokenSearchData
                {
                    users = new List<WELVALIAUser>(),
                    parsedPhone = parsedPhone,
                    parsedUserId = parsedUserId
                };
                searchData.Add(combinedData);
            }

            // Scans every stored user once and tests each one against all tokens.
            _storageProvider.Get().userStorage.WithUsers(true, (user) =>
            {
                string userGuid = user.AD.Guid;
                string internalPhone = user.InternalPhoneNumber;
                string externalPhone = PhoneNumberParser.Parse(user.PhoneNumber);

                for (int j = 0; j < tokens.Count; j++)
                {
                    var combinedData = searchData[j];

                    // A parsed user id makes the match id-only, so phone numbers are then ignored
                    // for this token.
                    if (combinedData.parsedUserId != null)
                    {
                        if (userGuid == combinedData.parsedUserId)
                        {
                            combinedData.users.Add(user);
                            // After an id match, this user is not checked against any later tokens
                            // in this scan.
                            break;
                        }
                    }
                    else if (internalPhone == combinedData.parsedPhone)
                    {
                        combinedData.users.Add(user);
                    }
                    else if (externalPhone == combinedData.parsedPhone)
                    {
                        // The else-if chain adds a user at most once per token, even when both
                        // internal and external phones match.
                        combinedData.users.Add(user);
                    }
                }
            });
            var savedKeys = 0;
            // i walks searchData in step with the dictionary enumeration, pairing each token with
            // its cache entry.
            int i = 0;
            foreach (var tkn in tokens)
            {
                var token = searchData[i];
                i++;

                if (token.users.Count == 0)
                {
                    Logger.Warn("User with id {0} and phone {1} not found, received 'push notification public key' is ignored", tkn.Key, tkn.Value.PhoneNumber);
                    continue;
                }

                // update all matching users. We don't know which phone number push notification SDK uses
                bool found = false;
                foreach (var _user in token.users)
                {
                    // Locks the user and then reloads it, so the save below starts from the stored
                    // state and does not overwrite changes made since the scan.
                    using (ObjectsLocking.LockUser(_user.AD.Username, _user.Realm))
                    {
                        var user = _storageProvider.Get().userStorage.GetUser(_user.Realm, _user.AD.Username).GetOrElse(() => null);
                        if (user == null)
                        {
                            // The user was removed since the scan. Continue still releases the
                            // lock by leaving the using block.
                            continue;
                        }

                        PtaPublicKeyTransferData publicKeyData = GetKeyData(tkn.Value.TokenKey.PublicKey, user);
                        if (publicKeyData == null)
                        {
                            continue;
                        }
                        // The confirmed state is tried first, and UnconfirmedData only if the
                        // confirmed state did not accept the key; || stops after the first
                        // success.
                        bool updated = TryCreateCredential(user, publicKeyData) || TryCreateCredential(user.UnconfirmedData, publicKeyData);
                        if (updated)
                        {
                            _storageProvider.Get().userStorage.SaveUser(user, false);
                            Logger.Debug("Updated user {0}:{1} with public key {2}", LogStrings.UserAndRealm(user.AD.Username, user.Realm), user.GetPushNotificationPhoneNumber(), tkn.Value.TokenKey.PublicKey);
                            savedKeys++;
                            found = true;
                            // Stops at the first user that accepts the key, so at most one user is
                            // updated per token.
                            break;
                        }
                    }
                }
                // Reached when every candidate vanished, had invalid key JSON, or had no soft
                // token whose shared secret reproduces the received check hash.
                if (!found)
                {
                    Logger.Warn("Unauthenticated public key data or received public key data for user without soft token (User id {0} and phone {1}).", tkn.Key, tkn.Value.PhoneNumber);

                    var sb = new StringBuilder();
                    foreach (var _user in token.users)
                    {
                        sb.AppendFormat("{0}:{1};", LogStrings.UserAndRealm(_user.AD.Username, _user.Realm), _user.GetPushNotificationPhoneNumber());
                    }
                    Logger.Warn("Unmatched users: {0}", sb);
                }
            }
            Logger.Trace("Number of users updated: {0}", savedKeys);
        }

        /// <summary>
        /// Accepts the key only when the state has a soft token and the check hash recomputed from
        /// the key with its shared secret equals the received hash. On acceptance it replaces the
        /// push credential.
        /// </summary>
        private bool TryCreateCredential(WELVALIAUserState user, PtaPublicKeyTransferData receivedKeyData)
        {
            if (user != null && user.Credentials.SoftToken.HasValue)
            {
                // The key is decoded before the hash check. Invalid Base64 throws FormatException,
                // which ends processing of the whole batch in DrainBatchQueue.
                byte[] publicKeyRaw = Convert.FromBase64String(receivedKeyData.Key);

                Users.Security.SoftTokenSecurityCredentialBase tokenCredentials = user.Credentials.SoftToken.Value;
                byte[] SharedSecret = tokenCredentials.SharedSecret;

                // This copy holds only the received key, so the hash is recomputed from the key
                // alone with this user's shared secret.
                PtaPublicKeyTransferData calculatedData = new PtaPublicKeyTransferData {Key = receivedKeyData.Key};
                calculatedData.GenerateCheckHash(SharedSecret);
                Logger.Debug("pubkey hash recv: {0}", receivedKeyData.CheckHash);
                Logger.Debug("pubkey hash calc: {0}", calculatedData.CheckHash);

                if (calculatedData.CheckHash == receivedKeyData.CheckHash)
                {
                    Logger.Info("Received public key for user {0}:{1}", LogStrings.UserAndRealm(user.AD.Username, user.Realm), user.GetPushNotificationPhoneNumber());

                    // Any earlier push credential is replaced by one built from the decoded key
                    // bytes.
                    user.Credentials.Push = new Some<Users.Security.PushSecurityCredential>(
                        new Users.Security.PushSecurityCredential(publicKeyRaw, 0)
                        );
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Indexes signatures by the challenge id found in their JSON and saves them in one call
        /// under the signature lock. The signatures themselves are not verified here.
        /// </summary>
        private void SaveSignatures(List<WELVALIA.Core.Thrift.Api.Signature> signatures)
        {
            if (signatures.Count > 0)
            {
                Logger.Trace("Received {0} signature(s)", signatures.Count);
            }

            Dictionary<string, WELVALIA.Core.Thrift.Api.Signature> idToSignature = new Dictionary<string, Thrift.Api.Signature>();

            foreach (var signature in signatures)
            {
                var id = extractChallengeIdFromSignature(signature);
                //firstly check ID (hopefully it's incorruptible), only afterwards verify signature
                if (id != null)
                {
                    // On a duplicate id, the later signature wins after a warning is logged.
                    // Signatures without a readable id are dropped.
                    if (idToSignature.ContainsKey(id))
                    {
                        Logger.Warn("Conflicting push challenge IDs ({0})", id);
                    }

                    idToSignature[id] = signature;
                }
                else
                {
                    Logger.Error("Skipping a signature with unknown id");
                }
            }

            lock (_signaturesStorageLock)
            {
                _signaturesStorage.Save(idToSignature);
            }
        }

        /// <summary>
        /// Returns the challengeId from the signature JSON, or null when the JSON cannot be
        /// deserialized.
        /// </summary>
        public string extractChallengeIdFromSignature(WELVALIA.Core.Thrift.Api.Signature signature)
        {
            try
            {
                var response = PushChallengeResponse.FromJson(signature.Sign);
                return response.ChallengeId;
            }
            catch (PushChallengeException e)
            {
                Logger.Error(e, "Error while extracting push challenge id from signature");
                return null;
            }
        }
    }

    //this class provides interfacing with other components and takes care of resources
    public class PushProvisioningServiceThread : IPushProvisioningServiceThread
    {
        private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Static, so changes to the timeout flag are serialized across all instances.
        /// </summary>
        private static readonly object _bigTimeoutLock = new object();
        private IPushProvisioningServiceApi _pushProvisioningServiceApi;
        private IPushProvisioningServiceStorage _pushProvisioningServiceStorage;
        private readonly IStorageProvider _storageProvider;
        private PushChallengeGenerator _pushChallengeGenerator;
        private readonly LicenseEnforcer _licenseEnforcer;

        private DateTime licenseLastCheck = DateTime.UtcNow.AddMinutes(-1);

        //might be used from different threads
        private bool _useBigTimeout;
        /// <summary>
        /// StopGetPhoneMessages sets this flag, and the polling loop and Sleep read it on another
        /// thread.
        /// </summary>
        private volatile bool _isFinished;
        /// <summary>
        /// Set on the first failure, so only one log entry is written for a run of consecutive
        /// failures. A successful pass clears it.
        /// </summary>
        private volatile bool suppressGetPhoneMessagesErrors;

        /// <summary>
        /// Seconds used when the service returns a non-positive interval.
        /// </summary>
        private static readonly int _nextTimeoutBigSecDefault = 60;
        private static readonly int _nextTimeoutSmallSecDefault = 1;

        //set to null only for tests
        public PushProvisioningServiceThread(
            IPushProvisioningServiceApi pushProvisioningServiceApi,
            IPushProvisioningServiceStorage pushProvisioningStorage,
            IChallengeGenerator challengeGenerator,
            IStorageProvider provider,
            ILicensingService licensingService,
            INotificationManager notificationManager,
            int PushSignatureLifetimeIntervalFromRadius
            )
        {
            this._pushProvisioningServiceApi = pushProvisioningServiceApi;
            this._pushProvisioningServiceStorage = pushProvisioningStorage;
            // Wraps the given generator, which supplies the challenge bytes for every push
            // challenge.
            this._pushChallengeGenerator = new PushChallengeGenerator(challengeGenerator);
            this._useBigTimeout = true;
            this._isFinished = false;
            this._storageProvider = provider;
            this._licenseEnforcer = new LicenseEnforcer(licensingService, notificationManager);
            _pushSignatureLifetimeIntervalFromRadius = PushSignatureLifetimeIntervalFromRadius;
        }

        /// <summary>
        /// Reads and writes happen under _bigTimeoutLock. Switching from small back to big closes
        /// the API connection; any other change only stores the value.
        /// </summary>
        private bool UseBigTimeout
        {
            get
            {
                lock (_bigTimeoutLock)
                {
                    return _useBigTimeout;
                }
            }
            set
            {
                lock (_bigTimeoutLock)
                {
                    //changed from false to true - close connection
                    if (!_useBigTimeout & value)
                    {
                        _pushProvisioningServiceApi.CloseConnection();
                    }
                    _useBigTimeout = value;
                }
            }
        }

        private bool IsFinished
        {
            get { return _isFinished; }
            set { _isFinished = value; }
        }

        /// <summary>
        /// Blocking loop that runs until StopGetPhoneMessages. Each pass fetches messages unless
        /// the license is offline, saves them, then sleeps. A stop is noticed at the top of the
        /// loop or between small sleep steps.
        /// </summary>
        public void StartGetPhoneMessages()
        {
            while (!IsFinished)
            {
                int nextTimeoutBig = _nextTimeoutBigSecDefault;
                int nextTimeoutSmall = _nextTimeoutSmallSecDefault;

                try
                {
                    if (!_licenseEnforcer.LicenseNotOffline())
                    {
                        Logger.Trace("Skipping getting push data from provisioning because of offline activation.");
                    }
                    else
                    {
                        // Passes true while small timeouts are in use.
                        var result = _pushProvisioningServiceApi.GetPhoneMessages2(!UseBigTimeout);

                        // Called without a signal, so token processing continues in the background
                        // while this loop goes on.
                        _pushProvisioningServiceStorage.savePhoneMessages(result);
                        //use local default if returned value is incorrect
                        nextTimeoutBig = result.NextTimeoutBigSec > 0 ? result.NextTimeoutBigSec : _nextTimeoutBigSecDefault;
                        nextTimeoutSmall = result.NextTimeoutSmallSec > 0 ? result.NextTimeoutSmallSec : _nextTimeoutSmallSecDefault;

                        if (_pushProvisioningServiceStorage.cleanupSignatures())
                        {
                            SetGetPhoneMessagesTimeout(true);
                        }
                    }
                    // Also reached when the license is offline, so a skipped pass counts as
                    // success for error suppression.
                    suppressGetPhoneMessagesErrors = false;
                }
                catch (Exception e)
                {
                    if (!suppressGetPhoneMessagesErrors)
                    {
                        suppressGetPhoneMessagesErrors = true;
                        if (e is WelvaliaLicenseNotActivatedException)
                        {
                            Logger.Info("Not getting push data from Provisioning, because subscription is not activated yet. Suppressing later information.");
                        }
                        else
                        {
                            Logger.Warn(e, "Error while getting push data from Provisioning. Suppressing later error messages.");
                        }
                    }
                }

                Sleep(nextTimeoutBig, nextTimeoutSmall);
            }
        }

        /// <summary>
        /// Sleeps in small steps so that a stop or a mode switch is noticed between steps. Example:
        /// big 10 and small 3 give remainder 1. The loop sleeps 3 seconds three times (3+1 and 6+1
        /// are below 10, 9+1 is not), then sleeps 1 more, 10 seconds in all.
        /// </summary>
        private void Sleep(int nextTimeoutBig, int nextTimeoutSmall)
        {
            // In small-timeout mode a single small interval is slept.
            if (UseBigTimeout == false)
            {
                Thread.Sleep(nextTimeoutSmall * 1000);
                return;
            }

            // The integer division gives 0 only when small exceeds big, for example 60 / 90. Big
            // is then slept in one step, with no stop checks.
            if (nextTimeoutBig / nextTimeoutSmall <= 0)
            {
                Logger.Warn("Small interval ({0}) is bigger than big interval ({1})", nextTimeoutSmall, nextTimeoutBig);
                Thread.Sleep(nextTimeoutBig * 1000);
                return;
            }

            var remainder = nextTimeoutBig % nextTimeoutSmall;

            var time = 0;
            do
            {
                if (IsFinished) { return; }
                Thread.Sleep(nextTimeoutSmall * 1000);
                time += nextTimeoutSmall;
            } while (UseBigTimeout && time + remainder < nextTimeoutBig);

            // Skipped if the mode switched to small during the loop.
            if (UseBigTimeout && remainder > 0)
            {
                Thread.Sleep(remainder * 1000);
            }
        }

        /// <summary>
        /// Only sets the flag. The loop ends after its current step, not at once.
        /// </summary>
        public void StopGetPhoneMessages()
        {
            IsFinished = true;
        }

        public void SetGetPhoneMessagesTimeout(bool useBigTimeout)
        {
            UseBigTimeout = useBigTimeout;
        }
        
        /// <summary>
        /// Throws WelvaliaLicenseOfflineException under offline activation. A placeholder signature
        /// is stored only when the send succeeds, so a later response can be matched to the
        /// challenge and expired.
        /// </summary>
        public SendPushNotificationResult SendPushNotification(
            string phoneNumber, PushUserData pushUserData, bool generateOfflineCacheKey, string userId)
        {
            // Offline activation blocks sending entirely, while polling only skips its fetch.
            if (!_licenseEnforcer.LicenseNotOffline())
            {
                Logger.Trace("Cannot send push notification because of offline activation.");
                throw new WelvaliaLicenseOfflineException();
            }

            string mobileAppTokenName = "";
            // Without a storage provider or settings, the token name stays empty.
            if (_storageProvider != null && _storageProvider.Get().settingsProvider != null)
            {
                var coreSettings = new SettingsAccess.CoreSettingsAccess(_storageProvider.Get().settingsProvider, null);
                mobileAppTokenName = coreSettings.GetMobileAppTokenName(null);
            }

            // The same timestamp goes into the challenge and into the placeholder signature, so
            // expiry counts from the moment the challenge is created.
            String timestamp = SignatureTimestampGenerator.GenerateTimestamp();
            
            PushChallenge pushChallenge = _pushChallengeGenerator.GeneratePushChallenge(timestamp, pushUserData, mobileAppTokenName);
            String offlineCacheKey = null;
            if (generateOfflineCacheKey)
            {
                // Created only on request; otherwise null is stored and returned.
                offlineCacheKey = _pushChallengeGenerator.GenerateOfflineKey();
            }

            String message = "Authentication Request";
            Logger.Trace("Sending push notification {0}(ID: {1})", pushChallenge.ChallengeId, pushChallenge.Identicon);
            if (PushProvApi.SendPushNotification(phoneNumber, message, pushChallenge.ToJson(), userId))
            {
                // RADIUS requests, matched case-insensitively, use the lifetime given to the
                // constructor, and all others use the shared constant.
                int lifetime = (string.Compare(pushUserData.componentStr, StringEnums.GetStringValue(PushComponent.RADIUS), true) == 0)
                    ? _pushSignatureLifetimeIntervalFromRadius
                    : WELVALIAConstants.PushSignatureLifetimeInterval;

                _pushProvisioningServiceStorage.insertEmptySignature(
                    pushChallenge.ChallengeId,
                    pushChallenge.ToJson(),
                    timestamp,
                    offlineCacheKey,
                    lifetime);

                return new SendPushNotificationResult
                {
                    sentSuccessfully = true,
                    challengeId = pushChallenge.ChallengeId,
                    identicon = pushChallenge.Identicon,
                    offlineCacheKey = offlineCacheKey
                };
            }

            return new SendPushNotificationResult { sentSuccessfully = false };
        }

        public IPushProvisioningServiceApi PushProvApi { get { return _pushProvisioningServiceApi; } }
        public IPushProvisioningServiceStorage PushProvStorage { get { return _pushProvisioningServiceStorage; } }

        /// <summary>
        /// Always overwritten by the constructor argument.
        /// </summary>
        private int _pushSignatureLifetimeIntervalFromRadius = 150;
    }

    /// <summary>
    /// On failure only sentSuccessfully is set, and the other fields stay null.
    /// </summary>
    public class SendPushNotificationResult
    {
        public bool sentSuccessfully;
        public string challengeId;
        public string identicon;
        public string offlineCacheKey;
    }
}
