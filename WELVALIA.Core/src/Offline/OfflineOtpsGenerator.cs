/*
 * Precomputes a batch of future OTPs for offline use. Each call creates a fresh 128-byte random
 * cache key. For an enabled event-based soft token, and for an enabled, date-valid HOTP hard
 * token, it generates offlineOtpsCount successive OTPs starting at the stored counter and hashes
 * each with the salt. The hashes go into OfflineOtpHashes for the client. The starting counters
 * and the cache key go into OcsData to be saved, which OfflineOtpsSynchronizerExact later combines
 * with a reported offset. Stored counters are not changed here.
 */
using WELVALIA.Core.Authentication.Otp;
using WELVALIA.Core.HardTokens;
using WELVALIA.Core.Offline.OfflineCacheState;
using WELVALIA.Core.Storage;
using WELVALIA.Services.Interfaces.DTOs;
using WELVALIA.Utilities;
using WELVALIA.Utilities.Realms;
using NLog;
using System.Collections.Generic;
using System.Security.Cryptography;

namespace WELVALIA.Core.Offline
{
    public class OfflineOtpsGenerator : IOfflineOtpsGenerator
    {
        private readonly IStorageProvider _storage;
        private readonly IOtpHasher _hasher;
        /// <summary>
        /// A single random generator per instance supplies every cache key this generator creates.
        /// </summary>
        private readonly RNGCryptoServiceProvider _cacheKeyRandom = new RNGCryptoServiceProvider();
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public OfflineOtpsGenerator(IStorageProvider storage, IOtpHasher hasher)
        {
            _storage = storage;
            _hasher = hasher;
        }

        /// <summary>
        /// Holds the counter used for the first generated OTP and the hashes in generation order.
        /// </summary>
        private class GenerateResult
        {
            public long firstCounter;
            public List<string> hashes;
        }

        public OfflineOtpsGeneratorResult GenerateAll(RealmKey realm, string username, string hashSalt, int offlineOtpsCount)
        {
            var realStorage = _storage.Get();
            var user = realStorage.userStorage.GetUser(realm, username).GetOrElseThrow<WELVALIA.Services.Interfaces.Exceptions.WelvaliaUserNotFoundException>();

            // The same array instance is placed in both the saved state and the data sent out, so
            // both refer to one key.
            var cacheKey = new byte[128];
            _cacheKeyRandom.GetBytes(cacheKey);

            var stateToSave = new OcsData();
            var hashesToSend = new OfflineOtpHashes();

            stateToSave.CacheKey = cacheKey;
            hashesToSend.CacheKey = cacheKey;

            // If the token is disabled or absent, or generation returns null, FirstCounter_Soft
            // stays null and Soft is left unset. The hard token branch below behaves the same way.
            if (user.EnabledCredentials.SoftTokens && user.Credentials.SoftToken.HasValue)
            {
                Logger.Trace("Providing next soft token OTPS for user '{0}'.", LogStrings.UserAndRealm(username, realm));

                var generatedRes = this.GenerateSoft(user.Credentials.SoftToken.Value, hashSalt, offlineOtpsCount);

                if (generatedRes != null)
                {
                    stateToSave.FirstCounter_Soft = generatedRes.firstCounter;

                    hashesToSend.Soft = generatedRes.hashes;
                }
            }

            if (user.EnabledCredentials.HardTokens && user.Credentials.HardToken.HasValue)
            {
                Logger.Trace("Providing next hard token OTPS for user '{0}'.", LogStrings.UserAndRealm(username, realm));

                var generatedRes = this.GenerateHard(user.Credentials.HardToken.Value, hashSalt, offlineOtpsCount);

                if (generatedRes != null)
                {
                    stateToSave.FirstCounter_Hard = generatedRes.firstCounter;
                    
                    hashesToSend.Hard = generatedRes.hashes;
                }
            }

            return new OfflineOtpsGeneratorResult(stateToSave, hashesToSend);
        }

        /// <summary>
        /// Only event-based soft tokens are supported; any other credential type yields null.
        /// </summary>
        private GenerateResult GenerateSoft(Users.Security.SoftTokenSecurityCredentialBase softTokenCredential, string hashSalt, int offlineOtpsCount)
        {
            if (!(softTokenCredential is Users.Security.SoftTokenSecurityCredential_EventBased))
            {
                Logger.Debug("Attempting to generate next hard token OTPs for unsupported credential.");
                return null;
            }

            var softTokenSecret = (Users.Security.SoftTokenSecurityCredential_EventBased)softTokenCredential;
            // No OTP length is passed, and the algorithm is NotSpecified, so OtpData's own
            // handling of those values applies.
            var otpData = new OtpData(softTokenCredential.SharedSecret, softTokenSecret.Counter, HashAlgorithmType.NotSpecified);

            var result = Generate(otpData, hashSalt, offlineOtpsCount);            

            return result;
        }

        /// <summary>
        /// Loads the hard token by serial number. Returns null when it cannot be loaded, is outside
        /// its date window, or is not HOTP token data.
        /// </summary>
        private GenerateResult GenerateHard(Users.Security.HardTokenSecurityCredential hardTokenCredential, string hashSalt, int offlineOtpsCount)
        {
            var realStorage = _storage.Get();
            var hardtokenOption = realStorage.hardTokenStorage.GetHardToken(hardTokenCredential.HardTokenSerialNumber);

            if (!hardtokenOption.HasValue)
            {
                Logger.Warn("Attempting to generate next hard token OTPs for '{0}' that cannot be loaded.", hardTokenCredential.HardTokenSerialNumber);
                return null;
            }

            if (!hardtokenOption.Value.DateWindowValid())
            {
                Logger.Debug("Attempting to generate next hard token OTPs for expired hard token.");
                return null;
            }

            var hardtoken = hardtokenOption.Value as HOTPHardTokenData;

            if (hardtoken == null)
            {
                Logger.Debug("Attempting to generate next hard token OTPs for unsupported hard token.");
                return null;
            }

            // Unlike the soft token path, the token's own hash algorithm and OTP length are used.
            var otpData = new OtpData(hardtoken.SharedSecret, hardtoken.Counter, hardtoken.HashAlgorithm, hardtoken.OTPLength);
            var result = Generate(otpData, hashSalt, offlineOtpsCount);            

            return result;
        }

        /// <summary>
        /// Each step hashes the OTP text (Item1) and feeds the returned state (Item2) into the next
        /// step. For example, a count of 3 from counter 10 gives three hashes, the first from
        /// counter 10. A count of zero or less gives an empty list, but firstCounter is still set.
        /// </summary>
        private GenerateResult Generate(OtpData otpData, string hashSalt, int offlineOtpsCount)
        {
            var result = new GenerateResult();
            // Recorded from the input before the loop, so it reflects the stored counter, not any
            // advanced one.
            result.firstCounter = otpData.Counter;
            result.hashes = new List<string>();

            var otpGenerator = new OtpGenerator();
            var newOtpData = otpData;

            for (var i = 0; i < offlineOtpsCount; i++)
            {
                var resultTuple = otpGenerator.Generate(newOtpData);

                result.hashes.Add(_hasher.CreateHash(resultTuple.Item1, hashSalt));

                newOtpData = resultTuple.Item2;
            }
            
            return result;
        }
    }
}
