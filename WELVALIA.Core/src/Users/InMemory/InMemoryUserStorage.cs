/*
 * Keeps users in a process-local dictionary keyed by AD username, with every access serialized on
 * one lock. Users can be looked up by name or AD Guid, created with empty credentials, and visited
 * one by one with WithAlrilixUsers. CalculateCurrentUsage uses that iteration to count users per
 * credential type. Setting StopAlrilixUsersTask makes a running iteration stop before its next
 * user.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELVALIA.Core.Users;
using WELVALIA.Core.Users.Auditing;
using WELVALIA.Core.Users.AD;
using WELVALIA.Core.Users.Json;
using WELVALIA.Core.Users.Security;
using WELVALIA.Services.Interfaces;
using WELVALIA.Services.Interfaces.DTOs;
using WELVALIA.Utilities.Collections;
using NLog;



namespace WELVALIA.Core.Users.InMemory
{
    public class InMemoryUserStorage : IUserStorage
    {
        /// <summary>
        /// The key is user.AD.Username, so SaveUser overwrites any entry with the same name.
        /// </summary>
        private readonly Dictionary<string, WELVALIAUser> _users = new Dictionary<string, WELVALIAUser>();
        private readonly object _usersLock = new object();
        private volatile bool _stopUsersTask;


        public Option<WELVALIAUser> GetUser(string username)
        {
            lock (_usersLock)
            {
                return _users.GetOption(username);
            }
        }


        public Option<WELVALIAUser> GetUserByGuid(string userGuid)
        {
            lock (_usersLock)
            {
                // Linear scan; if several users share a Guid, the first in dictionary order is
                // returned.
                return Option.Create(_users.Values.FirstOrDefault(x => x.AD.Guid == userGuid));
            }
        }


        public void SaveUser(WELVALIAUser user)
        {
            lock (_usersLock)
            {
                _users[user.AD.Username] = user;
            }
        }

        public void CreateUser(string userName)
        {
            // The AD account is built from fixed literal values, so users created this way differ
            // only in their name.
            var adAccount = InMemoryADUserAccount.Create(userName, true, false, "2700000000", null, null);
            CreateUser(userName, adAccount);
        }

        public void CreateUser(string userName, IADUserAccount adAccount)
        {
            // New users start with all four credential flags off, none of the five credential
            // kinds and a zeroed audit.
            var enabledCredentials = new EnabledCredentials(false, false, false, false);
            var credentials = new Credentials(new None<SmsSecurityCredential>(), new None<SoftTokenSecurityCredential>(), new None<HardTokenSecurityCredential>(), new None<MrkSecurityCredential>(), new None<PushSecurityCredential>());
            var audit = new Audit(null, null, 0, 0, 0);
            var user = new WELVALIAUser(adAccount, enabledCredentials, credentials, audit, false, null);
            SaveUser(user);
        }


        public UsageInfo CalculateCurrentUsage()
        {
            var usageInfo = new UsageInfo { ActiveUsers = 0, SmsUsers = 0, AppUsers = 0, HardTokenUsers = 0 };
            // The usage object is passed as the context, so the lambda increments its counters
            // directly. A user with both SMS and hard tokens counts once in each, and soft token
            // plus push together count once as an app user. Every user counts as active.
            WithAlrilixUsers((user, actionContext) =>
            {
                if (user.EnabledCredentials.HardTokens)
                {
                    actionContext.HardTokenUsers++;
                }
                if (user.EnabledCredentials.SmsOtps)
                {
                    actionContext.SmsUsers++;
                }
                if (user.EnabledCredentials.SoftTokens || user.EnabledCredentials.SoftTokensPush)
                {
                    actionContext.AppUsers++;
                }
                actionContext.ActiveUsers++;
            }, usageInfo);
            return usageInfo;
        }
        
        
        
        
        //Do nothing
        public void InvalidateCached(string username)
        {
        }


        //Run an action on each registered user.
        public bool WithAlrilixUsers<T>(Action<WELVALIAUser, T> action, T actionContext)
        {
            // Monitor locks are re-entrant, so an action that calls SaveUser or GetUser on this
            // storage does not block its own thread. Other threads wait until the whole iteration
            // ends.
            lock (_usersLock)
            {

                bool usersTaskInterrupted = false;

                // Iterating over a copy of the keys lets the action replace entries through
                // SaveUser without breaking the enumeration.
                foreach (string key in _users.Keys.ToArray())
                {
                    WELVALIAUser user = this._users[key];
                    // The flag is checked before each user, so once it is set no further action
                    // starts. Nothing here resets it, so later iterations stop at once until a
                    // caller clears it.
                    if (this.StopAlrilixUsersTask)
                    {
                        usersTaskInterrupted = true;
                        break;
                    }
                    action(user, actionContext);

                }
                return usersTaskInterrupted;
            }
        }


        /// <summary>
        /// Backed by a volatile field so a value set on another thread is seen by the loop, which
        /// runs under a lock the setter does not take.
        /// </summary>
        public bool StopAlrilixUsersTask
        {
            get
            {
                return _stopUsersTask;
            }
            set
            {
                _stopUsersTask = value;
            }
        }
    }
}
