using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using WELVALIA.Constants;
using WELVALIA.Core.Storage;
using WELVALIA.Core.Users.AD;
using WELVALIA.Services.Interfaces.Exceptions;
using WELVALIA.Utilities.Network;
using WELVALIA.Utilities.Realms;
using NLog;
using Newtonsoft.Json;

namespace WELVALIA.Core.Realms.Storage
{
	/// <summary>
	/// Realm records stored as "alrilixRealm" objects under the realm storage container in the
	/// directory, each named by a hash of its realm key.
	/// </summary>
	public class AdRealmStorage : IRealmStorage
	{
		private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
		
		private readonly DomainHelper _domainHelper;
		private readonly bool _obfuscateRealmStorage;
		
		/// <summary>
		/// Serialises the read-modify-write in SetSyncOptions and SetLastSync within this instance.
		/// </summary>
		private readonly object _lock = new object();
		/// <summary>
		/// Serialises deletions by common name, such as the cleanup that GetRealms starts.
		/// </summary>
		private readonly object _deletingCnfObjectsLock = new object();

		public AdRealmStorage(DomainHelper domainHelper, bool obfuscateRealmStorage)
		{
			_domainHelper = domainHelper;
			_obfuscateRealmStorage = obfuscateRealmStorage;
		}

		/// <summary>
		/// Example: any key text gives 32 hash bytes, which Base64 turns into a 44-character string
		/// ending in '='; equal texts always give the same name.
		/// </summary>
		private string ParamsToKey(RealmKey realmKey)
		{
			string data = realmKey.Text;
			using(SHA256 sha = new SHA256CryptoServiceProvider())
				return Convert.ToBase64String(sha.ComputeHash(Encoding.UTF8.GetBytes(data)));
		}
		
		private System.DirectoryServices.DirectoryEntry GetRealmStorageDirectoryEntry()
		{
			return _domainHelper.GetDirectoryEntry($"{WELVALIAConstants.RealmStorageDn},CN=Program Data", true);
		}

		public IEnumerable<Realm> GetRealms(bool withOrganizationalUnits)
		{
			// Lists every realm object in the container, with no cn filter.
			string filter = $"(&(objectCategory={DomainHelper.EscapeLdapSearchFilter("alrilixRealm")}))";
			var list = new List<Realm>();
			using(var entry = GetRealmStorageDirectoryEntry())
			using(var searcher = new DirectorySearcherWithoutLimits(filter, entry))
			{
				foreach(System.DirectoryServices.SearchResult result in searcher)
				{
					string cn = (string)result.Properties.GetFirst("cn");
					if(cn.Contains(AdStorageHelper.CnfSuffix))
						DeleteRealm(cn); //clean not well deleted objects
					else
						list.Add(InflateRealm(result.Properties, cn, withOrganizationalUnits).Realm);
				}
			}
			return list;
		}

		/// <summary>
		/// Returns null when no object exists for the key; storage errors reach the caller as
		/// WelvaliaAdRealmStorageException from GetRealm.
		/// </summary>
		public Realm LoadRealm(RealmKey key, bool withOrganizationalUnits)
		{
			var realmWithSyncOptions = GetRealm(key, withOrganizationalUnits);
			if(realmWithSyncOptions == null)
				return null;
			return realmWithSyncOptions.Realm;
		}

		/// <summary>
		/// Returns the properties of the single matching object, null when none match, and throws
		/// when several share the hash.
		/// </summary>
		private System.DirectoryServices.ResultPropertyCollection FindRealm(string keyStr)
		{
			string filter = $"(&(objectCategory={DomainHelper.EscapeLdapSearchFilter("alrilixRealm")})(cn={DomainHelper.EscapeLdapSearchFilter(keyStr)}))";
			using(var entry = GetRealmStorageDirectoryEntry())
			using(var searcher = new DirectorySearcherWithoutLimits(filter, entry))
			{
				if(searcher.CountIsZero())
				{
					Logger.Debug("Realm '{0}' not in storage, using initial value.", keyStr);
					return null;
				}
				if(searcher.CountIsMoreThanOne())
				{
					var exp = new WelvaliaActiveDirectoryAmbiguousResultException($"Found multiple realms '{keyStr}'.");
					Logger.Error(exp.Message);
					throw exp;
				}
				return searcher.GetSingle().Properties;
			}
		}
		
		/// <summary>
		/// Any failure, including the ambiguous-result exception, is logged and rethrown as
		/// WelvaliaAdRealmStorageException, so callers see a single exception type.
		/// </summary>
		private RealmWithSyncOptions GetRealm(RealmKey key, bool withOrganizationalUnits)
		{
			var keyStr = ParamsToKey(key);
			try
			{
				var props = FindRealm(keyStr);
				if(props == null)
					return null;
				var realmWithSyncOptions = InflateRealm(props, keyStr, withOrganizationalUnits);
				return realmWithSyncOptions;
			}
			catch(Exception exp)
			{
				var ex = new WelvaliaAdRealmStorageException($"Error while getting realm '{keyStr ?? "NULL"}' from AD storage.");
				Logger.Error(exp, ex.Message);
				throw ex;
			}
		}

