/*
 * Persists two-factor user profiles as rows of the Users table, each keyed by realm text plus the
 * upper-invariant username, with the whole profile serialized as JSON in Details. Reads rebuild a
 * WELVALIAUser from that JSON through DeserializeUserData, which also upgrades profiles stored
 * with another version and writes them straight back through SaveUser. Each database method opens
 * its own read or write context from the storage wrapper and disposes it before returning, so no
 * context is held between calls. WithUsers walks rows one at a time under a per-user lock and
 * stops once Shutdown sets a shared flag.
 */
namespace WELVALIA.Core.Users
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using WELVALIA.Core.Locking;
	using WELVALIA.Core.Realms.Storage;
	using WELVALIA.Core.Services.Security;
	using WELVALIA.Core.Storage;
	using WELVALIA.Core.Users.AD;
	using WELVALIA.Core.Users.Auditing;
	using WELVALIA.Core.Users.Json;
	using WELVALIA.Core.Users.Security;
	using WELVALIA.Services.Interfaces.ApiDTOs;
	using WELVALIA.Services.Interfaces.DTOs;
	using WELVALIA.Services.Interfaces.Exceptions;
	using WELVALIA.Utilities.Collections;
	using WELVALIA.Utilities.Network;
	using WELVALIA.Utilities.Realms;
	using Newtonsoft.Json;
	using NLog;

	public class DatabaseUserStorage : IUserStorage
	{
		#region Private fields

		private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

		/// <summary>
		/// Set by Shutdown and polled by WithUsers before each user; volatile so a value written
		/// from another thread is seen by the running loop.
		/// </summary>
		private volatile bool _shutdownRequested;
		private WELVALIA.Core.Storage.IStorageWrapper _storageWrapper;
		private WELVALIA.Core.Settings.ISettingsProvider _settingsProvider;
		private WELVALIA.Core.Realms.Storage.IRealmStorage _realmStorage;
		#endregion

		#region Constructor and Initialization

		public DatabaseUserStorage(WELVALIA.Core.Storage.IStorageWrapper storageWrapper, WELVALIA.Core.Settings.ISettingsProvider settingsProvider, WELVALIA.Core.Realms.Storage.IRealmStorage realmStorage)
		{
			Logger.Debug("DatabaseUserStorage instantiated");
			_storageWrapper = storageWrapper;
			_settingsProvider = settingsProvider;
			_realmStorage = realmStorage;
		}
		#endregion

		/// <summary>
		/// When json is null, welvaliaUser stays null and that null is what goes to Option.Create.
		/// A profile whose version differs from the current one is migrated and saved at once with
		/// canCreateUser left false, so a plain read can write to the database and throws if the
		/// row has been deleted in the meantime.
		/// </summary>
		private Option<WELVALIAUser> DeserializeUserData(string json)
		{
			WELVALIAUser welvaliaUser = null;
			if (json != null)
			{
				DbUserData data = JsonConvert.DeserializeObject<DbUserData>(json);
				welvaliaUser = CreateWelvaliaUser(data.Realm, data.DataObject, data.ADUser);

				if (welvaliaUser.NeedMigration())
				{
					welvaliaUser.DoProfileMigration(_realmStorage);

					// Update user with migrated data
					SaveUser(welvaliaUser);
				}
			}

			return Option.Create<WELVALIAUser>(welvaliaUser);
		}

		/// <summary>
		/// Regroups the flat JSON fields into credentials, enabled flags and audit counters.
		/// Unconfirmed data is rebuilt by recursion with the same realm and AD account, ending at
		/// the first level whose UnconfirmedData is null.
		/// </summary>
		private static WELVALIAUser CreateWelvaliaUser(RealmKey realm, JsonUserDataStorageObject data, InMemoryADUserAccount adUser)
		{
			var creds = new Credentials(data.SmsSecurityCredential, data.SoftTokenSecurityCredential, data.HardTokenSecurityCredential, 
									data.MrkSecurityCredential, data.PushSecurityCredential, data.FidoSecurityCredential);
			var enabledCreds = new EnabledCredentials(data.SmsEnabled, data.SoftTokensEnabled, data.HardTokensEnabled, data.SoftTokensPushEnabled, data.FidoEnabled);
			var audit = new Audit(data.LastSuccessfulAuthentication, data.LastFailedAuthentication, data.LifetimeSuccesses, data.LifetimeFailures, data.UnsuccessfulAttempts);
			var isLocked = data.TwoFactorAuthIsLocked;

			return new WELVALIAUser(realm, adUser, enabledCreds, creds, audit, isLocked, data.InternalPhoneNumber, data.ProvisionedWithCompleteId, data.SelfEnrollmentKey, null,
				data.UnconfirmedData != null ? CreateWelvaliaUser(realm, data.UnconfirmedData, adUser) : null,
				data.ManualPhoneNumber, data.ManualEmail, data.ManualDisplayname, data.ProfileVersion, data.SoftTokenType, data.JwtTokens, data.UsedComponents);
		}

		/// <summary>
		/// Matches on realm text and the upper-invariant name, so "jdoe" and "JDoe" both find a row
		/// whose NormalizedName is "JDOE"; a null username throws before any query. The read
		/// context is disposed before deserializing, so a migration save opens its own write
		/// context rather than nesting inside this one.
		/// </summary>
		public Option<WELVALIAUser> GetUser(RealmKey realm, string username)
		{
			var normalizedName = username.ToUpperInvariant();
			
			DbUserEntry user = null;
			var realmText = realm.Text;
			using (var context = _storageWrapper.GetDbContext(WELVALIA.Core.Storage.ContextForEntity.Users, StorageAccessType.Read))
			{
				user = context.Users.Where(u => u.Realm.Equals(realmText)
					&& u.NormalizedName.Equals(normalizedName)).FirstOrDefault();
			}

			if (user == null)
			{
				return new None<WELVALIAUser>();
			}

			return DeserializeUserData(user.Details);
		}
		/// <summary>
		/// Case-insensitive because both the argument and the stored Guid are upper-cased inside
		/// the query; the first matching row wins.
		/// </summary>
		public Option<WELVALIAUser> GetUserByGuid(string userGuid)
		{
			var guid = userGuid.ToUpper();
			DbUserEntry user = null;
			using (var context = _storageWrapper.GetDbContext(ContextForEntity.Users, StorageAccessType.Read))
			{
				user = context.Users.Where(u => u.Guid.ToUpper().Equals(guid)).FirstOrDefault();
			}

			if (user == null)
			{
				return new None<WELVALIAUser>();
			}

			return DeserializeUserData(user.Details);
		}
		/// <summary>
		/// Finds the row by realm and upper-invariant name. An existing row gets new Details and
		/// Guid, while its Name keeps the value it was first written with. A missing row is added
		/// only when canCreateUser is true; otherwise a user-not-found exception is thrown and
		/// nothing is written.
		/// </summary>
		public void SaveUser(WELVALIAUser user, bool canCreateUser = false)
		{
			Logger.Debug("Saving the user object for user \"{0}\"", user.AD.Username);

			// Needed for preventing warnings from code analyzer
			if (user == null || string.IsNullOrEmpty(user.AD.Username))
			{
				throw new ArgumentNullException();
			}

			// Serialized before the write context opens, so a serialization failure leaves the
			// database untouched.
			string userData = JsonConvert.SerializeObject(new DbUserData(new JsonUserDataStorageObject(user), InMemoryADUserAccount.Create(user), user.Realm));

			var userAndRealm = WELVALIA.Utilities.LogStrings.UserAndRealm(user.AD.Username, user.Realm);

			var normalizedName = user.AD.Username.ToUpperInvariant();
			var realmText = user.Realm.Text;

			using (var context = _storageWrapper.GetDbContext(ContextForEntity.Users, StorageAccessType.Write))
			{
				DbUserEntry dbUser = context.Users.Where(u => u.Realm.Equals(realmText) && u.NormalizedName.Equals(normalizedName)).FirstOrDefault();
				if (dbUser == null)
				{
					if (!canCreateUser)
					{
						Logger.Debug("User '" + user.AD.Username + "' not found.");
						throw WelvaliaUserNotFoundException.Construct(user.AD.Username);
					}

					Logger.Debug("Adding user profile for user \"{0}\"", userAndRealm);
					context.Users.Add(new DbUserEntry() { Name = user.AD.Username, NormalizedName = normalizedName, Realm = realmText, Guid = user.AD.Guid, Details = userData });
				}
				else
				{
					Logger.Debug("Updating user profile for user \"{0}\"", userAndRealm);
					dbUser.Details = userData;
					dbUser.Guid = user.AD.Guid;
				}

				// A single SaveChanges commits either the insert or the update.
				context.SaveChanges();
			}
		}
		public void InvalidateCached(RealmKey realmKey, string username)
		{
		}

		/// <summary>
		/// Rows are copied into a list and the read context is disposed before the loop, so actions
		/// and migration saves run with no read context open. A null realm loads every realm. When
		/// ouPath is null, every user goes to the action. Otherwise users without a distinguished
		/// name are skipped, and the rest are kept only when their OU path contains ouPath as a
		/// substring.
		/// </summary>
		public void WithUsers(bool tryOptimizeOutUnused, Action<WELVALIAUser> action, RealmKey realmOrNull, string structurePath = null)
		{
			List<DbUserEntry> allUsers = null;

			string ouPath = null;
			ouPath = DomainHelper.GetPathWithoutServerName(structurePath);

			using(var context = _storageWrapper.GetDbContext(ContextForEntity.Users, StorageAccessType.Read))
			{
				var query = context.Users.AsQueryable<DbUserEntry>();
				if(realmOrNull != null)
				{
					query = context.Users.Where(u => u.Realm.Equals(realmOrNull.Text));
				}

				allUsers = query.ToList();
			}

			foreach (var user in allUsers)
			{
				// For long operations, this gets run quite a bit, so we want to interrupt faster than waiting for the full loop to finish
				if(_shutdownRequested)
				{
					// Throws rather than returning, so the caller sees a partly processed set as a
					// failure; users already handled keep whatever the action did to them.
					Logger.Trace("Stopping the users task");
					throw new Exception("Users operation interrupted");
				}

				var result = DeserializeUserData(user.Details);
				if(result.HasValue)
				{
					// The lock is taken per user and held while the action runs; leaving through
					// continue still disposes it.
					using(var lockObj = ObjectsLocking.LockUser(user.NormalizedName, result.Value.Realm))				
					{
						if(ouPath == null)
						{
							action(result.Value);
							continue;
						}

						if(string.IsNullOrWhiteSpace(result.Value.AD.DistinguishedName))
						{
							continue;
						}

						string userOuPath = DomainHelper.GetPathFromDistinguishedName(result.Value.AD.DistinguishedName);
						if(userOuPath != null && userOuPath.Contains(ouPath))
						{
							action(result.Value);
						}
					}
				}
			}
		}
		/// <summary>
		/// Projects only Name, Guid and Realm, so no profile JSON is read; the ordering, when asked
		/// for, is by Guid.
		/// </summary>
		public List<SimpleUser> GetSimpleUserList(bool orderByGuid)
		{
			using (var context = _storageWrapper.GetDbContext(ContextForEntity.Users, StorageAccessType.Read))
			{
				if (orderByGuid)
				{
					return context.Users.Select(user => new SimpleUser()
					{
						Name = user.Name,
						Guid = user.Guid,
						Realm = user.Realm
					}).OrderBy(o => o.Guid).ToList();
				}
				else
				{
					return context.Users.Select(user => new SimpleUser()
					{
						Name = user.Name,
						Guid = user.Guid,
						Realm = user.Realm
					}).ToList();
				}

			}
		}

		public void Shutdown()
		{
			_shutdownRequested = true;
		}

		/// <summary>
		/// A null realm counts the users of all realms.
		/// </summary>
		public int CountUsers(RealmKey realm)
		{
			var realmText = realm?.Text;
			using (var context = _storageWrapper.GetDbContext(ContextForEntity.Users, StorageAccessType.Read))
			{
				if(realmText == null)
				{
					return context.Users.Count();
				}
				else
				{
					return context.Users.Where(u => u.Realm.Equals(realmText)).Count();
				}				
			}
		}

		/// <summary>
		/// Create a user account just in time with the given username.  Create a separate ADUser concept so that
		/// we don't have to recreate it all the time.
		/// </summary>
		public void CreateUser(RealmKey realm, string username, string phone, string email, string displayname, string distinguished, string syncPhone, string syncEmail, string syncDisplayname)
		{
			CreateUserInternal(realm, username, phone, email, displayname, distinguished, syncPhone, syncEmail, syncDisplayname, null);
		}
		public void CreateUser(RealmKey realm, string username, string phone, string email, string displayname, string distinguishedName, string syncPhone, string syncEmail, string syncDisplayname, EnabledCredentials enabledCredentials)
		{
			CreateUserInternal(realm, username, phone, email, displayname, distinguishedName, syncPhone, syncEmail, syncDisplayname, enabledCredentials);
		}

		/// <summary>
		/// Builds a fresh profile from the stored default user config. Phone, email and display
		/// name become manual values, and the sync values go to the new AD account. Any exception
		/// inside, including the duplicate-name one, is rethrown as
		/// WelvaliaUserInvalidOperationException carrying only the original message, so the
		/// original type and stack are lost.
		/// </summary>
		private void CreateUserInternal(RealmKey realm, string username, string phone, string email, string displayname, string distinguished, string syncPhone, string syncEmail, string syncDisplayname, EnabledCredentials enabledCredentials)
		{
			Logger.Trace("Creating user, realm='{0}', name='{1}', phone='{2}', email='{3}'", realm, username, phone, email);
			try
			{
				var normalizedName = username.ToUpperInvariant();
				var realmText = realm.Text;

				var defaultUserConfigFromStorage = new WELVALIA.Core.SettingsAccess.CoreSettingsAccess(_settingsProvider).GetDefaultUserConfig();
				var defaultUserConfig = DefaultUserConfigCreator.Create(realm, defaultUserConfigFromStorage, enabledCredentials);

				// The row's Guid is taken from this new account.
				var adUser = InMemoryADUserAccount.Create(username, true, false, syncPhone, syncEmail, syncDisplayname, distinguished);
				var userData = JsonConvert.SerializeObject(new DbUserData(new JsonUserDataStorageObject(defaultUserConfig)
				{
					ManualPhoneNumber = phone,
					ManualEmail = email,
					ManualDisplayname = displayname
				}, adUser, realm));

				using (var context = _storageWrapper.GetDbContext(ContextForEntity.Users, StorageAccessType.Write))
				{
					// A row with the same realm and normalized name makes the creation fail.
					if (context.Users.Any(u => u.NormalizedName.Equals(normalizedName) && u.Realm == realmText))
					{
						throw new WelvaliaUserInvalidOperationException(string.Format(WELVALIA.Utilities.Translations.Translations.T("USER_ALREADY_EXISTS"), username));
					}

					context.Users.Add(new DbUserEntry() { Name = username, NormalizedName = normalizedName, Realm = realmText, Guid = adUser.Guid, Details = userData });

					context.SaveChanges();

				}
			}
			catch (Exception ex)
			{
				throw new WelvaliaUserInvalidOperationException(ex.Message);
			}
		}

		/// <summary>
		/// Throws when no row matches realm and upper-invariant name; otherwise removes that row in
		/// one SaveChanges.
		/// </summary>
		public void DeleteUser(WELVALIA.Utilities.Realms.RealmKey realm, string username)
		{
			Logger.Trace("Deleting user '{0}'", WELVALIA.Utilities.LogStrings.UserAndRealm(username, realm));

			var normalizedName = username.ToUpperInvariant();
			var realmText = realm.Text;
			using (var context = _storageWrapper.GetDbContext(ContextForEntity.Users, StorageAccessType.Write))
			{
				DbUserEntry dbUser = context.Users.Where(u => u.Realm.Equals(realmText) && u.NormalizedName.Equals(normalizedName)).FirstOrDefault();
				if (dbUser == null)
				{
					throw new WelvaliaUserInvalidOperationException(string.Format("User '{0}' was not found", username));
				}

				context.Users.Remove(dbUser);
				context.SaveChanges();
			}
		}

		/// <summary>
		/// Claims every realm, whatever the argument.
		/// </summary>
		public bool OwnsUsers(RealmKey realm)
		{
			return true;
		}
	}
}
