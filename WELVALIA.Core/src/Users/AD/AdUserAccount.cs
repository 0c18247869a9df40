/*
 * Turns directory search results or directory entries into user records, and exposes those records
 * as read-only account objects. An AdUserDTO constructor reads each attribute through the key
 * names held by AdUserStorageKeys. It derives Enabled and Locked from userAccountControl bit
 * flags, and checks a computed attribute when the plain flags show no lockout. AdUserAccount is
 * then built either from such a DTO or from loose values. Its contact fields can be set only by a
 * constructor. The two extension methods make a required attribute read differ from an optional
 * one.
 */
using System;
using System.DirectoryServices;
using System.Security.Principal;
using WELVALIA.Utilities;

namespace WELVALIA.Core.Users.AD
{
    /// <summary>
    /// Account view whose identity and status properties have private setters, and whose Email,
    /// Displayname and PhoneNumber setters always throw, so every value comes from one of the two
    /// constructors.
    /// </summary>
    public class AdUserAccount : IADUserAccount
    {
        /// <summary>
        /// Backing fields for the three contact properties, written only by the constructors
        /// because the public setters throw.
        /// </summary>
        private string email;
        private string displayname;
        private string phoneNumber;

        public string Username { get; private set; }

        public string Guid { get; private set; }

        public bool AccountEnabled { get; private set; }

        public bool AccountLocked { get; private set; }

        /// <summary>
        /// Only the DTO constructor fills this, so it stays null for accounts built from loose
        /// values unless a caller sets it later.
        /// </summary>
        public string DistinguishedName { get; set; }

        public string Email
        {
            get { return email; }
            // Throwing rather than ignoring the value makes a caller that tries to edit directory
            // contact data fail at once.
            set { throw new InvalidOperationException("Cannot set email to AD user"); }
        }

        public string Displayname
        {
            get { return displayname; }
            set { throw new InvalidOperationException("Cannot set displayname field to AD user"); }
        }

        public string PhoneNumber
        {
            get { return phoneNumber; }
            set { throw new InvalidOperationException("Cannot set phone number to AD user"); }
        }

        public AdUserAccount(string username, Guid guid, bool enabled, bool locked, string email, string phoneNumber, string displayname)
        {
            Username = username;
            // The Guid is kept as its default string form (hyphenated digits), so comparisons
            // against it must use that same format.
            Guid = guid.ToString();
            AccountEnabled = enabled;
            AccountLocked = locked;
            this.email = email;
            this.phoneNumber = phoneNumber;
            this.displayname = displayname;
        }

        /// <summary>
        /// Copies the DTO field by field, mapping SamAccountName to Username and MobileNumber to
        /// PhoneNumber.
        /// </summary>
        public AdUserAccount(AdUserDTO userDto)
        {
            DistinguishedName = userDto.DistinguishedName;
            Username = userDto.SamAccountName;
            Guid = userDto.UserGuid.ToString();
            AccountEnabled = userDto.Enabled;
            AccountLocked = userDto.Locked;
            email = userDto.Email;
            phoneNumber = userDto.MobileNumber;
            displayname = userDto.Displayname;
        }
    }

    /// <summary>
    /// Snapshot of one directory user, filled once by either constructor and read-only afterwards.
    /// </summary>
    public class AdUserDTO
    {
        public string SamAccountName { get; private set; }
        public int? SamAccountType { get; private set; }
        public SecurityIdentifier SecurityIdentifier { get; private set; }
        public Guid UserGuid { get; private set; }
        public DateTime Created { get; private set; }
        public bool Enabled { get; private set; }
        public bool Locked { get; private set; }
        public string Email { get; private set; }
        public string MobileNumber { get; private set; }
        public string Displayname { get; private set; }
        public string AuthenticationData { get; private set; }
        public DateTime? LastSuccessfulAuthentication { get; private set; }
        public DateTime? LastFailedAuthentication { get; private set; }
        public string CanonicalName { get; private set; }
        public string DistinguishedName { get; private set; }

