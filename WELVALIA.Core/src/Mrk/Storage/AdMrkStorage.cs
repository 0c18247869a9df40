using System;
using System.Collections.Generic;
using System.DirectoryServices;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using WELVALIA.Core.Storage;
using WELVALIA.Core.Users.AD;
using WELVALIA.Constants;
using WELVALIA.Services.Interfaces;
using WELVALIA.Services.Interfaces.Exceptions;
using WELVALIA.Utilities.Realms;
using Newtonsoft.Json;
using NLog;
using WELVALIA.Utilities.Network;

namespace WELVALIA.Core.Mrk.Storage
{
	/// <summary>
	/// Stores recovery keys as alrilixMRK objects under the program data container, with a common name
	/// derived from the request parameters.
	/// </summary>
	public class AdMrkStorage : IMrkStorage
	{
		private static Logger Logger = LogManager.GetCurrentClassLogger();
		/// <summary>
		/// Result of FindComponent: the component type and computer key whose derived name matched
		/// a stored common name.
		/// </summary>
		private class ComponentInfo
		{
			public string componentType;
			public string computerKey;
		}

		// not used in this storage

		private const string HashKey = "Hash";
		private const string CommonNameKey = "cn";

		private readonly DomainHelper _domainHelper;
		/// <summary>
		/// Read on both paths, by SerializeMrk when writing and by DeserializeMRK when reading.
		/// </summary>
		private readonly bool _obfuscateMRKStorage;

		public AdMrkStorage(DomainHelper domainHelper, bool obfuscateMRKStorage)
		{
			_domainHelper = domainHelper;
			_obfuscateMRKStorage = obfuscateMRKStorage;
		}

		/// <summary>
		/// Classic component types in the integrated domain realm build USER:COMPUTERKEY, add a
		/// :component part unless the type is windows_login, and upper-case the result. Every other
		/// combination hashes the compact JSON of an MrkKey built from all four values. For
		/// windows_login, user1 and pc1 (no settings prefix), the name stays USER1:PC1 in clear.
		/// Any hashed name is the 44-character Base64 form of a SHA-256 digest.
		/// </summary>
		private static string ParamsToKey(RealmKey realm, string userName, string computerKey, string componentType)
		{
			string loginId;
			if (DefaultComponentTypesConversions.IsClassicComponentType(componentType) && realm == RealmUtils.GetIntegratedDomainRealmKey())
			{
				// On the classic path, user names starting with { are refused; the exception text
				// names a possible conflict with new keys.
				if (userName.StartsWith("{"))
					throw new Exception("Possible conflict with new keys");
				var sb = new StringBuilder();
				sb.Append(userName);
				sb.Append(":");
				sb.Append(computerKey);
				if (componentType != "windows_login")
				{
					sb.Append(":");
					sb.Append(DefaultComponentTypesConversions.ToMrkComponent(componentType));
				}
				loginId = sb.ToString().ToUpperInvariant();
				// Hashing is skipped only for windows_login with a computer key that matches none
				// of the settings prefixes.
				var hashLoggingIn = componentType != "windows_login" || WELVALIAConstants.AllSettingsKeyPrefixes.Any(prefix => computerKey.StartsWith(prefix));
				if (hashLoggingIn)
				{
					using (var sha = new SHA256CryptoServiceProvider())
					{
						loginId = Convert.ToBase64String(sha.ComputeHash(Encoding.UTF8.GetBytes(loginId)));
					}
				}
			}
			else
			{
				var mrkData = JsonConvert.SerializeObject(new MasterRecoveryKey.MrkKey(realm, userName, computerKey, componentType), Newtonsoft.Json.Formatting.None);
				using (var sha = new SHA256CryptoServiceProvider())
				{
					loginId = Convert.ToBase64String(sha.ComputeHash(Encoding.UTF8.GetBytes(mrkData)));
				}
			}
			return loginId;
		}

		private DirectoryEntry GetMRKStorageDirectoryEntry()
		{
			// Opens the fixed MRK container under CN=Program Data. Every search and write in this
			// class happens beneath it.
			return _domainHelper.GetDirectoryEntry(string.Format("{0},{1}", WELVALIAConstants.MRKStorageDn, "CN=Program Data"), true);
		}

