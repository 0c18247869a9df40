using WELVALIA.Core.Users.AD;
using WELVALIA.Utilities.Network;
using System;
using System.DirectoryServices;
using System.DirectoryServices.AccountManagement;
using System.Linq;

namespace WELVALIA.Core.Users.Json
{
    /// <summary>
    /// Account used in InMemoryUser
    /// </summary>
    public class InMemoryADUserAccount : IADUserAccount
    {
        /// <summary>
        /// Name of this user
        /// </summary>
        public string Username { get; set; }

        /// <summary>
        /// Guid of this user mock
        /// </summary>
        public string Guid { get; set; }

        /// <summary>
        /// True if this user account is enabled
        /// </summary>
        public bool AccountEnabled { get; set; }

        /// <summary>
        /// True if this user account is locked
        /// </summary>
        public bool AccountLocked { get; set; }

        /// <summary>
        /// Email of this current user as in DS
        /// </summary>
        public string Email { get; set; }

        /// <summary>
        /// Displayname of this current user as in DS
        /// </summary>
        public string Displayname { get; set; }

        /// <summary>
        /// Phonenumber of the current user as in DS
        /// </summary>
        public string PhoneNumber { get; set; }

        /// <summary>
        /// Distinguished name of the user as in DS
        /// </summary>
        public string DistinguishedName { get; set; }

        /// <summary>
        /// Locks this account
        /// </summary>
        public void LockAccount()
        {
            // Only sets the flag on this object; nothing is written back to a directory.
            this.AccountLocked = true;
        }

        /// <summary>
        /// Create with data
        /// </summary>
        /// <param name="username"></param>
        /// <param name="enabled"></param>
        /// <param name="locked"></param>
        /// <param name="syncPhoneNumber"></param>
        /// <param name="syncEmail"></param>
        /// <param name="syncDisplayname"></param>
        /// <param name="distinguishedName"></param>
        /// <returns></returns>
        public static InMemoryADUserAccount Create(string username, bool enabled, bool locked, string syncPhoneNumber, string syncEmail, string syncDisplayname, string distinguishedName)
        {
            // Each call generates a new random Guid, so two accounts made from the same arguments
            // never share one.
            return new InMemoryADUserAccount
            {
                Username = username,
                Guid = System.Guid.NewGuid().ToString(),
                AccountEnabled = enabled,
                AccountLocked = locked,
                PhoneNumber = syncPhoneNumber,
                Email = syncEmail,
                Displayname = syncDisplayname,
                DistinguishedName = distinguishedName
            };
        }

        /// <summary>
        /// Create from userdata object
        /// </summary>
        /// <param name="user"></param>
        /// <returns></returns>
        public static InMemoryADUserAccount Create(WELVALIAUser user)
        {
            // Copies the directory fields of an existing user, keeping its Guid; user and user.AD
            // must not be null.
            return new InMemoryADUserAccount
            {
                Username = user.AD.Username,
                Guid = user.AD.Guid,
                AccountEnabled = user.AD.AccountEnabled,
                AccountLocked = user.AD.AccountLocked,
                PhoneNumber = user.AD.PhoneNumber,
                Displayname = user.AD.Displayname,
                Email = user.AD.Email,
                DistinguishedName = user.AD.DistinguishedName
            };
        }
    }
}
