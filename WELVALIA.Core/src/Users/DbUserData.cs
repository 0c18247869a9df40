namespace WELVALIA.Core.Users
{
	/// <summary>
	/// Used to serialize/deserialize the contents of the database entry
	/// </summary>
	public class DbUserData
	{
		/// <summary>
		/// The realm is stored inside the JSON as well as in the row's column; on load, the JSON
		/// copy is the one that is used.
		/// </summary>
		public DbUserData(JsonUserDataStorageObject data, Json.InMemoryADUserAccount settings, WELVALIA.Utilities.Realms.RealmKey realm)
		{
			DataObject = data;
			ADUser = settings;
			Realm = realm;
		}

		public JsonUserDataStorageObject DataObject { get; set; }
		public WELVALIA.Core.Users.Json.InMemoryADUserAccount ADUser { get; set; }
		public WELVALIA.Utilities.Realms.RealmKey Realm { get; set; }
	}
}
