/*
 * Keeps recovery-key data as JSON rows in a database context obtained from the storage wrapper,
 * keyed by realm, upper-cased user name, component id and component type. Lookups go through
 * FindItem, which compares all four columns, so callers upper-case the user name the same way
 * SaveMrk stores it. Reads open a read context and writes open a write context, each disposed at
 * the end of its using block.
 */
#region

using System.Linq;
using WELVALIA.Utilities.Realms;
using Newtonsoft.Json;
using NLog;

#endregion

namespace WELVALIA.Core.Mrk.Storage
{
	public class DatabaseMrkStorage : IMrkStorage
	{
		private static Logger Logger = LogManager.GetCurrentClassLogger();
		private Core.Storage.IStorageWrapper _storageWrapper;

		public DatabaseMrkStorage(Core.Storage.IStorageWrapper storageWrapper)
		{
			this._storageWrapper = storageWrapper;
			Logger.Debug("DatabaseMrkStorage instantiated");
		}

		/// <summary>
		/// A null or empty computer key, or no matching row, yields MrkData.Empty without failing.
		/// Details is deserialized only after the context has been disposed.
		/// </summary>
		public MrkData LoadMrk(RealmKey realm, string userName, string computerKey, string componentType)
		{
			Core.Storage.DbMrkEntry dbMrkEntry = null;
			string realmText = realm.Text;
			string name = userName.ToUpperInvariant();
			if (!string.IsNullOrEmpty(computerKey))
			{
				using (Core.Storage.ContextAndLockObject storage = _storageWrapper.GetDbContext(Core.Storage.ContextForEntity.Mrks, Core.Storage.StorageAccessType.Read))
				{
					dbMrkEntry = FindItem(realmText, name, computerKey, componentType, storage);
				}
				if (dbMrkEntry != null)
					return JsonConvert.DeserializeObject<MrkData>(dbMrkEntry.Details);
			}
			return MrkData.Empty();
		}

		/// <summary>
		/// All rows are materialized with ToList while the context is open, then deserialized after
		/// it is disposed. Component id and type come straight from columns, so nothing has to be
		/// reconstructed.
		/// </summary>
		public System.Collections.Generic.List<MrkCompleteObject> LoadAllMrks(System.Collections.Generic.List<string> knownComponents)
		{
			var result = new System.Collections.Generic.List<MrkCompleteObject>();
			System.Collections.Generic.List<Core.Storage.DbMrkEntry> db_entries = new System.Collections.Generic.List<Core.Storage.DbMrkEntry>();
			using (Core.Storage.ContextAndLockObject storage = _storageWrapper.GetDbContext(Core.Storage.ContextForEntity.Mrks, Core.Storage.StorageAccessType.Read))
			{
				db_entries = storage.Mrks.ToList();
			}
			foreach (var item in db_entries)
			{
				result.Add(new MrkCompleteObject {
					UserName = item.UserName,
					UserRealm = item.UserRealm,
					ComponentId = item.ComponentId,
					ComponentType = item.ComponentType,
					Data = JsonConvert.DeserializeObject<MrkData>(item.Details)
				});
			}
			return result;
		}

		/// <summary>
		/// Upsert: adds a row when FindItem finds none, otherwise replaces Details. Both cases end
		/// in one SaveChanges inside the write context.
		/// </summary>
		public void SaveMrk(RealmKey realm, string userName, string computerKey, string componentType, MrkData mrkData)
		{
			string details = JsonConvert.SerializeObject(mrkData);
			string realmText = realm.Text;
			string name = userName.ToUpperInvariant();
			using (Core.Storage.ContextAndLockObject storage = this._storageWrapper.GetDbContext(Core.Storage.ContextForEntity.Mrks, Core.Storage.StorageAccessType.Write))
			{
				Core.Storage.DbMrkEntry entry = this.FindItem(realmText, name, computerKey, componentType, storage);
				if (entry == null)
				{
					storage.Mrks.Add(new Core.Storage.DbMrkEntry()
					{
						UserRealm = realm.Text,
						UserName = name,
						ComponentId = computerKey,
						ComponentType = componentType,
						Details = details
					});
				}
				else
				{
					entry.Details = details;
				}
				storage.SaveChanges();
			}
		}

		/// <summary>
		/// Removes every row for this realm and upper-cased user name across all components, in one
		/// SaveChanges.
		/// </summary>
		public void DeleteUser(RealmKey realm, string userName)
		{
			string key = userName.ToUpperInvariant();
			string realmText = realm.Text;
			using (Core.Storage.ContextAndLockObject storage = _storageWrapper.GetDbContext(Core.Storage.ContextForEntity.Mrks, Core.Storage.StorageAccessType.Write))
			{
				var data = storage.Mrks.Where(m => m.UserName.Equals(key) && m.UserRealm.Equals(realmText));
				storage.Mrks.RemoveRange(data);
				storage.SaveChanges();
			}
		}

		/// <summary>
		/// Returns the first row matching all four columns exactly, or null when none does.
		/// </summary>
		private Core.Storage.DbMrkEntry FindItem(string realm, string name, string computerKey, string componentType, Core.Storage.ContextAndLockObject db)
		{
			return db.Mrks.Where(m => m.UserRealm.Equals(realm) && m.UserName.Equals(name) && m.ComponentId.Equals(computerKey) && m.ComponentType.Equals(componentType)).FirstOrDefault();
		}
	}
}
