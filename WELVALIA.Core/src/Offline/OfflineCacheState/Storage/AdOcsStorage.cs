/*
 * Keeps offline cache state records in Active Directory, as one alrilixOCS object per realm, user,
 * computer key and component type. Each object's common name is a hash of those four values.
 * Single loads and saves search by that name, while user deletion and bulk loading use realm and
 * user attributes written at creation. Records are stored as JSON, transformed by a helper class
 * when the constructor flag is set. When loading finds duplicates that carry a suffixed name, it
 * keeps the one with the highest first counter, deletes the rest and renames the survivor.
 */
using System;
using System.Collections.Generic;
using System.DirectoryServices;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using WELVALIA.Constants;
using WELVALIA.Core.Storage;
using WELVALIA.Core.Users.AD;
using WELVALIA.Services.Interfaces.ApiDTOs;
using WELVALIA.Services.Interfaces.Exceptions;
using WELVALIA.Utilities;
using WELVALIA.Utilities.Network;
using WELVALIA.Utilities.Realms;
using Newtonsoft.Json;
using NLog;

namespace WELVALIA.Core.Offline.OfflineCacheState.Storage
{
	public class AdOcsStorage : IOcsStorage
	{
		private const string HashKey = "Hash";
		private const string CommonNameKey = "cn";

		private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

		/// <summary>
		/// Result of FindComponent: the component type and computer key whose hashed key matched a
		/// record's common name.
		/// </summary>
		private class ComponentInfo
		{
			public string componentType;
			public string computerKey;
		}

		private readonly DomainHelper _domainHelper;
		private readonly bool _obfuscateOCSStorage;

		public AdOcsStorage(DomainHelper domainHelper, bool obfuscateOCSStorage)
		{
			_domainHelper = domainHelper;
			_obfuscateOCSStorage = obfuscateOCSStorage;
		}

		/// <summary>
		/// Serializes an OcsKey to compact JSON, hashes its UTF-8 bytes with SHA-256 and
		/// Base64-encodes the 32-byte digest. The result is a 44-character name ending in one '=',
		/// and it may contain '+' or '/', hence the escaping wherever it is used. The hash cannot
		/// be reversed, which is why LoadAllOcss has to search for matching components.
		/// </summary>
		private string ParamsToKey(RealmKey realm, string userName, string computerKey, string componentType)
		{
			var o = new OcsKey(realm, userName, computerKey, componentType);
			string s = JsonConvert.SerializeObject(o, Formatting.None);
			using (SHA256 sha256 = new SHA256CryptoServiceProvider())
			{
				return Convert.ToBase64String(sha256.ComputeHash(Encoding.UTF8.GetBytes(s)));
			}
		}

		private DirectoryEntry GetOCSStorageDirectoryEntry()
		{
			// Every search and creation in this class is rooted at this container below CN=Program
			// Data.
			return _domainHelper.GetDirectoryEntry(String.Format("{0},{1}", WELVALIAConstants.OCSStorageDn, "CN=Program Data"), true);
		}