		/// <summary>
		/// Creates the object when it is missing or updates it when exactly one exists; with
		/// several matches it throws, and every failure is rethrown as
		/// WelvaliaAdRealmStorageException.
		/// </summary>
		private void SetRealm(RealmWithSyncOptions realm, bool forceSyncOptions = false)
		{
			var keyStr = ParamsToKey(realm.Realm.Key);
			try
			{
				string filter = $"(&(objectCategory={DomainHelper.EscapeLdapSearchFilter("alrilixRealm")})(cn={DomainHelper.EscapeLdapSearchFilter(keyStr)}))";
				using(var entry = GetRealmStorageDirectoryEntry())
				using(var searcher = new DirectorySearcherWithoutLimits(filter, entry))
				{
					if(searcher.CountIsZero())
					{
						Logger.Debug("Creating AD record for realm '{0}'.", keyStr);
						// The hash goes through EscapeCommonNamePart before being used in the
						// relative name.
						using(var newEntry = entry.Children.Add($"CN={DomainHelper.EscapeCommonNamePart(keyStr)}", "alrilixRealm"))
						{
							newEntry.Properties["alrilixRealmData"].Value = SerializeRealm(realm, keyStr);
							newEntry.CommitChanges();
						}
						// Replication runs only after a create; updates do not trigger it.
						AdStorageHelper.RunReplication(_domainHelper);
					}
					if(searcher.CountIsOne())
					{
						Logger.Debug("Updating AD record for realm '{0}'.", keyStr);
						using(var existingEntry = searcher.GetSingle().GetDirectoryEntry())
						{
							// SaveRealm always passes null SyncOptions, so saving a realm keeps
							// the stored sync options; forceSyncOptions makes SetSyncOptions write
							// its value as given, even null.
							if(!forceSyncOptions && realm.SyncOptions == null)
								realm.SyncOptions = DeserializeRealm(keyStr, (string)existingEntry.Properties["alrilixRealmData"].Value).SyncOptions;
							existingEntry.Properties["alrilixRealmData"].Value = SerializeRealm(realm, keyStr);
							existingEntry.CommitChanges();
						}
					}
					if(searcher.CountIsMoreThanOne())
					{
						var exp = new WelvaliaActiveDirectoryAmbiguousResultException($"Found multiple realms '{keyStr}'.");
						Logger.Error(exp.Message);
						throw exp;
					}
				}
			}
			catch(Exception exp)
			{
				var ex = new WelvaliaAdRealmStorageException($"Error while saving realm '{keyStr}' in AD storage.");
				Logger.Error(exp, ex.Message);
				throw ex;
			}
		}

		private RealmWithSyncOptions InflateRealm(System.DirectoryServices.ResultPropertyCollection realmResultProperties, string keyStr, bool withOrganizationalUnits)
		{
			// Reads the first alrilixRealmData value, whose JSON holds both the realm and its sync
			// options.
			string rawData = (string)realmResultProperties.GetFirst("alrilixRealmData");
			var realm = DeserializeRealm(keyStr, rawData);
			if(!withOrganizationalUnits)
				realm.Realm.OrganizationalUnits = null; // We do not send organization structure if not requested (it may take time to load all).
			return realm;
		}

		private RealmWithSyncOptions DeserializeRealm(string keyStr, string data)
		{
			data = _obfuscateRealmStorage ? ObfuscatedStorage.Deobfuscate(data, ObfuscatedStorage.RawDataIsValidJson) : data;
			return JsonConvert.DeserializeObject<RealmWithSyncOptions>(data);
		}

		public void SaveRealm(Realm realm)
		{
			// Validation runs before any directory access.
			RealmCheck.CheckRealmForStorage(realm);
			// Wrapped with null SyncOptions; SetRealm then keeps whatever sync options are already
			// stored.
			var realmWithSyncOptions = new RealmWithSyncOptions
			{
				Realm = realm
			};
			SetRealm(realmWithSyncOptions);
		}

		private string SerializeRealm(RealmWithSyncOptions realm, string keyStr)
		{
			var data = JsonConvert.SerializeObject(realm, Formatting.None);
			return _obfuscateRealmStorage ? ObfuscatedStorage.Obfuscate(data) : data;
		}