		public MrkData LoadMrk(RealmKey realm, string userName, string computerKey, string componentType)
		{
			var key = ParamsToKey(realm, userName, computerKey, componentType);
			try
			{
				// The second clause also matches names with the conflict suffix (a line feed, then
				// CNF:) added to one of two copies of the same name, so duplicates can be found and merged.
				string searchFilter = string.Format("(&(objectCategory={0})(|(cn={1})(cn={2}*)))", DomainHelper.EscapeLdapSearchFilter("alrilixMRK"), DomainHelper.EscapeLdapSearchFilter(key), DomainHelper.EscapeLdapSearchFilter(key + "\n" + AdStorageHelper.CnfSuffix));

				using (var mrkDir = GetMRKStorageDirectoryEntry())
				using (var result = new DirectorySearcherWithoutLimits(searchFilter, mrkDir))
				{
					if (result.CountIsZero())
					{
						Logger.Debug("MRK for '{0}' not in storage, using initial value.", key);
						return MrkData.Empty();
					}
					// Several matches are merged only when at least one common name carries the
					// conflict suffix. Otherwise the ambiguity is raised, and the catch below
					// rewraps it.
					if (result.CountIsMoreThanOne())
					{
						var includeCloudId = false;
						var dict = new Dictionary<string, MrkData>();
						foreach (SearchResult r in result)
						{
							var mrkCommonName = (string)r.Properties.GetFirst(CommonNameKey);
							if (mrkCommonName.Contains(AdStorageHelper.CnfSuffix))
							{
								includeCloudId = true;
							}
							MrkData mrk = InflateMrk(r.Properties);
							// Dictionary.Add throws if two results share a common name, and that
							// error also ends in the catch below.
							dict.Add(mrkCommonName, mrk);
						}
						if (includeCloudId)
						{
							return SolveDuplicates(key, dict);
						}
						var msg = string.Format("Found multiple MRK for '{0}'.", key);
						Logger.Error(msg);
						throw new WelvaliaActiveDirectoryAmbiguousResultException(msg);
					}
					ResultPropertyCollection properties = result.GetSingle().Properties;
					return InflateMrk(properties);
				}
			}
			catch (Exception ex)
			{
				// Every failure, including ambiguity and merge errors, leaves this method as
				// WelvaliaAdMRKStorageException carrying only this message; the original exception
				// goes to the log.
				string msg = string.Format("Error while getting MRK '{0}' from AD storage.", key ?? "NULL");
				Logger.Error(ex, msg);
				throw new WelvaliaAdMRKStorageException(msg);
			}
		}

		/// <summary>
		/// Keeps the entry with the highest Counter, preferring a name without the conflict suffix
		/// on a tie. Example: the plain name with Counter 5 and the suffixed name with Counter 7
		/// keeps the suffixed entry, deletes the plain one, then renames the survivor to the plain
		/// name. Deleting runs before the rename so the plain name is free under the same
		/// container. Any failure is logged and becomes an ambiguity error.
		/// </summary>
		private MrkData SolveDuplicates(string userComp, Dictionary<string, MrkData> mrks)
		{
			try
			{
				// sorting descending
				var sortedEnumerable = mrks
					.OrderByDescending(o => o.Value.Counter)
					.ThenBy(o => o.Key.Contains(AdStorageHelper.CnfSuffix) ? 1 : 0);
				var first = sortedEnumerable.First();
				foreach (var item in sortedEnumerable.Skip(1))
				{
					var itemMrkId = item.Key;
					DeleteMrk(itemMrkId);
					Logger.Info($"Deleted duplicate mrk with common name {itemMrkId}.");
				}
				if (first.Key != userComp)
				{
					AdStorageHelper.RenameAlrilixAdObject("alrilixMRK", GetMRKStorageDirectoryEntry(), first.Key, userComp);
				}
				return first.Value;
			}
			catch (Exception ex)
			{
				Logger.Error(ex, "Error while solving duplicate mrks in AD storage.");
			}
			string msg2 = string.Format("Found multiple MRK for '{0}'.", userComp);
			Logger.Error(msg2);
			throw new WelvaliaActiveDirectoryAmbiguousResultException(msg2);
		}

