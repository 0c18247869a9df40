/*
 * Summarizes users for a dashboard: total, 2FA-enabled, waiting to use the mobile app, incomplete
 * setup and locked counts. Each of the last three counts has a Some list of sample users, which
 * may be shorter than the count.
 */
using System.Collections.Generic;
using WELVALIA.Services.Interfaces.DTOs;

namespace WELVALIA.Services.Interfaces.ApiDTOs
{
    using System.Runtime.Serialization;
    using System.ComponentModel;

    [DataContract]
    public class UserStatistics
    {
        /// <summary>
        /// Plain ints, and nothing here checks the subset counts against Total.
        /// </summary>
        [DataMember]
        [Description("Total count of users.")]
        public int Total { get; set; }
        
        [DataMember]
        [Description("Count of users with 2FA (at least one authentication type) enabled.")]
        public int TwoFAEnabled { get; set; }

        [DataMember]
        [Description("Count of users for which the mobile application was sent, but the user has not logged in using the application yet.")]
        public int WaitingToUseApp { get; set; }

        [DataMember]
        [Description("Count of users with some issues in 2FA setup.")]
        public int SetupIncomplete { get; set; }

        /// <summary>
        /// The Some lists are truncated, so their length cannot stand in for SetupIncomplete,
        /// WaitingToUseApp or Locked.
        /// </summary>
        [DataMember]
        [Description("List of users from SetupIncomplete (if there are a lot of such users, only some of them are returned).")]
        public List<UserWithRealm> SomeSetupIncomplete { get; set; }

        [DataMember]
        [Description("List of users from WaitingToUseApp (if there are a lot of such users, only some of them are returned).")]
        public List<UserWithRealm> SomeWaitingToUseApp { get; set; }

        [DataMember]
        [Description("Count of users for which the 2FA logins are locked (because of too many failed attempts)")]
        public int Locked { get; set; }

        [DataMember]
        [Description("List of users from Locked (if there are a lot of such users, only some of them are returned).")]
        public List<UserWithRealm> SomeLocked { get; set; }
    }
}