		public OcsData LoadOcs(RealmKey realm, string userName, string computerKey, string componentType)
		{
			var userComp = ParamsToKey(realm, userName, computerKey, componentType);
			try
			{
				// Prefix match with a trailing '*', so objects named with the key plus a suffix
				// are found too.
				var filter = String.Format("(&(objectCategory={0})(cn={1}*))", DomainHelper.EscapeLdapSearchFilter("alrilixOCS"), DomainHelper.EscapeLdapSearchFilter(userComp));

			    using (var rootDir = GetOCSStorageDirectoryEntry())
			    using (var searcher = new DirectorySearcherWithoutLimits(filter, rootDir))
				{
					if (searcher.CountIsZero())
					{
						Logger.Debug("OCS for '{0}' not in storage, using initial value.", userComp);
						// null tells the caller that no record exists.
						return null;
					}

					// Several matches are accepted only if at least one name contains
					// AdStorageHelper.CnfSuffix; otherwise the result is ambiguous. A repeated
					// name would make Dictionary.Add throw.
					if (searcher.CountIsMoreThanOne())
					{
						bool foundOneCrypted = false;
						var ocss = new Dictionary<string, OcsData>();
						foreach (SearchResult foundOcs in searcher)
						{
							var ocsName = (string) foundOcs.Properties.GetFirst(CommonNameKey);
							if (ocsName.Contains(AdStorageHelper.CnfSuffix))
							{
								foundOneCrypted = true;
							}
							var ocs = InflateOcs(foundOcs.Properties);
							ocss.Add(ocsName, ocs);
						}
					    
						if (!foundOneCrypted)
						{
							var msg = String.Format("Found multiple OCS for '{0}'.", userComp);
							Logger.Error(msg);
							throw new WelvaliaActiveDirectoryAmbiguousResultException(msg);
						}
						return SolveDuplicates(userComp, ocss);
					}
					var resultProperties = searcher.GetSingle().Properties;


				    return InflateOcs(resultProperties);
				}
			}
			catch (Exception x)
			{
				// Every failure is logged and rethrown as WelvaliaAdOCSStorageException, including
				// the ambiguity exceptions raised above.
				var message = String.Format("Error while getting OCS '{0}' from AD storage.", userComp ?? "NULL");
				Logger.Error(x, message);
				throw new WelvaliaAdOCSStorageException(message);
			}
		}

		private OcsData SolveDuplicates(string userComp, Dictionary<string, OcsData> ocss)
		{
			try
			{
				// The record with the highest FirstCounter_Hard wins, falling back to
				// FirstCounter_Soft and then 0; on a tie the unsuffixed name comes first. For
				// example, given a plain name with hard counter 5 and a suffixed name with soft
				// counter 9, the suffixed record is kept, the plain one is deleted, and the
				// survivor is renamed to userComp.
				var ordered_ocss = ocss
					.OrderByDescending(o => o.Value.FirstCounter_Hard ?? o.Value.FirstCounter_Soft ?? 0)
					.ThenBy(o => o.Key.Contains(AdStorageHelper.CnfSuffix) ? 1 : 0);
				var keptOcssObject = ordered_ocss.First();
				foreach (var deletedOcss in ordered_ocss.Skip(1))
				{
					var deletedOcssName = deletedOcss.Key;
					DeleteOcs(deletedOcssName);
					Logger.Info("Deleted duplicate ocs with common name " + deletedOcssName + ".");
				}
				if (keptOcssObject.Key != userComp)
				{
					AdStorageHelper.RenameAlrilixAdObject("alrilixOCS", GetOCSStorageDirectoryEntry(), keptOcssObject.Key, userComp);
				}
				return keptOcssObject.Value;
			}
			catch (Exception x)
			{
				// Any failure in deleting or renaming ends in the same ambiguity exception as an
				// unresolved duplicate.
				Logger.Error(x, "Error while solving duplicate ocss in AD storage.");
			}
			var msg = String.Format("Found multiple OCS for '{0}'.", userComp);
			Logger.Error(msg);
			throw new WelvaliaActiveDirectoryAmbiguousResultException(msg);
		}

		private void DeleteOcs(string ocsCommonName)
		{
			try
			{
				// Exact name match, unlike the prefix search in LoadOcs. Zero matches is a no-op,
				// but replication still runs afterwards.
				var filter = String.Format("(&(objectCategory={0})(cn={1}))", DomainHelper.EscapeLdapSearchFilter("alrilixOCS"), DomainHelper.EscapeLdapSearchFilter(ocsCommonName));
				using (var rootDir = GetOCSStorageDirectoryEntry())
				using (var searcher = new DirectorySearcherWithoutLimits(filter, rootDir))
				{
					if (searcher.CountIsMoreThanOne())
					{
						var msg = "Found multiple ocss with common name '" + ocsCommonName + "'.";
						Logger.Error(msg);
						throw new WelvaliaActiveDirectoryAmbiguousResultException(msg);
					}
					if (searcher.CountIsOne())
					{
						using (var theOcs = searcher.GetSingle().GetDirectoryEntry())
						{
							theOcs.DeleteTree();
							theOcs.CommitChanges();
						}
					}
				}
				AdStorageHelper.RunReplication(_domainHelper);
			}
			catch (Exception x)
			{
				var message = "Error while deleting ocs with common name '" + (ocsCommonName ?? "NULL") + "' from AD storage.";
				Logger.Error(x, message);
				throw new WelvaliaAdOCSStorageException(message);
			}
		}

