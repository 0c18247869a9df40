/*
 * Synchronizes counters from a reported offline OTP hash at an exact position instead of by
 * searching. The position is the first counter saved in OcsData for the batch plus the relative
 * offset the client reports. A single OTP is generated there and compared with the reported hash.
 * On a match, the following counter is returned only if it is ahead of the stored counter. With
 * write true that counter is also persisted; with write false it is only reported in the result.
 * Locking follows the order user lock, then hard token lock.
 */
using WELVALIA.Core.Authentication.Otp;
using WELVALIA.Core.Locking;
using WELVALIA.Core.Users;
using WELVALIA.Core.Users.Security;
using WELVALIA.Core.HardTokens;
using WELVALIA.Core.Offline.OfflineCacheState;
using WELVALIA.Core.Storage;
using WELVALIA.Services.Interfaces.DTOs;
using WELVALIA.Utilities;
using WELVALIA.Utilities.Realms;
using NLog;

namespace WELVALIA.Core.Offline
{
	public class OfflineOtpsSynchronizerExact : IOfflineOtpsSynchronizerExact
	{
		private readonly IStorageProvider _storage;
		private readonly IOtpHasher _hasher;
		private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

		public OfflineOtpsSynchronizerExact(IStorageProvider storage, IOtpHasher hasher)
		{
			_storage = storage;
			_hasher = hasher;
		}

		/// <summary>
		/// lastUsedOfflineOtpHashes and ocsData are dereferenced directly, so callers must pass
		/// non-null values.
		/// </summary>
		public OfflineOtpSynchronizerResult TrySynchronizeAll(RealmKey realm, string username, LastUsedOfflineOtpHashesWithOffsets lastUsedOfflineOtpHashes, string hashSalt, OcsData ocsData, bool write)
		{
			using (ObjectsLocking.LockUser(username, realm))
			{
				var realStorage = _storage.Get();
				var user = realStorage.userStorage.GetUser(realm, username).GetOrElseThrow<WELVALIA.Services.Interfaces.Exceptions.WelvaliaUserNotFoundException>();

				// A counter stays null when its token was not reported, was ineligible, had no
				// saved first counter, or did not match.
				var result = new OfflineOtpSynchronizerResult();

				if (lastUsedOfflineOtpHashes.Soft != null)
				{
					if (lastUsedOfflineOtpHashes.SoftRelativeOffset != null
						&& user.EnabledCredentials.SoftTokens
						&& user.Credentials.SoftToken.HasValue
						&& ocsData.FirstCounter_Soft != null)
					{
						Logger.Trace("Trying to synchronize soft token with offline OTP for user '{0}'.", LogStrings.UserAndRealm(username, realm));

						// The exact counter is the batch start plus the offset. With
						// FirstCounter_Soft 100 and SoftRelativeOffset 4, the OTP is generated at
						// counter 104.
						result.counter_soft = TrySynchronizeSoft(lastUsedOfflineOtpHashes.Soft, ocsData.FirstCounter_Soft.Value + lastUsedOfflineOtpHashes.SoftRelativeOffset.Value, user.Credentials.SoftToken.Value,
							user, hashSalt, write);
					}
				}

				if (lastUsedOfflineOtpHashes.Hard != null)
				{
					if (lastUsedOfflineOtpHashes.HardRelativeOffset != null
						&& user.EnabledCredentials.HardTokens
						&& user.Credentials.HardToken.HasValue
						&& ocsData.FirstCounter_Hard != null)
					{
						Logger.Trace("Trying to synchronize hard token with offline OTP for user '{0}'.", LogStrings.UserAndRealm(username, realm));

						result.counter_hard = TrySynchronizeHard(lastUsedOfflineOtpHashes.Hard, ocsData.FirstCounter_Hard.Value + lastUsedOfflineOtpHashes.HardRelativeOffset.Value, user.Credentials.HardToken.Value,
							hashSalt, write);
					}
				}

				return result;
			}
		}