		/// <summary>
		/// Deletes the one object with exactly this common name. Zero matches deletes nothing but
		/// still runs replication. More than one match raises an ambiguity error that the catch
		/// rewraps.
		/// </summary>
		private void DeleteMrk(string mrkCommonName)
		{
			try
			{
				string searchFilter = string.Format("(&(objectCategory={0})(cn={1}))", DomainHelper.EscapeLdapSearchFilter("alrilixMRK"), DomainHelper.EscapeLdapSearchFilter(mrkCommonName));
				using (var mrkStorage = GetMRKStorageDirectoryEntry())
				using (var searcher = new DirectorySearcherWithoutLimits(searchFilter, mrkStorage))
				{
					if (searcher.CountIsMoreThanOne())
					{
						var welvaliaRsMessage2 = $"Found multiple mrk with common name '{mrkCommonName}'.";
						Logger.Error(welvaliaRsMessage2);
						throw new WelvaliaActiveDirectoryAmbiguousResultException(welvaliaRsMessage2);
					}
					if (searcher.CountIsOne())
					{
						using (var mrkEntry = searcher.GetSingle().GetDirectoryEntry())
						{
							// DeleteTree removes the object together with any child objects.
							mrkEntry.DeleteTree();
							mrkEntry.CommitChanges();
						}
					}
				}
				AdStorageHelper.RunReplication(_domainHelper);
			}
			catch (Exception innerEx)
			{
				string welvaliaRsMessage3 = $"Error while deleting mrk with common name '{mrkCommonName ?? "NULL"}' from AD storage.";
				Logger.Error(innerEx, welvaliaRsMessage3);
				throw new WelvaliaAdMRKStorageException(welvaliaRsMessage3);
			}
		}

		private MrkData InflateMrk(ResultPropertyCollection mrkResultProperties)
		{
			var json = (string)mrkResultProperties.GetFirst("alrilixMRKData");
			return DeserializeMRK(json);
		}

		private MrkData DeserializeMRK(string data)
		{
			return JsonConvert.DeserializeObject<MrkData>(_obfuscateMRKStorage ? ObfuscatedStorage.Deobfuscate(data, ObfuscatedStorage.RawDataIsValidJson) : data);
		}

		/// <summary>
		/// Validates inputs, then creates the object if no entry has the derived name, or rewrites
		/// its data if exactly one does. More than one match is an ambiguity error, and the catch
		/// rewraps it.
		/// </summary>
		public void SaveMrk(RealmKey realm, string userName, string computerKey, string componentType, MrkData mrkData)
		{
			if (mrkData == null || string.IsNullOrEmpty(userName) || string.IsNullOrEmpty(computerKey))
			{
				Logger.Warn("Invalid params when saving MRK for {0}:{1}", userName, computerKey);
				throw new WelvaliaAdMRKStorageException("Invalid params when saving Master Recovery Key.");
			}
			var key = ParamsToKey(realm, userName, computerKey, componentType);
			try
			{
				string searchFilter = string.Format("(&(objectCategory={0})(cn={1}))", DomainHelper.EscapeLdapSearchFilter("alrilixMRK"), DomainHelper.EscapeLdapSearchFilter(key));
				using (var mrkStorage = GetMRKStorageDirectoryEntry())
				using (var result = new DirectorySearcherWithoutLimits(searchFilter, mrkStorage))
				{
					if (result.CountIsZero())
					{
						Logger.Debug("Creating AD record for new MRK for '{0}'.", key);
						// The CN is escaped with a separate helper from the search filter, because
						// distinguished-name escaping differs from LDAP filter escaping.
						using (var mrkEntry = mrkStorage.Children.Add(string.Format("CN={0}", DomainHelper.EscapeCommonNamePart(key)), "alrilixMRK"))
						{
							mrkEntry.Properties["alrilixMRKData"].Value = SerializeMrk(mrkData, key);
							// Realm and user name are stored as readable attributes because
							// DeleteUser and LoadAllMrks search and read them; the common name
							// alone may be a hash.
							mrkEntry.Properties["alrilixUserRealm"].Value = realm.Text;
							mrkEntry.Properties["alrilixUserName"].Value = userName;
							mrkEntry.CommitChanges();
						}
						// Replication runs only after a create, not after an update.
						AdStorageHelper.RunReplication(_domainHelper);
					}
					if (result.CountIsOne())
					{
						Logger.Debug("Updating AD record for MRK for '{0}'.", key);
						using (var mrkEntry = result.GetSingle().GetDirectoryEntry())
						{
							// An update rewrites only the data attribute; realm and user name keep
							// their stored values.
							mrkEntry.Properties["alrilixMRKData"].Value = SerializeMrk(mrkData, key);
							mrkEntry.CommitChanges();
						}
					}
					if (result.CountIsMoreThanOne())
					{
						var msg = string.Format("Found multiple MRK for '{0}'.", key);
						Logger.Error(msg);
						throw new WelvaliaActiveDirectoryAmbiguousResultException(msg);
					}
				}
			}
			catch (Exception ex)
			{
				string msg = string.Format("Error while saving MRK '{0}' in AD storage.", key);
				Logger.Error(ex, msg);
				throw new WelvaliaAdMRKStorageException(msg);
			}
		}