		private OcsData InflateOcs(ResultPropertyCollection ocsResultProperties)
		{
			var ocsData = (string) ocsResultProperties.GetFirst("alrilixOCSData");
			return DeserializeOCS(ocsData);
		}

		private OcsData DeserializeOCS(string data)
		{
			// When the flag is set, the stored text is converted back before JSON parsing;
			// SerializeOcs applies the forward transform when writing.
			var ocs = JsonConvert.DeserializeObject<OcsData>(
				_obfuscateOCSStorage ? ObfuscatedStorage.Deobfuscate(data, ObfuscatedStorage.RawDataIsValidJson) : data);
			return ocs;
		}

		public void SaveOcs(RealmKey realm, string userName, string computerKey, string componentType, OcsData ocsData)
		{
			// A null record or an empty user name or computer key is rejected before the directory
			// is touched. Realm and component type are not checked.
			if (ocsData == null || String.IsNullOrEmpty(userName) || String.IsNullOrEmpty(computerKey))
			{
				Logger.Warn("Invalid params when saving OCS for {0}:{1}", userName, computerKey);
				throw new WelvaliaAdOCSStorageException("Invalid params when saving Master Recovery Key.");
			}
			var userComp = ParamsToKey(realm, userName, computerKey, componentType);
			try
			{
				var filter = String.Format("(&(objectCategory={0})(cn={1}))", DomainHelper.EscapeLdapSearchFilter("alrilixOCS"), DomainHelper.EscapeLdapSearchFilter(userComp));

                using (var rootDir = GetOCSStorageDirectoryEntry())
                using (var searcher = new DirectorySearcherWithoutLimits(filter, rootDir))
				{
					if (searcher.CountIsZero())
					{
						Logger.Debug("Creating AD record for new OCS for '{0}'.", userComp);
						// The realm and user name attributes are written only here, at creation.
						// DeleteUser and LoadAllOcss filter on them and read them back.
						using (var newOcsEntry = rootDir.Children.Add(String.Format("CN={0}", DomainHelper.EscapeCommonNamePart(userComp)), "alrilixOCS"))
						{
							newOcsEntry.Properties["alrilixOCSData"].Value = SerializeOcs(ocsData, userComp);
							newOcsEntry.Properties["alrilixUserRealm"].Value = realm.Text;
							newOcsEntry.Properties["alrilixUserName"].Value = userName;
							newOcsEntry.CommitChanges();
						}
						// Replication runs after a creation, not after an update.
						AdStorageHelper.RunReplication(_domainHelper);
					}
					if (searcher.CountIsOne())
					{
						Logger.Debug("Updating AD record for OCS for '{0}'.", userComp);
						using (var existingOcs = searcher.GetSingle().GetDirectoryEntry())
						{
							existingOcs.Properties["alrilixOCSData"].Value = SerializeOcs(ocsData, userComp);
							existingOcs.CommitChanges();
						}
					}
					// Multiple exact matches are only logged: nothing is written and no exception
					// is raised.
					if (searcher.CountIsMoreThanOne())
					{
						var msg = String.Format("Found multiple OCS for '{0}'.", userComp);
						Logger.Error(msg);
					}
				}
			}
			catch (Exception x)
			{
				var message = String.Format("Error while saving OCS '{0}' in AD storage.", userComp);
				Logger.Error(x, message);
				throw new WelvaliaAdOCSStorageException(message);
			}
		}

		private string SerializeOcs(OcsData ocs, string userComp)
		{
			var serializedData = JsonConvert.SerializeObject(ocs, Formatting.None);
			if (!_obfuscateOCSStorage) return serializedData;
			return ObfuscatedStorage.Obfuscate(serializedData);
		}