		/// <summary>
		/// Deletes every object whose cn matches the key's hash, along with its subtree, and
		/// returns true if at least one existed; a missing realm returns false rather than
		/// throwing.
		/// </summary>
		public bool DeleteRealm(RealmKey key)
		{
			try
			{
				var keyStr = ParamsToKey(key);
				string filter = $"(&(objectCategory={DomainHelper.EscapeLdapSearchFilter("alrilixRealm")})(cn={DomainHelper.EscapeLdapSearchFilter(keyStr)}))";
				using(var entry = GetRealmStorageDirectoryEntry())
				using(var searcher = new DirectorySearcherWithoutLimits(filter, entry))
				{
					foreach(System.DirectoryServices.SearchResult result in searcher)
						using(var existingEntry = result.GetDirectoryEntry())
						{
							existingEntry.DeleteTree();
							existingEntry.CommitChanges();
						}
					if(searcher.CountIsMoreThanOne())
						Logger.Warn("Deleted more ({0}) realms with the same key: {1}", searcher.GetTotalCount(), key);
					// Replication runs even when nothing was deleted.
					AdStorageHelper.RunReplication(_domainHelper);
					return searcher.GetTotalCount() > 0;
				}
			}
			catch(Exception exp)
			{
				var ex = new WelvaliaAdRealmStorageException($"Error while deleting realm '{key}' from AD storage.");
				Logger.Error(exp, ex.Message);
				throw ex;
			}
		}

		/// <summary>
		/// Deletes by raw common name, which GetRealms uses for objects whose cn carries
		/// AdStorageHelper.CnfSuffix; failures are rethrown as WelvaliaAdRealmStorageException.
		/// </summary>
		public bool DeleteRealm(string commonName)
		{
			try
			{
				lock (_deletingCnfObjectsLock)
				{
					string filter = $"(&(objectCategory={DomainHelper.EscapeLdapSearchFilter("alrilixRealm")})(cn={DomainHelper.EscapeLdapSearchFilter(commonName)}))";
					using(var entry = GetRealmStorageDirectoryEntry())
					using(var searcher = new DirectorySearcherWithoutLimits(filter, entry))
					{
						foreach(System.DirectoryServices.SearchResult result in searcher)
							using(var existingEntry = result.GetDirectoryEntry())
							{
								existingEntry.DeleteTree();
								existingEntry.CommitChanges();
							}
						if(searcher.CountIsMoreThanOne())
							Logger.Warn("Deleted more ({0}) realms with the same commonName: {1}", searcher.GetTotalCount(), commonName);
						AdStorageHelper.RunReplication(_domainHelper);
						return searcher.GetTotalCount() > 0;
					}
				}
			}
			catch(Exception exp)
			{
				var ex = new WelvaliaAdRealmStorageException($"Error while deleting realm with commonName '{commonName}' from AD storage.");
				Logger.Error(exp, ex.Message);
				throw ex;
			}
		}

		/// <summary>
		/// Every realm in this storage counts as owned.
		/// </summary>
		public bool RealmIsOwned(RealmKey key)
		{
			return true;
		}
		
		/// <summary>
		/// A stored realm without sync options yields a new default RealmSyncOptions; a missing
		/// realm throws WelvaliaRealmNotFoundException.
		/// </summary>
		public RealmSyncOptions GetSyncOptions(RealmKey key)
		{
			var realmWithSyncOptions = GetRealm(key, true);
			
			if(realmWithSyncOptions == null)
				throw WelvaliaRealmNotFoundException.Construct(key.ToString());
			
			if(realmWithSyncOptions.SyncOptions == null)
				return new RealmSyncOptions();
			return realmWithSyncOptions.SyncOptions;
		}

		/// <summary>
		/// Replaces the options as a whole, null included, because SetRealm is called with
		/// forceSyncOptions.
		/// </summary>
		public void SetSyncOptions(RealmKey key, RealmSyncOptions syncOptions)
		{
			lock(_lock)
			{
				var realmWithSyncOptions = GetRealm(key, true);

				if(realmWithSyncOptions == null)
					throw WelvaliaRealmNotFoundException.Construct(key.ToString());

				realmWithSyncOptions.SyncOptions = syncOptions;

				SetRealm(realmWithSyncOptions, true);
			}
		}

		/// <summary>
		/// Changes only LastSync; sync options must already exist, so SetSyncOptions has to run
		/// first for a realm.
		/// </summary>
		public void SetLastSync(RealmKey key, DateTime lastSync)
		{
			lock(_lock)
			{
				var realmWithSyncOptions = GetRealm(key, true);

				if(realmWithSyncOptions == null)
					throw WelvaliaRealmNotFoundException.Construct(key.ToString());

				if(realmWithSyncOptions.SyncOptions == null)
					throw new WelvaliaRealmException("Sync options was not defined yet.");

				realmWithSyncOptions.SyncOptions.LastSync = lastSync;

				SetRealm(realmWithSyncOptions, true);
			}
		}
	}
}
