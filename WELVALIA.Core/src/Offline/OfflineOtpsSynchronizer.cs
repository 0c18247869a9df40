/*
 * Advances stored OTP counters after a client reports the hash of the last offline OTP it used.
 * Under the user lock, each reported and enabled token regenerates up to offlineOtpsCount OTPs
 * from its stored counter and hashes them with the salt. On the first match, it stores the counter
 * of the state that follows the matched OTP. Soft token changes are saved through a user copy;
 * hard token changes go through hard token storage under an additional hard token lock. When
 * nothing matches, counters stay unchanged.
 */
using WELVALIA.Core.Authentication.Otp;
using WELVALIA.Core.Locking;
using WELVALIA.Core.Users;
using WELVALIA.Core.Users.Security;
using WELVALIA.Core.HardTokens;
using WELVALIA.Core.Storage;
using WELVALIA.Services.Interfaces.DTOs;
using WELVALIA.Utilities;
using WELVALIA.Utilities.Realms;
using NLog;

namespace WELVALIA.Core.Offline
{
	public class OfflineOtpsSynchronizer : IOfflineOtpsSynchronizer
	{
		private readonly IStorageProvider _storage;
		private readonly IOtpHasher _hasher;
		private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

		public OfflineOtpsSynchronizer(IStorageProvider storage, IOtpHasher hasher)
		{
			_storage = storage;
			_hasher = hasher;
		}

		public void TrySynchronizeAll(RealmKey realm, string username, LastUsedOfflineOtpHashes lastUsedOfflineOtpHashes, string hashSalt, int offlineOtpsCount)
		{
			// A null report returns before any lock is taken or storage is read.
			if (lastUsedOfflineOtpHashes == null)
			{
				return;
			}

			using (ObjectsLocking.LockUser(username, realm))
			{
				var realStorage = _storage.Get();
				var user = realStorage.userStorage.GetUser(realm, username).GetOrElseThrow<WELVALIA.Services.Interfaces.Exceptions.WelvaliaUserNotFoundException>();

				// A soft token is synchronized only when a hash was reported for it and the user
				// has it enabled and present.
				if (lastUsedOfflineOtpHashes.Soft != null && user.EnabledCredentials.SoftTokens && user.Credentials.SoftToken.HasValue)
				{
					Logger.Trace("Trying to synchronize soft token with offline OTP for user '{0}'.", LogStrings.UserAndRealm(username, realm));

					TrySynchronizeSoft(lastUsedOfflineOtpHashes.Soft, user.Credentials.SoftToken.Value, user, hashSalt, offlineOtpsCount);
				}

				if (lastUsedOfflineOtpHashes.Hard != null && user.EnabledCredentials.HardTokens && user.Credentials.HardToken.HasValue)
				{
					Logger.Trace("Trying to synchronize hard token with offline OTP for user '{0}'.", LogStrings.UserAndRealm(username, realm));

					// This takes the hard token lock while the user lock is still held, so the
					// locks are acquired in the order user, then hard token.
					TrySynchronizeHard(lastUsedOfflineOtpHashes.Hard, user.Credentials.HardToken.Value, hashSalt, offlineOtpsCount);
				}
			}
		}

		/// <summary>
		/// Only event-based soft tokens are handled. Other credential types log and return without
		/// change.
		/// </summary>
		private void TrySynchronizeSoft(string lastOtpHash, SoftTokenSecurityCredentialBase softTokenCredential, WELVALIAUser user, string hashSalt, int offlineOtpsCount)
		{
			if (!(softTokenCredential is SoftTokenSecurityCredential_EventBased))
			{
				Logger.Debug("Attempting to synchronize soft token with offline OTP - credential type is not supported.");
				return;
			}

			var softTokenSecret = (SoftTokenSecurityCredential_EventBased)softTokenCredential;
			var otpData = new OtpData(softTokenCredential.SharedSecret, softTokenSecret.Counter, HashAlgorithmType.NotSpecified);
			var result = TrySynchronize(lastOtpHash, otpData, hashSalt, offlineOtpsCount);

			// A null result means no OTP within the window matched the reported hash.
			if (result != null)
			{
				// The counter is written into the user's own credential object, and that
				// Credentials instance is then attached to the copy that is saved.
				var credentials = user.Credentials;
				((SoftTokenSecurityCredential_EventBased)credentials.SoftToken.Value).Counter = result.Value;

				var copy = user.Copy();
				copy.Credentials = credentials;
				_storage.Get().userStorage.SaveUser(copy, false);

				Logger.Debug("Soft token successfully synchronized with offline OTP.");
			}
		}

		private void TrySynchronizeHard(string lastOtpHash, HardTokenSecurityCredential hardTokenCredential, string hashSalt, int offlineOtpsCount)
		{
			// Locking by serial number keeps the read, counter update and UpdateHardToken together
			// for callers using the same hard token lock.
			using (ObjectsLocking.LockHardToken(hardTokenCredential.HardTokenSerialNumber))
			{
				var realStorage = _storage.Get();
				var hardtokenOption = realStorage.hardTokenStorage.GetHardToken(hardTokenCredential.HardTokenSerialNumber);

				if (!hardtokenOption.HasValue)
				{
					Logger.Warn("Attempting to synchronize hard token with offline OTP for '{0}' that cannot be loaded.", hardTokenCredential.HardTokenSerialNumber);
					return;
				}

				// A token outside its date window is left untouched, even if the reported hash
				// would match.
				if (!hardtokenOption.Value.DateWindowValid())
				{
					Logger.Debug("Attempting to synchronize hard token with offline OTP for expired hard token.");
					return;
				}

				var hardtoken = hardtokenOption.Value as HOTPHardTokenData;

				if (hardtoken == null)
				{
					Logger.Debug("Attempting to synchronize hard token with offline OTP for unsupported hard token.");
					return;
				}

				var otpData = new OtpData(hardtoken.SharedSecret, hardtoken.Counter, hardtoken.HashAlgorithm, hardtoken.OTPLength);
				var result = TrySynchronize(lastOtpHash, otpData, hashSalt, offlineOtpsCount);

				if (result != null)
				{
					// The loaded token object is updated in place, then persisted with
					// UpdateHardToken.
					hardtoken.Counter = result.Value;
					realStorage.hardTokenStorage.UpdateHardToken(hardtoken);

					Logger.Debug("Hard token with '{0}' successfully synchronized with offline OTP.", hardtoken.SerialNumber);
				}
			}
		}


		/// <summary>
		/// Walks forward from the stored counter, regenerating at most offlineOtpsCount OTPs. It
		/// returns the counter of the state after the first OTP whose salted hash equals
		/// lastOtpHash. If the third generated OTP matches, for example, the returned counter is
		/// the one following that third OTP, so the next online OTP continues past it. A count of
		/// zero or no match returns null.
		/// </summary>
		private long? TrySynchronize(string lastOtpHash, OtpData otpData, string hashSalt, int offlineOtpsCount)
		{
            var otpGenerator = new OtpGenerator();
            var newOtpData = otpData;

            for (var i = 0; i < offlineOtpsCount; i++)			
            {
                var resultTuple = otpGenerator.Generate(newOtpData);

                // Hashes are compared as strings with ordinal equality, so the salt must equal the
                // one used when the batch was generated.
                if (_hasher.CreateHash(resultTuple.Item1, hashSalt) == lastOtpHash)
                {
                    return resultTuple.Item2.Counter;
                }
																						
				newOtpData = resultTuple.Item2;
            }

			return null;
		}
	}
}
