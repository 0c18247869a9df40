/*
 * Stores each user's data profile and AD account together in one JSON file, as a dictionary keyed
 * by username. Every read and write goes to the file; nothing is cached between calls. File access
 * is serialized by _lock. Lookups by username create and save a fresh profile when none exists. A
 * user is rebuilt into a WELVALIAUser by combining the stored data object with the AD settings,
 * which InflateUser loads with a second read of the file. WithAlrilixUsers walks all users under
 * the lock and can be cut short through StopAlrilixUsersTask.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using WELVALIA.Core.Users.AD;
using WELVALIA.Core.Users.Auditing;
using WELVALIA.Core.Users.Security;
using WELVALIA.Services.Interfaces.DTOs;
using WELVALIA.Utilities.Collections;
using Newtonsoft.Json;
using NLog;

namespace WELVALIA.Core.Users.Json
{
    public class JsonFileUserStorage : IUserStorage
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private readonly string _filename;
        /// <summary>
        /// Guards the read-modify-write of the whole file, so two saves cannot interleave and lose
        /// each other's changes within this instance.
        /// </summary>
        private readonly Object _lock = new Object();
        /// <summary>
        /// Volatile, so a stop request set from another thread is seen by the WithAlrilixUsers loop
        /// already running.
        /// </summary>
        private volatile bool _stopUsersTask = false;

        public JsonFileUserStorage(string filename)
        {
            // Resolved once against the current directory, so a later change of working directory
            // does not move the file.
            _filename = Path.GetFullPath(filename);

            Logger.Debug("JsonFileUserStorage instantiated using file \"{0}\".", _filename);

            if (!File.Exists(_filename))
            {
                Logger.Debug("Settings file does not exist. Attempting to create a new one.");
                // Close releases the handle at once, so later ReadAllText and WriteAllText calls
                // can open the empty file.
                File.Create(_filename).Close();
            }
        }

        public Option<WELVALIAUser> GetUser(string username)
        {
            Logger.Debug("Retrieving the user object for user \"{0}\"", username);

            // GetUserDataObject saves a new profile for an unknown name, so a lookup here can
            // write to the file.
            return GetUserDataObject(username).FlatMap(u => InflateUser(u, username));
        }

        public Option<WELVALIAUser> GetUserByGuid(string userGuid)
        {
            Logger.Debug("Retrieving the user object for user with GUID \"{0}\"", userGuid);

            Dictionary<string, JsonUserAndADAccount> users;
            lock (_lock)
            {
                users = LoadUsers();
            }

            // Filtering runs outside the lock on the loaded snapshot. Entries without an AD
            // account are skipped, and the first GUID match wins.
            return users.Where(x => x.Value.ADUser != null && x.Value.ADUser.Guid == userGuid).Select(x => x.Value).HeadOption()
                .FlatMap(u => InflateUser(u.DataObject, u.ADUser.Username));
        }

        private Option<WELVALIAUser> InflateUser(JsonUserDataStorageObject userDataObject, string username)
        {
            // A user is built only when AD settings are found for the name. Lifetime counters come
            // from the data object, while last success and failure times come from the AD account.
            return GetADSettings(username).Map(adSettings =>
            {
                var credentials = new Credentials(userDataObject.SmsSecurityCredential, userDataObject.SoftTokenSecurityCredential.ToSoftTokenCredential(), 
                    userDataObject.HardTokenSecurityCredential, userDataObject.MrkSecurityCredential, userDataObject.PushSecurityCredential);
                var enabledCredentials = new EnabledCredentials(userDataObject.SmsEnabled, userDataObject.SoftTokensEnabled, userDataObject.HardTokensEnabled, 
                    userDataObject.SoftTokensPushEnabled);
                var audit = new Audit(
                    adSettings.LastSuccessfulAuthentication,
                    adSettings.LastFailedAuthentication,
                    userDataObject.LifetimeSuccesses,
                    userDataObject.LifetimeFailures,
                    userDataObject.UnsuccessfulAttempts);
                var twoFactorLock = userDataObject.TwoFactorAuthIsLocked;

                return new WELVALIAUser(adSettings, enabledCredentials, credentials, audit, twoFactorLock, userDataObject.InternalPhoneNumber);
            });
        }

        public void SaveUser(WELVALIAUser user)
        {
            Logger.Debug("Saving the user object for user \"{0}\"", user.AD.Username);

            // Only the data part is written; the stored AD account for an existing user is kept as
            // it is.
            SaveUserDataObject(user.AD.Username, new JsonUserDataStorageObject(user));
        }

        public UsageInfo CalculateCurrentUsage()
        {
            var defaultUsageInfo = new UsageInfo()
            {
                ActiveUsers = 0,
                SmsUsers = 0,
                AppUsers = 0
            };

            // Counts build up in defaultUsageInfo through the context argument. Users whose AD
            // settings are not found are not counted. For example, one SMS-only user plus one
            // push-only user gives ActiveUsers 2, SmsUsers 1 and AppUsers 1. A user with SMS and
            // soft tokens counts once in each of the three totals.
            WithAlrilixUsers((user, actionContext) =>
            {
                if (user.EnabledCredentials.SmsOtps)
                    actionContext.SmsUsers++;

                if (user.EnabledCredentials.SoftTokens || user.EnabledCredentials.SoftTokensPush)
                    actionContext.AppUsers++;

                actionContext.ActiveUsers++;

            }, defaultUsageInfo);

            return defaultUsageInfo;
        }

        /// <summary>
        /// Nothing is cached, since each read loads the file again.
        /// </summary>
        public void InvalidateCached(string username) { }

        /// <summary>
        /// Holds _lock for the whole pass, including each callback. Returns true when
        /// StopAlrilixUsersTask cut the pass short. The flag is never reset here, so it stops every
        /// later pass until cleared.
        /// </summary>
        public bool WithAlrilixUsers<T>(Action<WELVALIAUser, T> action, T actionContext)
        {
            bool stoppedEarly = false;
            lock (_lock)
            {
                foreach (var user in LoadUsers())
                {
                    if (StopAlrilixUsersTask)
                    {
                        stoppedEarly = true;
                        break;
                    }

                    // InflateUser reads the whole file again for each user, inside the lock held
                    // for the pass.
                    var inflatedUser = InflateUser(user.Value.DataObject, user.Key);
                    if (inflatedUser.HasValue)
                        action(inflatedUser.Value, actionContext);
                }
            }

            return stoppedEarly;
        }

        public bool StopAlrilixUsersTask
        {
            get { return _stopUsersTask; }
            // Setting it true ends a running pass before its next user is inflated.
            set { _stopUsersTask = value; }
        }

        public Option<JsonUserDataStorageObject> GetUserDataObject(string username)
        {
            Logger.Debug("Retrieving data profile for user \"{0}\"", username);

            lock (_lock)
            {
                // Monitor locks are re-entrant, so CreateNewUser can save through
                // SaveUserDataObject while this lock is held.
                return Option.Create(LoadUsers().Where(x => x.Key == username).Select(x => x.Value.DataObject).HeadOption()
                    .GetOrElse(() => CreateNewUser(username)));
            }
        }

        public void SaveUserDataObject(string username, JsonUserDataStorageObject user)
        {
            // Both an empty username and a null profile are rejected before the file is touched.
            if (String.IsNullOrEmpty(username) || user == null)
                throw new ArgumentNullException();

            Logger.Debug("Updating user data profile for user \"{0}\"", username);

            lock (_lock)
            {
                var users = LoadUsers();
                if (users.ContainsKey(username))
                    users[username].DataObject = user;
                else
                    users[username] = new JsonUserAndADAccount(user, InMemoryADUserAccount.Create(username, true, false, null, null, null, null));

                SaveUsers(users);
            }
        }

        public Option<IADUserAccount> GetADSettings(string username)
        {
            Logger.Debug("Retrieving AD profile for user \"{0}\"", username);

            Dictionary<string, JsonUserAndADAccount> users;
            lock (_lock)
            {
                users = LoadUsers();
            }
            // The name is matched exactly and case-sensitively against the dictionary keys.
            return Option.Create<IADUserAccount>(users.Where(x => x.Key == username).Select(x => x.Value.ADUser).HeadOption()
                .GetOrElse(() => (InMemoryADUserAccount) null));
        }

        private Dictionary<string, JsonUserAndADAccount> LoadUsers()
        {
            Logger.Debug("Loading user data profile database from file located at {0}", _filename);

            // The GetOrElse fallback supplies an empty dictionary when deserialization yields
            // nothing, as with the empty file the constructor creates.
            return Option.Create(JsonConvert.DeserializeObject<Dictionary<string, JsonUserAndADAccount>>(File.ReadAllText(_filename)))
                .GetOrElse(() => new Dictionary<string, JsonUserAndADAccount>());
        }

        private void SaveUsers(Dictionary<string, JsonUserAndADAccount> users)
        {
            Logger.Debug("Saving user data profile to file located at {0}", _filename);

            // The whole file is overwritten with every entry on each save.
            File.WriteAllText(_filename, JsonConvert.SerializeObject(users, Formatting.Indented));
        }

        private JsonUserDataStorageObject CreateNewUser(string username)
        {
            Logger.Debug("User account does not exist. Operating in local mode, " +
                "so creating an account for this username");

            var newUser = new JsonUserDataStorageObject();

            SaveUserDataObject(username, newUser);

            return newUser;
        }

        public void SaveADSettings(string username, InMemoryADUserAccount settings)
        {
            if (String.IsNullOrEmpty(username) || settings == null)
                throw new ArgumentNullException();

            Logger.Debug("Updating AD data profile for user \"{0}\"", username);

            lock(_lock)
            {
                var users = LoadUsers();
                // Settings for a name with no stored entry are not added, though the file is still
                // rewritten.
                if (users.ContainsKey(username))
                    users[username].ADUser = settings;

                SaveUsers(users);
            }
        }
    }
}