        /// <summary>
        /// Fixed UTC fallback used when the directory returns no creation time, so Created is never
        /// left at the type's default value.
        /// </summary>
        private static readonly DateTime DefaultCreatedDate = new DateTime(2000, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// Reads individual bits of an integer flag word; only the two bits named in AccountFlags
        /// are checked.
        /// </summary>
        private class UserAccountControlHelper
        {
            private enum AccountFlags
            {
                Disabled = 2,
                Locked = 16,
            }

            private readonly int _flags;

            public UserAccountControlHelper(int flags)
            {
                _flags = flags;
            }

            public bool Disabled { get { return ValueOf(AccountFlags.Disabled); } }
            public bool Locked { get { return ValueOf(AccountFlags.Locked); } }

            private bool ValueOf(AccountFlags flag)
            {
                // Masks one bit and treats any non-zero result as true; for example, flags 514
                // give 514 & 2 = 2, so Disabled is true, and 514 & 16 = 0, so Locked is false.
                return Convert.ToBoolean((_flags & (int)flag));
            }
        }

        /// <summary>
        /// Builds the DTO from a search result, where an attribute that was not returned is simply
        /// absent from the property collection.
        /// </summary>
        public AdUserDTO(SearchResult searchResult, AdUserStorageKeys userStorageKeys)
        {
            ResultPropertyCollection p = searchResult.Properties;
            // Attributes read with GetFirst are required here, and a missing one fails the whole
            // construction; GetFirstOrNull is used for the optional ones.
            SamAccountName = (string)p.GetFirst(userStorageKeys.SamAccountName);
            SamAccountType = (int?)p.GetFirstOrNull(userStorageKeys.SamAccountType);
            // The SID arrives as its binary form, and offset 0 tells the constructor to parse it
            // from the start of the array.
            SecurityIdentifier = new SecurityIdentifier((byte[])p.GetFirst(userStorageKeys.ObjectSid), 0);
            // ObjectGuid and Created are static members of AdUserStorageKeys, unlike the other
            // keys, which come from the instance passed in.
            UserGuid = new Guid((byte[])p.GetFirst(AdUserStorageKeys.ObjectGuid));
            CanonicalName = (string)p.GetFirstOrNull(userStorageKeys.CanonicalName);
            // A missing creation time falls back to the fixed default instead of leaving the value
            // null.
            Created = (DateTime?)p.GetFirstOrNull(AdUserStorageKeys.Created) ?? DefaultCreatedDate;

            var userAccountControl = new UserAccountControlHelper((int)p.GetFirst(userStorageKeys.UserAccountControl));

            Enabled = !userAccountControl.Disabled;
            Locked = userAccountControl.Locked;

            // Lockout may not appear in the stored flag word, so when it reads unlocked the
            // computed flag attribute, if present, decides Locked; a locked result is never turned
            // back to unlocked.
            if (!Locked)
            {
                var userAccountControlComputed = (int?)p.GetFirstOrNull(userStorageKeys.UserAccountControlComputed);
                if (userAccountControlComputed.HasValue)
                {
                    var helper = new UserAccountControlHelper(userAccountControlComputed.Value);
                    Locked = helper.Locked;
                }
            }

            Email = (string)p.GetFirstOrNull(userStorageKeys.Email);
            MobileNumber = (string)p.GetFirstOrNull(userStorageKeys.MobileNumber);
            Displayname = (string)p.GetFirstOrNull(userStorageKeys.Displayname);
            AuthenticationData = (string)p.GetFirstOrNull(userStorageKeys.AuthenticationData);
            LastSuccessfulAuthentication = (DateTime?)p.GetFirstOrNull(userStorageKeys.LastSuccessfulAuthentication);
            LastFailedAuthentication = (DateTime?)p.GetFirstOrNull(userStorageKeys.LastFailedAuthentication);
            // The distinguished name is read by its literal attribute name rather than through the
            // storage keys.
            DistinguishedName = (string)p.GetFirstOrNull("distinguishedName");
        }

        /// <summary>
        /// Builds the same DTO from a bound directory entry, where each property is read through
        /// its Value.
        /// </summary>
        public AdUserDTO(DirectoryEntry userDirectoryEntry, AdUserStorageKeys userStorageKeys)
        {
            PropertyCollection dirProperties = userDirectoryEntry.Properties;
            SamAccountName = (string)dirProperties[userStorageKeys.SamAccountName].Value;
            SamAccountType = (int?)dirProperties[userStorageKeys.SamAccountType].Value;
            SecurityIdentifier = new SecurityIdentifier((byte[])dirProperties[userStorageKeys.ObjectSid].Value, 0);
            // The entry supplies its own Guid directly, so no byte array needs converting here.
            UserGuid = userDirectoryEntry.Guid;
            Created = (DateTime?)dirProperties[AdUserStorageKeys.Created].Value ?? DefaultCreatedDate;

            var userAccountControl = new UserAccountControlHelper((int)dirProperties[userStorageKeys.UserAccountControl].Value);

            Enabled = !userAccountControl.Disabled;
            Locked = userAccountControl.Locked;

            if (!Locked)
            {
                // The computed attribute is loaded explicitly into the entry's property cache so
                // that the read below can see it.
                userDirectoryEntry.RefreshCache(new[] { userStorageKeys.UserAccountControlComputed });

                var userAccountControlComputed = (int?)dirProperties[userStorageKeys.UserAccountControlComputed].Value;

                if (userAccountControlComputed.HasValue)
                {
                    var helper = new UserAccountControlHelper(userAccountControlComputed.Value);
                    Locked = helper.Locked;
                }
            }

            Email = (string)dirProperties[userStorageKeys.Email].Value;
            MobileNumber = (string)dirProperties[userStorageKeys.MobileNumber].Value;
            // Displayname is read here as well when the DTO is built from a DirectoryEntry.
            Displayname = (string)dirProperties[userStorageKeys.Displayname].Value;
            AuthenticationData = (string)dirProperties[userStorageKeys.AuthenticationData].Value;
            LastSuccessfulAuthentication = (DateTime?)dirProperties[userStorageKeys.LastSuccessfulAuthentication].Value;
            LastFailedAuthentication = (DateTime?)dirProperties[userStorageKeys.LastFailedAuthentication].Value;
            DistinguishedName = (string)dirProperties["distinguishedName"].Value;
        }
    }


    public static class SearchResultExtensions
    {
        /// <summary>
        /// Returns the first value for the key, or null when the result holds no such attribute.
        /// </summary>
        public static object GetFirstOrNull(this ResultPropertyCollection properties, string key)
        {
            return properties.Contains(key) ? properties.GetFirst(key) : null;
        }

        /// <summary>
        /// Takes the first value only, so any further values of a multi-valued attribute are
        /// dropped.
        /// </summary>
        public static object GetFirst(this ResultPropertyCollection properties, string key)
        {
            return properties[key][0];
        }
    }
}
