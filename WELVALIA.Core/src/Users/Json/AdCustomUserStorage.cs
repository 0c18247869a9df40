/*
 * Stores users as "alrilixCustomUser" objects in a directory container. Each object holds a realm,
 * a username, a user GUID and a JSON blob with the user's credentials, audit counters and
 * settings. Objects are named by a SHA-256 CN built from the realm and the upper-cased username,
 * so name lookups are LDAP searches on that CN. Reads go through the Find methods to InflateUser,
 * which deserializes the blob and saves back any profile that needs migration. Writes go through
 * SaveUser, and SolveDuplicates thins out several objects found for one user. Construction runs a
 * one-time CN migration, and Shutdown sets a flag that stops long enumerations.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.DirectoryServices;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using WELVALIA.Constants;
using WELVALIA.Core.SettingsAccess;
using WELVALIA.Core.Storage;
using WELVALIA.Core.Users.AD;
using WELVALIA.Core.Users.Auditing;
using WELVALIA.Core.Users.Security;
using WELVALIA.Services.Interfaces.Exceptions;
using WELVALIA.Utilities;
using WELVALIA.Utilities.Collections;
using WELVALIA.Utilities.Network;
using WELVALIA.Utilities.Realms;
using Newtonsoft.Json;
using NLog;
using WELVALIA.Utilities.Translations;
using WELVALIA.Core.Settings;

namespace WELVALIA.Core.Users.Json
{
	/// <remarks>
	/// This user storage does not guarantee user uniqueness.
	/// If multiple users with the same username are stored in AD, there will be at least one duplicate.
	/// </remarks>
	public class AdCustomUserStorage : IUserStorage
	{
		private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

		/// <summary>
		/// Set only by Shutdown and never cleared here. The enumeration loops read it on every
		/// result and abort with an exception, so after Shutdown each later enumeration on this
		/// instance stops at its first result.
		/// </summary>
		private volatile bool _shutdownRequested;
		private readonly DomainHelper _domainHelper;
		private readonly bool _obfuscateUserStorage;

		private ISettingsProvider _settingsProvider;
		/// <summary>
		/// Passed to WELVALIAUser.DoProfileMigration when an inflated profile needs migration.
		/// </summary>
		Realms.Storage.IRealmStorage _realmStorage;

		public AdCustomUserStorage(DomainHelper domainHelper, bool obfuscateUserStorage, ISettingsProvider settingsProvider, Realms.Storage.IRealmStorage realmStorage)
		{
			_domainHelper = domainHelper;
			_obfuscateUserStorage = obfuscateUserStorage;
			_settingsProvider = settingsProvider;
			_realmStorage = realmStorage;

			// The constructor touches the directory and throws WelvaliaAdUserStorageException if
			// the CN migration fails, so an instance cannot be built while the directory is
			// unreachable.
			FixCommonNames();
		}

		/// <summary>
		/// Renames every stored object to the CN that CreateCommonName now gives for its realm and
		/// username. A core setting flag makes this run once. Any failure is rethrown as
		/// WelvaliaAdUserStorageException and leaves the flag unset, so the whole pass runs again
		/// on the next construction.
		/// </summary>
		private void FixCommonNames()
		{
			if (_settingsProvider.GetCoreSetting("alrilixUpgradeFlags", "upgradeFlagCustomUserCNs") == "1")
			{
				return;
			}

			Logger.Trace("Fixing common names");

			try
			{
				var filter = CreateFilter_All();

				using (var entry = GetUserStorageDirectoryEntry())
				using (var searcher = new DirectorySearcherWithoutLimits(filter, entry))
				{
					searcher.Configure().PropertiesToLoad.Clear(); //do not use the AD defaults
					searcher.Configure().PropertiesToLoad.Add("cn");
					searcher.Configure().PropertiesToLoad.Add("objectGUID");
					searcher.Configure().PropertiesToLoad.Add("alrilixUserRealm");
					searcher.Configure().PropertiesToLoad.Add("alrilixUserName");

					foreach (SearchResult result in searcher)
					{
						// Each object is expected to carry cn, alrilixUserRealm and
						// alrilixUserName; indexing [0] throws on an object without one, and the
						// outer catch turns that into the storage exception.
						var oldCn = (string)result.Properties["cn"][0];

						var realm = RealmKey.FromText((string)result.Properties["alrilixUserRealm"][0]);
						var username = (string)result.Properties["alrilixUserName"][0];
						var newCn = CreateCommonName(realm, username);

						// Objects already under the canonical CN are left untouched, which is what
						// makes a rerun after a partial failure cheap.
						if (oldCn != newCn)
						{
							Logger.Trace("Fixing common name from {0} to {1} for user {2}", oldCn, newCn, LogStrings.UserAndRealm(username, realm));

							using (var userEntry = result.GetDirectoryEntry())
							{
								try
								{
									// A rename can fail when another object already has the target
									// CN. For example, two objects for "alice" and "ALICE" in one
									// realm hash to the same CN, because the username is
									// upper-cased first.
									userEntry.Rename("CN=" + DomainHelper.EscapeCommonNamePart(newCn));
									userEntry.CommitChanges();
								}
								catch (Exception ex)
								{
									// The fallback CN appends ",DUP:" and the hash code of the
									// object's own GUID, so the second object gets a distinct name
									// that still starts with the canonical CN. CreateFilter_ByName
									// matches by prefix and will still find it. If this rename
									// also fails, the exception reaches the outer catch.
									var newCnWithDuplicationCounter = newCn + ",DUP:" + new Guid((byte[])result.Properties["objectGUID"][0]).GetHashCode();

									Logger.Warn(ex, "Duplication occurred while fixing common name (the user was stored more times with different lower/upper case: {0} (will use CN: {1})", LogStrings.UserAndRealm(username, realm), newCnWithDuplicationCounter);
									userEntry.Rename("CN=" + DomainHelper.EscapeCommonNamePart(newCnWithDuplicationCounter));
									userEntry.CommitChanges();
								}
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				string msg = "Error while fixing common names.";
				Logger.Error(ex, msg);
				throw new WelvaliaAdUserStorageException(msg);
			}

			// Written only after the whole search loop finished without an exception.
			_settingsProvider.SetCoreSetting("alrilixUpgradeFlags", "upgradeFlagCustomUserCNs", "1");
		}

		/// <summary>
		/// Returns a new entry on every call; callers own it and dispose it through their using
		/// blocks.
		/// </summary>
		private DirectoryEntry GetUserStorageDirectoryEntry()
		{
			return _domainHelper.GetDirectoryEntry(string.Format("{0},{1}", WELVALIAConstants.CustomUserStorageDn, "CN=Program Data"), true);
		}

		/// <summary>
		/// Returns None when no object matches. When several match and SolveDuplicates cannot
		/// reduce them to one, FindUser throws an ambiguity exception.
		/// </summary>
		public Option<WELVALIAUser> GetUser(RealmKey realm, string username)
		{
			var userResultProperties = FindUser(realm, username);
			if (userResultProperties == null)
				return new None<WELVALIAUser>();
			string guid = (string)userResultProperties.GetFirst("alrilixCustomUserGuid");

			return new Some<WELVALIAUser>(InflateUser(userResultProperties, realm, username, guid));
		}

		/// <summary>
		/// Same flow as GetUser, but the realm and username come from the stored attributes rather
		/// than from the caller.
		/// </summary>
		public Option<WELVALIAUser> GetUserByGuid(string userGuid)
		{
			var userResultProperties = FindUserByGuid(userGuid);
			if (userResultProperties == null)
				return new None<WELVALIAUser>();
			RealmKey realm = RealmKey.FromText((string)userResultProperties.GetFirst("alrilixUserRealm"));
			string userName = (string)userResultProperties.GetFirst("alrilixUserName");

			return new Some<WELVALIAUser>(InflateUser(userResultProperties, realm, userName, userGuid));
		}

		/// <summary>
		/// Because the name filter is a CN prefix match, renamed duplicates ending in ",DUP:..."
		/// count as matches here too.
		/// </summary>
		private ResultPropertyCollection FindUser(RealmKey realm, string username)
		{
			var filter = CreateFilter_ByName(realm, username);

			using (var entry = GetUserStorageDirectoryEntry())
			using (var searcher = new DirectorySearcherWithoutLimits(filter, entry))
			{
				// A missing user is not an error: null tells GetUser to return None.
				if (searcher.CountIsZero())
				{
					Logger.Debug("User '{0}' not in storage, using initial value.", LogStrings.UserAndRealm(username, realm));
					return null;
				}

				// With several matches, GetUserWithoutDuplicates may delete objects from the
				// directory before this method returns.
				if (searcher.CountIsMoreThanOne())
				{
					var user = GetUserWithoutDuplicates(searcher);
					if (user != null)
					{
						return user;
					}
					string msg = string.Format("Found multiple users '{0}'.", LogStrings.UserAndRealm(username, realm));
					Logger.Error(msg);
					throw new WelvaliaActiveDirectoryAmbiguousResultException(msg);
				}

				return searcher.GetSingle().Properties;
			}
		}

		/// <summary>
		/// Searches by the alrilixCustomUserGuid attribute; otherwise the same as FindUser.
		/// </summary>
		private ResultPropertyCollection FindUserByGuid(string userGuid)
		{
			var filter = CreateFilter_ByGuid(userGuid);

			using (var entry = GetUserStorageDirectoryEntry())
			using (var searcher = new DirectorySearcherWithoutLimits(filter, entry))
			{
				if (searcher.CountIsZero())
				{
					Logger.Debug("User '{0}' not in storage, using initial value.", userGuid);
					return null;
				}

				if (searcher.CountIsMoreThanOne())
				{
					var user = GetUserWithoutDuplicates(searcher);
					if (user != null)
					{
						return user;
					}
					string msg = string.Format("Found multiple users '{0}'.", userGuid);
					Logger.Error(msg);
					throw new WelvaliaActiveDirectoryAmbiguousResultException(msg);
				}

				return searcher.GetSingle().Properties;
			}
		}

		/// <summary>
		/// Inflates each result, which can trigger a migration save, and keeps its property
		/// collection so the survivor can be returned. Returns null unless exactly one user is left
		/// after duplicate removal.
		/// </summary>
		private ResultPropertyCollection GetUserWithoutDuplicates(DirectorySearcherWithoutLimits searcher)
		{
			var customUsers = new List<AdCustomUser>();

			foreach (SearchResult result in searcher)
			{
				var adCustomUser = CreateAdCustomUser(result, true);
				customUsers.Add(adCustomUser);
			}

			// Duplicates are detected by comparing AdCustomUser hash codes. SolveDuplicates
			// removes the deleted entries from customUsers, so the count below reflects what is
			// left in the directory.
			if (AdStorageHelper.HasDuplicates(customUsers.Select(s => s.GetHashCode())))
			{
				SolveDuplicates(customUsers);
			}

			if (customUsers.Count == 1)
			{
				return customUsers.First().UserResultProperties;
			}

			return null;
		}

		/// <summary>
		/// Throws whatever the JSON parser throws on a bad blob; no None is produced here. Callers
		/// that enumerate catch it per user or let it surface.
		/// </summary>
		private WELVALIAUser InflateUser(ResultPropertyCollection userResultProperties, RealmKey realm, string username, string guid)
		{
			var data = (string)userResultProperties.GetFirst("alrilixCustomUserData");
			JsonUserAndADAccount storageUser = null;

			storageUser = DeserializeUser(realm, username, guid, data);

			//user was deserialized correctly
			var user = CreateWelvaliaUser(realm, storageUser.DataObject, storageUser.ADUser);
			if (user.NeedMigration())
			{
				Logger.Trace("User needs migration: {0}", LogStrings.UserAndRealm(username, realm));
				user.DoProfileMigration(_realmStorage);
				// Saves by the exact CN read from this object instead of searching by name, so
				// only this object is updated even when a name prefix search would match several.
				SaveUser(user, false, (string)userResultProperties["cn"][0]);
			}

			return user;
		}

		/// <summary>
		/// Maps the stored data object onto a WELVALIAUser. When UnconfirmedData is set, it
		/// recurses to build the nested user with the same realm and AD account, one level per
		/// nesting of stored data.
		/// </summary>
		private static WELVALIAUser CreateWelvaliaUser(RealmKey realm, JsonUserDataStorageObject userDataObject, InMemoryADUserAccount adUser)
		{
			var storedCredentials = new Credentials(
				userDataObject.SmsSecurityCredential,
				userDataObject.SoftTokenSecurityCredential,
				userDataObject.HardTokenSecurityCredential,
				userDataObject.MrkSecurityCredential,
				userDataObject.PushSecurityCredential,
				userDataObject.FidoSecurityCredential
				);

			var enabledCredentials = new EnabledCredentials(
				userDataObject.SmsEnabled,
				userDataObject.SoftTokensEnabled,
				userDataObject.HardTokensEnabled,
				userDataObject.SoftTokensPushEnabled,
				userDataObject.FidoEnabled
				);

			var audit = new Audit(
				userDataObject.LastSuccessfulAuthentication,
				userDataObject.LastFailedAuthentication,
				userDataObject.LifetimeSuccesses,
				userDataObject.LifetimeFailures,
				userDataObject.UnsuccessfulAttempts
				);

			var twoFactorIsLocked = userDataObject.TwoFactorAuthIsLocked;

			return new WELVALIAUser(
				realm,
				adUser,
				enabledCredentials,
				storedCredentials,
				audit,
				twoFactorIsLocked,
				userDataObject.InternalPhoneNumber,
				userDataObject.ProvisionedWithCompleteId,
				userDataObject.SelfEnrollmentKey,
				null,
				userDataObject.UnconfirmedData != null ? CreateWelvaliaUser(realm, userDataObject.UnconfirmedData, adUser) : null,
				userDataObject.ManualPhoneNumber,
				userDataObject.ManualEmail,
				userDataObject.ManualDisplayname,
				userDataObject.ProfileVersion,
				userDataObject.SoftTokenType,
				userDataObject.JwtTokens,
				userDataObject.UsedComponents
				);
		}

		/// <summary>
		/// Returns null if the blob is the JSON literal null. InflateUser would then fail when it
		/// reads DataObject.
		/// </summary>
		private JsonUserAndADAccount DeserializeUser(RealmKey realm, string username, string guid, string data)
		{
			return JsonConvert.DeserializeObject<JsonUserAndADAccount>(_obfuscateUserStorage ? ObfuscatedStorage.Deobfuscate(data, ObfuscatedStorage.RawDataIsValidJson) : data);
		}

		/// <summary>
		/// Public entry point; it always locates the object by realm and username.
		/// </summary>
		public void SaveUser(WELVALIAUser user, bool canCreateUser = false)
		{
			SaveUser(user, canCreateUser, null);
		}

		/// <summary>
		/// With canCreateUser false, a missing object ends in an exception. Every exception in this
		/// method, including not-found and ambiguity, is rethrown as WelvaliaAdUserStorageException
		/// with only a message; the original goes to the log.
		/// </summary>
		private void SaveUser(WELVALIAUser user, bool canCreateUser, string exactCn_orNull)
		{
			try
			{
				// A non-null CN is matched exactly and escaped, while the name filter is a prefix
				// match on the computed CN.
				var filter = (exactCn_orNull != null) ? CreateFilter_ByCn(exactCn_orNull) : CreateFilter_ByName(user.Realm, user.AD.Username);

				using (var entry = GetUserStorageDirectoryEntry())
				using (var searcher = new DirectorySearcherWithoutLimits(filter, entry))
				{
					if (searcher.CountIsZero())
					{
						if (!canCreateUser)
						{
							Logger.Debug("User '{0}' not found.", user.AD.Username);
							throw WelvaliaUserNotFoundException.Construct(user.AD.Username);
						}

						Logger.Debug("Creating AD record for user '{0}'.", LogStrings.UserAndRealm(user.AD.Username, user.Realm));
						// A new object takes the given exact CN if there is one, otherwise the
						// canonical CN for realm and username. The four custom attributes are all
						// set before the single commit.
						using (var objectEntry = entry.Children.Add(string.Format("CN={0}", DomainHelper.EscapeCommonNamePart(exactCn_orNull != null ? exactCn_orNull : CreateCommonName(user.Realm, user.AD.Username))), "alrilixCustomUser"))
						{
							objectEntry.Properties["alrilixUserRealm"].Value = user.Realm.Text;
							objectEntry.Properties["alrilixUserName"].Value = user.AD.Username;
							objectEntry.Properties["alrilixCustomUserGuid"].Value = user.AD.Guid;
							objectEntry.Properties["alrilixCustomUserData"].Value = SerializeUser(user);
							objectEntry.CommitChanges();
						}
						// Replication is requested only after a create, not after an update.
						AdStorageHelper.RunReplication(_domainHelper);
					}

					// Updates rewrite only the data blob. The realm, name and GUID attributes
					// written at creation are left unchanged.
					if (searcher.CountIsOne())
					{
						Logger.Debug("Updating AD record for user '{0}'.", LogStrings.UserAndRealm(user.AD.Username, user.Realm));
						using (var objectEntry = searcher.GetSingle().GetDirectoryEntry())
						{
							objectEntry.Properties["alrilixCustomUserData"].Value = SerializeUser(user);
							objectEntry.CommitChanges();
						}
					}

					if (searcher.CountIsMoreThanOne())
					{
						string msg = string.Format("Found multiple users '{0}'.", LogStrings.UserAndRealm(user.AD.Username, user.Realm));
						Logger.Error(msg);
						throw new WelvaliaActiveDirectoryAmbiguousResultException(msg);
					}
				}
			}
			catch (Exception ex)
			{
				string msg = string.Format("Error while saving user '{0}' in AD storage.", LogStrings.UserAndRealm(user.AD.Username, user.Realm));
				Logger.Error(ex, msg);
				throw new WelvaliaAdUserStorageException(msg);
			}
		}

		private string SerializeUser(WELVALIAUser user)
		{
			var storageUserObject = new JsonUserAndADAccount(new JsonUserDataStorageObject(user), InMemoryADUserAccount.Create(user));
			return SerializeUser(storageUserObject, user.Realm, user.AD.Username, user.AD.Guid);
		}

		/// <summary>
		/// Serializes without indentation; the realm, user name and GUID arguments do not affect
		/// the result.
		/// </summary>
		private string SerializeUser(JsonUserAndADAccount user, RealmKey realm, string userName, string guid)
		{
			string data = JsonConvert.SerializeObject(user, Formatting.None);
			return _obfuscateUserStorage ? ObfuscatedStorage.Obfuscate(data) : data;
		}

		/// <summary>
		/// Instance lock, so the check-then-create in the public CreateUser overloads is serialized
		/// only among callers that share this storage object.
		/// </summary>
		private object createUserLock = new object();

		/// <summary>
		/// Builds a fresh user with the configured defaults, no credentials, a zeroed audit,
		/// profile version 1 and no unconfirmed data. It then saves with creation allowed.
		/// </summary>
		private void CreateUser(RealmKey realm, string userName, IADUserAccount adAccount, string manualPhoneNumber, string manualEmail, string manualDisplayname, string syncedPhoneNumber, string syncedEmail, string syncedDisplayname, EnabledCredentials enabledCredentials)
		{
			var defaultConfig = DefaultUserConfigCreator.Create(realm, new CoreSettingsAccess(_settingsProvider).GetDefaultUserConfig(), enabledCredentials);

			Credentials credentials = new Credentials(
				new None<SmsSecurityCredential>(),
				new None<SoftTokenSecurityCredentialBase>(),
				new None<HardTokenSecurityCredential>(),
				new None<MrkSecurityCredential>(),
				new None<PushSecurityCredential>(),
				new None<FidoSecurityCredential>()
			);
			Audit audit = new Audit(null, null, 0, 0, 0);
			var newUser = new WELVALIAUser(realm, adAccount, defaultConfig.EnabledCredentials, credentials, audit, false, null, true, null, null, null, manualPhoneNumber, manualEmail, manualDisplayname, 1, defaultConfig.SoftTokenType, null, null);

			SaveUser(newUser, true);
		}

		/// <summary>
		/// Nothing is cached in this class; every read queries the directory.
		/// </summary>
		public void InvalidateCached(RealmKey realm, string username)
		{
			//nop
		}

		/// <summary>
		/// Calls the action for each stored user, optionally limited to one realm and to users
		/// whose distinguished-name path contains the given path. Duplicates are resolved before
		/// any action runs. An exception from one user's action is logged and skipped, and the rest
		/// continue.
		/// </summary>
		public void WithUsers(bool tryOptimizeOutUnused, Action<WELVALIAUser> action, RealmKey realmOrNull, string structurePath = null)
		{
			string filter = GetFilter(realmOrNull);

			string pathFilter = null;
			//only specific path
			pathFilter = DomainHelper.GetPathWithoutServerName(structurePath);

			// All users are inflated into memory first, because duplicate detection needs the full
			// list before any action runs.
			var customUsers = new List<AdCustomUser>();
			using (var entry = GetUserStorageDirectoryEntry())
			using (var searcher = new DirectorySearcherWithoutLimits(filter, entry))
			{
				try
				{
					foreach (SearchResult result in searcher)
					{
						if (_shutdownRequested)
						{
							Logger.Trace("Stopping the users task");
							throw new Exception("Users operation interrupted");
						}

						// Property collections are not kept, because this path never returns them.
						var adCustomUser = CreateAdCustomUser(result, false);
						customUsers.Add(adCustomUser);
					}

					if (AdStorageHelper.HasDuplicates(customUsers.Select(s => s.GetHashCode())))
					{
						SolveDuplicates(customUsers);
					}

					foreach (var user in customUsers)
					{
						if (_shutdownRequested)
						{
							Logger.Trace("Stopping the users task");
							throw new Exception("Users operation interrupted");
						}
						try
						{
							//is the user in the correct folder (distinguisedName contains path only from domain)
							if (pathFilter == null)
							{
								action(user.User);
							}
							else
							{
								// With a path filter set, users without a distinguished name are
								// skipped, not passed to the action.
								if (string.IsNullOrWhiteSpace(user.User.AD.DistinguishedName))
								{
									continue;
								}
								var userPath = DomainHelper.GetPathFromDistinguishedName(user.User.AD.DistinguishedName);
								// This is a substring test, so a path filter also matches users in
								// any container whose path contains it.
								if (userPath != null && userPath.Contains(pathFilter))
								{
									action(user.User);
								}
							}
						}
						catch (Exception ex)
						{
							Logger.Warn(ex, "Error while inflating user '{0}'.", LogStrings.UserAndRealm(user.User.AD.Username, user.User.Realm));
						}
					}
				}
				catch (COMException ex)
				{
					// Only COM errors are wrapped. The shutdown exception and inflation failures
					// during the first loop propagate as they are.
					throw new WelvaliaActiveDirectoryException(ex.Message);
				}
			}
		}

		/// <summary>
		/// Gathers what SolveDuplicates needs to rank copies: whenCreated and whenChanged-style
		/// timestamps, which may be absent, and the CN. It also inflates the user, which can
		/// trigger a migration save.
		/// </summary>
		private AdCustomUser CreateAdCustomUser(SearchResult result, bool withResultProperties)
		{
			var realm = RealmKey.FromText((string)result.Properties.GetFirst("alrilixUserRealm"));
			var username = (string)result.Properties.GetFirst("alrilixUserName");
			var guid = (string)result.Properties.GetFirst("alrilixCustomUserGuid");
			var objectGuid = new Guid((byte[])result.Properties.GetFirst(AdUserStorageKeys.ObjectGuid));
			var commonName = (string)result.Properties.GetFirst(AdUserStorageKeys.CommonName);
			var created = (DateTime?)result.Properties.GetFirstOrNull(AdUserStorageKeys.Created);
			var changed = (DateTime?)result.Properties.GetFirstOrNull(AdUserStorageKeys.Changed);
			// Marks objects whose CN contains the conflict suffix together with their own object
			// GUID, the pattern Active Directory gives to objects renamed after a replication
			// naming conflict.
			var isCnfObject = commonName.Contains(AdStorageHelper.CnfSuffix) && commonName.Contains(objectGuid.ToString());

			return new AdCustomUser(
				InflateUser(result.Properties, realm, username, guid),
				created,
				changed,
				isCnfObject,
				commonName,
				withResultProperties ? result.Properties : null
			);
		}

		/// <summary>
		/// For each group of equal entries, it finds all users with the same realm and
		/// case-insensitively equal username and keeps the best one. It deletes the others from the
		/// directory and from allUsers, then renames the survivor to the canonical CN if needed.
		/// </summary>
		private void SolveDuplicates(List<AdCustomUser> allUsers)
		{
			var duplicateUsers = allUsers.GroupBy(i => i).Where(g => g.Count() > 1).Select(g => g.Key);
			Logger.Info(string.Format("Found {0} duplicate users.", duplicateUsers.Count()));

			foreach (var duplicateUser in duplicateUsers)
			{
				// Username comparison is case-insensitive, which matches CreateCommonName
				// upper-casing it; the realm is compared as is.
				var usersWithName = allUsers.Where(w => w.User.AD.Username.ToUpperInvariant() == duplicateUser.User.AD.Username.ToUpperInvariant() && w.User.Realm == duplicateUser.User.Realm);
				var usersWithNameCount = usersWithName.Count();
				if (usersWithNameCount > 1)
				{
					Logger.Info(string.Format("Found {0} duplicate users with name {1}.", usersWithNameCount, duplicateUser.User.AD.Username));

					var shouldHaveName = CreateCommonName(duplicateUser.User.Realm, duplicateUser.User.AD.Username);
					// Preference order: WELVALIA-enabled first, then non-conflict objects, then
					// the most recently changed, then the most recently created. For example, an
					// enabled conflict copy still beats a disabled normal one.
					var usersOrdered = usersWithName.OrderBy(o => o.User.WELVALIAEnabled ? 0 : 1).ThenBy(o => o.IsCnfObject ? 1 : 0).ThenByDescending(o => o.Changed).ThenByDescending(o => o.Created);
					var userToKeep = usersOrdered.First();

					var usersToDelete = usersOrdered.Skip(1);
					foreach (var userToDelete in usersToDelete)
					{
						var userToDeleteGuid = userToDelete.User.AD.Guid;
						DeleteUser(userToDeleteGuid);
						Logger.Info("Deleted duplicate users with guid " + userToDeleteGuid + ".");
						// Deletion goes by alrilixCustomUserGuid, so every object carrying that
						// GUID is removed from the directory and from the list.
						allUsers.RemoveAll(r => r.User.AD.Guid == userToDeleteGuid);
					}

					if (userToKeep.CommonName != shouldHaveName)
						AdStorageHelper.RenameAlrilixAdObject("alrilixCustomUser", GetUserStorageDirectoryEntry(), userToKeep.CommonName, shouldHaveName);
				}
			}
		}

		/// <summary>
		/// Reads only realm, name and GUID, without inflating or checking for duplicates. The realm
		/// is returned as the raw stored text.
		/// </summary>
		public List<SimpleUser> GetSimpleUserList(bool orderByGuid)
		{
			string filter = GetFilter(null);

			var users = new List<SimpleUser>();
			using (var entry = GetUserStorageDirectoryEntry())
			using (var searcher = new DirectorySearcherWithoutLimits(filter, entry))
			{
				try
				{
					searcher.Configure().PropertiesToLoad.AddRange(new[] { "alrilixUserRealm", "alrilixUserName", "alrilixCustomUserGuid" });

					foreach (SearchResult result in searcher)
					{
						if (_shutdownRequested)
						{
							Logger.Trace("Stopping the users task");
							throw new Exception("Users operation interrupted");
						}
						var realm = (string)result.Properties.GetFirst("alrilixUserRealm");
						var username = (string)result.Properties.GetFirst("alrilixUserName");
						var guid = (string)result.Properties.GetFirst("alrilixCustomUserGuid");
						users.Add(new SimpleUser
						{
							Realm = realm,
							Name = username,
							Guid = guid,
						});
					}
				}
				catch (COMException ex)
				{
					throw new WelvaliaActiveDirectoryException(ex.Message);
				}
			}
			// With orderByGuid true, sorts by the GUID string with the default string comparer;
			// otherwise keeps directory result order.
			return orderByGuid ? users.OrderBy(u => u.Guid).ToList() : users;
		}

		/// <summary>
		/// One-way: nothing in this class resets the flag.
		/// </summary>
		public void Shutdown()
		{
			_shutdownRequested = true;
		}

		/// <summary>
		/// Counts the objects matching the realm filter. Duplicates are counted, since no duplicate
		/// resolution runs here.
		/// </summary>
		public int CountUsers(RealmKey realm)
		{
			string filter = GetFilter(realm);

			using (var entry = GetUserStorageDirectoryEntry())
			using (var searcher = new DirectorySearcherWithoutLimits(filter, entry))
			{
				try
				{
					return searcher.GetTotalCount();
				}
				catch (COMException ex)
				{
					throw new WelvaliaActiveDirectoryException(ex.Message);
				}
			}
		}

		/// <summary>
		/// Fails with USER_ALREADY_EXISTS when FindUser finds the user. FindUser may itself throw
		/// on ambiguous duplicates.
		/// </summary>
		public void CreateUser(RealmKey realm, string username, string phone, string email, string displayname, string distinguishedName, string syncPhone, string syncEmail, string syncDisplayname)
		{
			lock (createUserLock)
			{
				if (FindUser(realm, username) != null)
				{
					throw new WelvaliaUserInvalidOperationException(string.Format(Translations.T("USER_ALREADY_EXISTS"), username));
				}

				var adAccount = InMemoryADUserAccount.Create(username, true, false, syncPhone, syncEmail, syncDisplayname, distinguishedName);

				CreateUser(realm, username, adAccount, phone, email, displayname, syncPhone, syncEmail, syncDisplayname, null);
			}
		}
		/// <summary>
		/// Same as the overload above, but passes the given enabled credentials on to the default
		/// user config.
		/// </summary>
		public void CreateUser(RealmKey realm, string username, string phone, string email, string displayname, string distinguishedName, string syncPhone, string syncEmail, string syncDisplayname, EnabledCredentials enabledCredentials)
		{
			lock (createUserLock)
			{
				if (FindUser(realm, username) != null)
				{
					throw new WelvaliaUserInvalidOperationException(string.Format(Translations.T("USER_ALREADY_EXISTS"), username));
				}

				var adAccount = InMemoryADUserAccount.Create(username, true, false, syncPhone, syncEmail, syncDisplayname, distinguishedName);

				CreateUser(realm, username, adAccount, phone, email, displayname, syncPhone, syncEmail, syncDisplayname, enabledCredentials);
			}
		}

		/// <summary>
		/// Deletes every object matched by the CN prefix filter, including DUP-suffixed copies, and
		/// warns when there was more than one. Any failure becomes WelvaliaAdUserStorageException.
		/// </summary>
		public void DeleteUser(RealmKey realm, string username)
		{
			try
			{
				var filter = CreateFilter_ByName(realm, username);

				using (var entry = GetUserStorageDirectoryEntry())
				using (var searcher = new DirectorySearcherWithoutLimits(filter, entry))
				{
					foreach (SearchResult result in searcher)
					{
						using (var objectEntry = result.GetDirectoryEntry())
						{
							objectEntry.DeleteTree();
							objectEntry.CommitChanges();
						}
					}

					if (searcher.CountIsMoreThanOne())
					{
						Logger.Warn("Deleted more ({0}) users: {1}", searcher.GetTotalCount(), LogStrings.UserAndRealm(username, realm));
					}
				}
				AdStorageHelper.RunReplication(_domainHelper);
			}
			catch (Exception ex)
			{
				string msg = string.Format("Error while deleting user '{0}' from AD storage.", LogStrings.UserAndRealm(username, realm));
				Logger.Error(ex, msg);
				throw new WelvaliaAdUserStorageException(msg);
			}
		}

		/// <summary>
		/// Deletes every object with the given alrilixCustomUserGuid. SolveDuplicates also uses
		/// this to drop copies it does not keep.
		/// </summary>
		public void DeleteUser(string userGuid)
		{
			try
			{
				var filter = CreateFilter_ByGuid(userGuid);

				using (var entry = GetUserStorageDirectoryEntry())
				using (var searcher = new DirectorySearcherWithoutLimits(filter, entry))
				{
					foreach (SearchResult result in searcher)
					{
						using (var objectEntry = result.GetDirectoryEntry())
						{
							objectEntry.DeleteTree();
							objectEntry.CommitChanges();
						}
					}

					if (searcher.CountIsMoreThanOne())
					{
						Logger.Warn("Deleted more ({0}) users: {1}", searcher.GetTotalCount(), userGuid);
					}
				}
				AdStorageHelper.RunReplication(_domainHelper);
			}
			catch (Exception ex)
			{
				string msg = string.Format("Error while deleting user '{0}' from custom AD storage.", userGuid);
				Logger.Error(ex, msg);
				throw new WelvaliaAdUserStorageException(msg);
			}
		}

		/// <summary>
		/// Builds the CN used to name and find objects. The username is upper-cased and joined with
		/// the realm text through StringJoin, then hashed with SHA-256. The 32-byte hash is
		/// Base64-encoded into a 44-character string, so "bob" and "BOB" in one realm get the same
		/// CN.
		/// </summary>
		public static string CreateCommonName(RealmKey realm, string username)
		{
			var userIdent = new StringJoin('@', '\\').Join(username.ToUpperInvariant(), realm.Text);

			using (var hasher = new SHA256CryptoServiceProvider())
				return Convert.ToBase64String(hasher.ComputeHash(System.Text.Encoding.UTF8.GetBytes(userIdent)));
		}

		/// <summary>
		/// Same filter that GetFilter returns for a null realm.
		/// </summary>
		private static string CreateFilter_All()
		{
			return string.Format("(&(objectCategory={0}))", DomainHelper.EscapeLdapSearchFilter("alrilixCustomUser"));
		}

		/// <summary>
		/// The trailing * makes this a prefix match on the CN, so objects renamed with a ",DUP:"
		/// suffix are found too.
		/// </summary>
		private static string CreateFilter_ByName(RealmKey realm, string username)
		{
			return string.Format("(&(objectCategory={0})(CN={1}*))", DomainHelper.EscapeLdapSearchFilter("alrilixCustomUser"), CreateCommonName(realm, username));
		}

		private static string CreateFilter_ByCn(string cn)
		{
			return string.Format("(&(objectCategory={0})(CN={1}))", DomainHelper.EscapeLdapSearchFilter("alrilixCustomUser"), DomainHelper.EscapeLdapSearchFilter(cn));
		}

		private static string CreateFilter_ByGuid(string userGuid)
		{
			return string.Format("(&(objectCategory={0})({1}={2}))", DomainHelper.EscapeLdapSearchFilter("alrilixCustomUser"), DomainHelper.EscapeLdapSearchFilter("alrilixCustomUserGuid"), DomainHelper.EscapeLdapSearchFilter(userGuid));
		}

		/// <summary>
		/// Claims every realm; this storage never declines a user by realm.
		/// </summary>
		public bool OwnsUsers(RealmKey realm)
		{
			return true;
		}

		/// <summary>
		/// A null realm selects all alrilixCustomUser objects; otherwise it matches the escaped
		/// realm text exactly against alrilixUserRealm.
		/// </summary>
		private static string GetFilter(RealmKey realmOrNull)
		{
			if (realmOrNull == null)
			{
				return string.Format("(&(objectCategory={0}))", DomainHelper.EscapeLdapSearchFilter("alrilixCustomUser"));
			}

			return string.Format(
				"(&(objectCategory={0})({1}={2}))",
				DomainHelper.EscapeLdapSearchFilter("alrilixCustomUser"),
				"alrilixUserRealm",
				DomainHelper.EscapeLdapSearchFilter(realmOrNull.Text)
			);
		}
	}
}
