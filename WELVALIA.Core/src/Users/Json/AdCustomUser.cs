/*
 * Pairs a WELVALIAUser with AD metadata: creation and change times, common name, raw result
 * properties and the IsCnfObject flag. Equality and hashing use only the username, compared
 * case-insensitively, and the realm.
 */
using System;
using System.DirectoryServices;

namespace WELVALIA.Core.Users.Json
{
    public class AdCustomUser : IEquatable<AdCustomUser>
    {
        public WELVALIAUser User { get; }
        public DateTime? Created { get; }
        public DateTime? Changed { get; }
        public string CommonName { get; }
        public ResultPropertyCollection UserResultProperties { get; }
        public bool IsCnfObject { get; }

        public AdCustomUser(WELVALIAUser user, DateTime? created, DateTime? changed, bool isCnfObject, string commonName, ResultPropertyCollection userResultProperties)
        {
            User = user;
            Created = created;
            Changed = changed;
            IsCnfObject = isCnfObject;
            CommonName = commonName;
            UserResultProperties = userResultProperties;
        }

        /// <summary>
        /// Usernames are upper-cased with the invariant culture, so "Admin" and "ADMIN" in the same
        /// realm are equal. All other fields are ignored.
        /// </summary>
        public bool Equals(AdCustomUser other)
        {
            return this.User.AD.Username.ToUpperInvariant() == other.User.AD.Username.ToUpperInvariant() && this.User.Realm == other.User.Realm;
        }

        /// <summary>
        /// Built from the upper-cased name joined to the realm's Id.
        /// </summary>
        public override int GetHashCode()
        {
            return (this.User.AD.Username.ToUpperInvariant() + this.User.Realm.Id).GetHashCode();
        }
    }
}