		/// <summary>
		/// Returns the new counter whenever the hash matches and moves forward, even if write is
		/// false and nothing is saved.
		/// </summary>
		private long? TrySynchronizeSoft(string lastOtpHash, long lastOtpExactCounter, SoftTokenSecurityCredentialBase softTokenCredential,
           WELVALIAUser user, string hashSalt, bool write)
        {
			if (!(softTokenCredential is SoftTokenSecurityCredential_EventBased))
			{
				Logger.Debug("Attempting to synchronize soft token with offline OTP - credential type is not supported.");
				return null;
			}

			var softTokenSecret = (SoftTokenSecurityCredential_EventBased)softTokenCredential;
			var otpData = new OtpData(softTokenCredential.SharedSecret, softTokenSecret.Counter, HashAlgorithmType.NotSpecified);
			var result = TrySynchronize(lastOtpHash, lastOtpExactCounter, otpData, hashSalt);

			// The user's credential is modified and a copy is saved only when write is set and a
			// counter was found.
			if (write && result != null)
			{
				var credentials = user.Credentials;
				((SoftTokenSecurityCredential_EventBased)credentials.SoftToken.Value).Counter = result.Value;

				var copy = user.Copy();
				copy.Credentials = credentials;
				_storage.Get().userStorage.SaveUser(copy, false);

				Logger.Debug("Soft token successfully synchronized with offline OTP.");
			}

			return result;
		}

		/// <summary>
		/// Same checks as the soft path, plus loading the hard token under its own lock. A missing,
		/// expired or non-HOTP token returns null.
		/// </summary>
		private long? TrySynchronizeHard(string lastOtpHash, long lastOtpExactCounter, HardTokenSecurityCredential hardTokenCredential, string hashSalt, bool write)
		{
			using (ObjectsLocking.LockHardToken(hardTokenCredential.HardTokenSerialNumber))
			{
				var realStorage = _storage.Get();
				var hardtokenOption = realStorage.hardTokenStorage.GetHardToken(hardTokenCredential.HardTokenSerialNumber);

				if (!hardtokenOption.HasValue)
				{
					Logger.Warn("Attempting to synchronize hard token with offline OTP for '{0}' that cannot be loaded.", hardTokenCredential.HardTokenSerialNumber);
					return null;
				}

				if (!hardtokenOption.Value.DateWindowValid())
				{
					Logger.Debug("Attempting to synchronize hard token with offline OTP for expired hard token.");
					return null;
				}

				var hardtoken = hardtokenOption.Value as HOTPHardTokenData;

				if (hardtoken == null)
				{
					Logger.Debug("Attempting to synchronize hard token with offline OTP for unsupported hard token.");
					return null;
				}

				var otpData = new OtpData(hardtoken.SharedSecret, hardtoken.Counter, hardtoken.HashAlgorithm, hardtoken.OTPLength);
				var result = TrySynchronize(lastOtpHash, lastOtpExactCounter, otpData, hashSalt);

				// With write false, the loaded token is neither modified nor persisted, though the
				// counter is still returned.
				if (write && result != null)
				{
					hardtoken.Counter = result.Value;
					realStorage.hardTokenStorage.UpdateHardToken(hardtoken);

					Logger.Debug("Hard token with '{0}' successfully synchronized with offline OTP.", hardtoken.SerialNumber);
				}

				return result;
			}
		}


		/// <summary>
		/// The counter stored in otpData is used only as a lower bound, and the OTP itself is
		/// computed at lastOtpExactCounter. With a stored counter of 110, a match whose next-state
		/// counter is 110 or lower returns null.
		/// </summary>
		private long? TrySynchronize(string lastOtpHash, long lastOtpExactCounter , OtpData otpData, string hashSalt)
		{
			var oldCounter = otpData.Counter;
			var otpGenerator = new OtpGenerator();

			// specific for this class: Trick the generator to generate the OTP at exact desired position 
			var trickedOtpData = new OtpData(otpData.SharedSecret, lastOtpExactCounter, otpData.HashAlgorithm, otpData.OtpLength);
			var resultTuple = otpGenerator.Generate(trickedOtpData);

			if (_hasher.CreateHash(resultTuple.Item1, hashSalt) == lastOtpHash)
			{
				var newCounter = resultTuple.Item2.Counter;
				{
					// The strict comparison keeps the stored counter from moving backwards or
					// being rewritten with the same value.
					if (newCounter > oldCounter)
					{
						return newCounter;
					}
					else
					{
						Logger.Debug("Not synchronizing back.");
					}
				}
			}

			return null;
		}
	}
}
