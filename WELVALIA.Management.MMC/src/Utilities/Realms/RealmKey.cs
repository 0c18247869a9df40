/*
 * Defines value-equality keys. RealmKey identifies a realm by Type and Id, and UserKey pairs a
 * RealmKey with a user name that is compared without regard to case. Both keep GetHashCode
 * consistent with ==, so they work as dictionary keys.
 */
using WELVALIA.Utilities.Realms;



namespace WELVALIA.Utilities.Realms
{
    public class RealmKey
    {
        public string Type { get; set; }
        public string Id { get; set; }


        /// <summary>
        /// Delegates to ==, so an argument that is not a RealmKey becomes null and compares
        /// unequal.
        /// </summary>
        public override bool Equals(object obj)
        {
            var realm = obj as RealmKey;
            return this == realm;
        }

        public static bool operator ==(RealmKey a, RealmKey b)
        {
            if ( a as object == b as object ) return true;
            if ( a as object == null || b as object == null ) return false;

            // Ordinal, case-sensitive comparison. Type and Id must be non-null here and in
            // GetHashCode, or a NullReferenceException follows.
            if ( !a.Type.Equals(b.Type) ) return false;
            if ( !a.Id.Equals(b.Id) ) return false;

            return true;
        }

        public static bool operator !=(RealmKey a, RealmKey b)
        {
            return !(a == b);
        }

        public override int GetHashCode()
        {
            return Type.GetHashCode() ^ Id.GetHashCode();
        }

        public override string ToString()
        {
            return $@"(Type = {Type}, Id = {Id})";
        }
        /// <summary>
        /// Reads the parts in the same order Text writes them, Id first and Type second.
        /// </summary>
        public static RealmKey FromText(string text)
        {
            var parts = new StringJoin('.', '\\').Split(text);

            return new RealmKey { Type = parts[1],
                                  Id = parts[0] };
        }
        public string Text
        {
            get => new StringJoin('.', '\\').Join(Id, Type);
        }

        // Serializer prperty - prevent serialization
        public bool ShouldSerializeText()
        {
            return false;
        }
    } // RealmKey


    public class UserKey
    {
        public RealmKey Realm { get; set; }
        public string UserName { get; set; }


        public override bool Equals(object obj)
        {
            var key = obj as UserKey;
            return this == key;
        }

        public static bool operator ==(UserKey a, UserKey b)
        {
            if ( a as object == b as object ) return true;
            if ( a as object == null || b as object == null ) return false;

            // Realm equality uses RealmKey.Equals, which is case-sensitive, while only the user
            // name ignores case.
            if ( !a.Realm.Equals(b.Realm) ) return false;
            if ( !NormalizeUserName(a.UserName).Equals(NormalizeUserName(b.UserName)) ) return false;

            return true;
        }

        public static bool operator !=(UserKey a, UserKey b)
        {
            return !(a == b);
        }

        public override int GetHashCode()
        {
            return Realm.GetHashCode() ^ NormalizeUserName(UserName).GetHashCode();
        }

        /// <summary>
        /// Uppercasing in both == and GetHashCode makes jdoe and JDOE equal, with the same hash.
        /// </summary>
        static string NormalizeUserName(string userName)
        {
            // userName must be case insensitive
            return userName.ToUpperInvariant();
        }

        public override string ToString()
        {
            return $@"(UserName = {UserName}, Realm = {Realm})";
        }
    } // UserKey

}