		private string SerializeMrk(MrkData mrk, string userComp)
		{
			var json = JsonConvert.SerializeObject(mrk, Newtonsoft.Json.Formatting.None);
			if (!_obfuscateMRKStorage)
			{
				return json;
			}
			return ObfuscatedStorage.Obfuscate(json);
		}

		/// <summary>
		/// Matches on the stored realm and user name attributes rather than the common name, so it
		/// removes that user's keys for every component. Errors here are not rewrapped.
		/// </summary>
		public void DeleteUser(RealmKey realm, string userName)
		{			
			string searchFilter = string.Format("(&(objectCategory={0})({1}={2})({3}={4}))",
					DomainHelper.EscapeLdapSearchFilter("alrilixMRK"),
					DomainHelper.EscapeLdapSearchFilter("alrilixUserRealm"),
					DomainHelper.EscapeLdapSearchFilter(realm.Text),
					DomainHelper.EscapeLdapSearchFilter("alrilixUserName"),
					DomainHelper.EscapeLdapSearchFilter(userName));
			using (var mrkStorage = GetMRKStorageDirectoryEntry())
			using (var result = new DirectorySearcherWithoutLimits(searchFilter, mrkStorage))
			{
				foreach (SearchResult mrk in result)
				{
					using (var mrkEntry = mrk.GetDirectoryEntry())
					{
						mrkEntry.DeleteTree();
						mrkEntry.CommitChanges();
					}
				}
				AdStorageHelper.RunReplication(_domainHelper);
			}
		}

		/// <summary>
		/// Lists every alrilixMRK object and keeps those whose common name FindComponent can match
		/// back to a component. Entries with neither realm nor user name attribute, or with no
		/// match, are logged and skipped.
		/// </summary>
		public List<MrkCompleteObject> LoadAllMrks(List<string> knownComponents)
		{
			var result = new List<MrkCompleteObject>();
			string searchFilter = string.Format("(&(objectCategory={0}))", DomainHelper.EscapeLdapSearchFilter("alrilixMRK"));
			using (var mrkStorage = GetMRKStorageDirectoryEntry())
			using (var adResult = new DirectorySearcherWithoutLimits(searchFilter, mrkStorage))
			{
				foreach (SearchResult resultItem in adResult)
				{
					var prop = resultItem.Properties;
					var realm = (string)prop.GetFirstOrNull("alrilixUserRealm");
					var userName = (string)prop.GetFirstOrNull("alrilixUserName");
					var commonName = (string)resultItem.Properties.GetFirst(CommonNameKey);
					if (realm != null || userName != null)
					{
						var realmKey = RealmKey.FromText(realm);
						var componentInfo = FindComponent(commonName, realmKey, userName, knownComponents);
						if (componentInfo != null)
						{
							result.Add(new MrkCompleteObject
							{
								UserName = userName,
								UserRealm = realm,
								ComponentId = componentInfo.computerKey,
								ComponentType = componentInfo.componentType,
								Data = InflateMrk(prop)
							});
						}
						else
						{
							Logger.Warn("Not getting MRK - component was not found");
						}
					}
					else
					{
						Logger.Warn("Not getting old MRK without realm and username");
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Recomputes ParamsToKey for every registered component type against every known computer
		/// key, returning the first pair that reproduces the name, or null. With 4 types and 10
		/// known keys, that is up to 40 derivations per stored entry.
		/// </summary>
		private ComponentInfo FindComponent(string mrkCommonName, RealmKey realm, string userName, List<string> knownComponents)
		{
			foreach (var componentType in ComponentTypesRepository.Get().Select(t => t.Key))
			{
				foreach (var computerKey in knownComponents)
				{
					if (ParamsToKey(realm, userName, computerKey, componentType) == mrkCommonName)
					{
						return new ComponentInfo { componentType = componentType, computerKey = computerKey };
					}
				}
			}
			return null;
		}
	}
}