		public void DeleteUser(RealmKey realm, string userName)
		{
			// Matches the stored realm and user name attributes exactly, so records without them
			// are not deleted. There is no try here, so directory errors propagate unwrapped.
			var filter = String.Format(
				"(&(objectCategory={0})({1}={2})({3}={4}))",
				DomainHelper.EscapeLdapSearchFilter("alrilixOCS"),
				DomainHelper.EscapeLdapSearchFilter("alrilixUserRealm"),
				DomainHelper.EscapeLdapSearchFilter(realm.Text),
				DomainHelper.EscapeLdapSearchFilter("alrilixUserName"),
				DomainHelper.EscapeLdapSearchFilter(userName));

            using (var rootDir = GetOCSStorageDirectoryEntry())
            using (var searcher = new DirectorySearcherWithoutLimits(filter, rootDir))
			{
				foreach (SearchResult ocs in searcher)
				{
					using (var delEntry = ocs.GetDirectoryEntry())
					{
						delEntry.DeleteTree();
						delEntry.CommitChanges();
					}
				}
			}

			// Runs once after all deletions, even when nothing matched.
			AdStorageHelper.RunReplication(_domainHelper);
		}

		/// <summary>
		/// knownComponents supplies the candidate computer keys. Records whose name matches none of
		/// them under any registered component type are skipped.
		/// </summary>
		public List<OcsCompleteObject> LoadAllOcss(List<string> knownComponents)
		{
			var retval = new List<OcsCompleteObject>();

			var filter = String.Format(
				"(&(objectCategory={0}))",
				DomainHelper.EscapeLdapSearchFilter("alrilixOCS"));

            using (var rootDir = GetOCSStorageDirectoryEntry())
            using (var searcher = new DirectorySearcherWithoutLimits(filter, rootDir))
			{
				foreach (SearchResult ocs in searcher)
				{
					var props = ocs.Properties;
					var realmText = (string) props.GetFirstOrNull("alrilixUserRealm");
					var userName = (string) props.GetFirstOrNull("alrilixUserName");
					var cn = (string) ocs.Properties.GetFirst(CommonNameKey);

					// A record is skipped here only when both values are missing; a record with
					// just one of them still goes on to the component search.
					if (realmText == null && userName == null)
					{
						Logger.Warn("Not getting old OCS without realm and username");
						continue;
					}

					var realm = RealmKey.FromText(realmText);
					var componentInfo = FindComponent(cn, realm, userName, knownComponents);
					if (componentInfo == null)
					{
						Logger.Warn("Not getting OCS - component was not found");
						continue;
					}
					retval.Add(new OcsCompleteObject
					{
						UserName = userName,
						UserRealm = realmText,
						ComponentId = componentInfo.computerKey,
						ComponentType = componentInfo.componentType,
						Data = InflateOcs(props)
					});
				}
			}
			return retval;
		}

		/// <summary>
		/// Recomputes ParamsToKey for every registered component type combined with every known
		/// component until one equals the name, and the first match wins. For example, 3 types and
		/// 10 components cost up to 30 SHA-256 computations per record.
		/// </summary>
		private ComponentInfo FindComponent(string cn, RealmKey realm, string userName, List<string> knownComponents)
		{
			var componentTypes = ComponentTypesRepository.Get().Select(t => t.Key);
			foreach (var componentType in componentTypes)
			{
				foreach(var component in knownComponents)
				{
					var otherCN = ParamsToKey(realm, userName, component, componentType);
					if (otherCN == cn)
					{
						return new ComponentInfo { componentType = componentType, computerKey = component };
					}

				}
			}
			return null;
		}
	}

	/// <summary>
	/// Flat record returned by LoadAllOcss, pairing the stored data with the realm, user, computer
	/// key and component type found for it.
	/// </summary>
	public class OcsCompleteObject
	{
		public string UserName { get; set; }
		public string UserRealm { get; set; }
		public string ComponentId { get; set; }
		public string ComponentType { get; set; }
		public OcsData Data { get; set; }
	}
}
