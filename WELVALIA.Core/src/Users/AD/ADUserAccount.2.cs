/*
 * Builds a read-only snapshot of a user from an Active Directory entry, read once in the
 * constructor. It takes the account name, the enabled and locked flags from bits of
 * userAccountControl, mail and mobile, and the last successful and failed sign-in dates from two
 * custom attributes. Every property has a private setter, so nothing changes after construction.
 */
using System;
using System.DirectoryServices;
using WELVALIA.Utilities.Logging;
using NLog;

namespace WELVALIA.Core.Users.AD
{
    public class ADUserAccount : IADUserAccount
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public string Username { get; private set; }
        public bool AccountEnabled { get; private set; }
        public bool AccountLocked { get; private set; }
        public string Email { get; private set; }
        public string PhoneNumber { get; private set; }
        public DateTime? LastSuccessfulAuthentication { get; private set; }
        public DateTime? LastFailedAuthentication { get; private set; }

        public ADUserAccount(DirectoryEntry userEntry)
        {
            Logger.Trace("Creating ADUserAccount from Active Directory.");
            // The entry must carry userAccountControl, because unboxing a null value to int
            // throws.
            var uac = (int)userEntry.Properties["userAccountControl"].Value;
            Username = (string)userEntry.Properties["sAMAccountName"].Value;
            // When bit 0x2 is set the account is disabled, so AccountEnabled is its negation. For
            // example, uac 514 (0x202) has that bit set, which gives AccountEnabled false.
            AccountEnabled = !Convert.ToBoolean(uac & 0x00000002);     // !ADS_UF_ACCOUNTDISABLE
            // Any non-zero result counts as true. For example, 0x210 has bit 0x10 set, which gives
            // AccountLocked true.
            AccountLocked = Convert.ToBoolean(uac & 0x00000010);       // ADS_UF_LOCKOUT;
            Email = (string)userEntry.Properties["mail"].Value;
            PhoneNumber = (string)userEntry.Properties["mobile"].Value;
            Logger.Trace("Reading the AD attributes for last failed and last successful authentication dates.");
            // A missing attribute gives null. Otherwise the value's string form is parsed with
            // DateTime.Parse using the current culture.
            LastFailedAuthentication = userEntry.Properties["alrilixLastFailedAuthentication"].Value == null ? (DateTime?)null : DateTime.Parse(userEntry.Properties["alrilixLastFailedAuthentication"].Value.ToString());
            LastSuccessfulAuthentication = userEntry.Properties["alrilixLastSuccessfulAuthentication"].Value == null ? (DateTime?)null : DateTime.Parse(userEntry.Properties["alrilixLastSuccessfulAuthentication"].Value.ToString());
            Logger.Debug("Last success: {0}, Last Failure {1}", LastSuccessfulAuthentication, LastFailedAuthentication);
            Logger.Debug("Username: {0}, Email: {1}, Locked: {2}, Enabled {3}", Username, Email, AccountLocked, AccountEnabled);
        }
    }
}
