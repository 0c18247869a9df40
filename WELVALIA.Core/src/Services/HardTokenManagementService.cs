/*
 * Manages one-time-password hard tokens: it reads them as DTOs, deletes them, assigns them to and
 * revokes them from users, resynchronizes them and imports them from PSKC data. An assignment is
 * stored on two sides, as the token's AssignedUserGuid and as the user's hard token credential, so
 * assign and revoke update both. The write operations take ObjectsLocking locks, taking the user
 * lock before the token lock wherever both are held. The list methods pair GUID-sorted tokens with
 * users in one forward walk and map them with MapHardTokenEx, while single reads and imports use
 * MapHardToken, which looks each user up by GUID. Most public methods log failures, rethrow a
 * WelvaliaException unchanged and wrap any other exception in a WelvaliaException that carries
 * only a message.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using NLog;
using WELVALIA.Core.Authentication;
using WELVALIA.Core.HardTokens;
using WELVALIA.Core.HardTokens.Import;
using WELVALIA.Core.Locking;
using WELVALIA.Core.Notifications;
using WELVALIA.Core.Realms;
using WELVALIA.Core.Storage;
using WELVALIA.Core.Users;
using WELVALIA.Core.Users.Security;
using WELVALIA.Core.Licensing;
using WELVALIA.Services.Interfaces.DTOs;
using WELVALIA.Services.Interfaces.Exceptions;
using WELVALIA.Services.Interfaces.Services;
using WELVALIA.Utilities;
using WELVALIA.Utilities.Collections;
using WELVALIA.Utilities.Realms;
using RealmKey = WELVALIA.Utilities.Realms.RealmKey;

namespace WELVALIA.Core.Services
{
    public class HardTokenManagementService
        : IHardTokenManagementService
    {
        #region -- Fields --

        /// <summary>
        /// Each method calls Get() on this provider for a storage container. Several methods call
        /// Get() again inside a lock instead of reusing the container they fetched earlier.
        /// </summary>
        private readonly IStorageProvider _storage;
        /// <summary>
        /// Built in the constructor from the licensing and notification services. Only
        /// AssignHardToken consults it, and it does so before taking any lock.
        /// </summary>
        private readonly LicenseEnforcer _licenseEnforcer;
        /// <summary>
        /// Created once per service instance. ResynchronizeHardToken uses it to compute the new
        /// token state from two codes.
        /// </summary>
        private readonly HardTokenResynchronizer _resynchronizer;

        /// <summary>
        /// One static logger shared by every instance of this service.
        /// </summary>
        private static readonly NLog.Logger Logger = LogManager.GetCurrentClassLogger();

        #endregion -- Fields --

        #region -- Constructors --

        /// <summary>
        /// The licensing and notification services are not kept as fields; they only go into the
        /// license enforcer.
        /// </summary>
        public HardTokenManagementService(
            IStorageProvider storage,
            ILicensingService licensingService,
            INotificationManager notificationManager
        )
        {
            _storage = storage;
            _licenseEnforcer = new LicenseEnforcer(licensingService, notificationManager);
            _resynchronizer = new HardTokenResynchronizer();
        }

        #endregion -- Constructors --

        #region -- IHardTokenManagementService --

        /// <summary>
        /// Loads one token by serial number and maps it with MapHardToken, which resolves the
        /// assigned user by GUID. No token lock is taken, so the result reflects whatever storage
        /// holds at the moment of the read.
        /// </summary>
        public HardToken GetHardToken(string hardTokenSerialNumber)
        {
            Logger.Debug("Getting hard token with serial number '{0}'.", hardTokenSerialNumber);
            try
            {
                var container = _storage.Get();
                var storage = container.hardTokenStorage;

                // A serial number that is not in storage makes GetOrElseThrow raise
                // WelvaliaHardTokenNotFoundException, and the caller receives that exception
                // rather than a wrapped one.
                var prt = storage.GetHardToken(hardTokenSerialNumber).GetOrElseThrow<WelvaliaHardTokenNotFoundException>();
                return MapHardToken(prt);
            }
            catch (WelvaliaException e)
            {
                Logger.Error(
                    e,
                    "Error while getting hard token '{0}'.",
                    (hardTokenSerialNumber ?? "NULL")
                );
                throw;
            }
            catch (Exception e)
            {
                var newMessage = String.Format(
                    "Unknown error while getting hard token '{0}'.",
                    (hardTokenSerialNumber ?? "NULL")
                );
                Logger.Error(
                    e,
                    newMessage
                );
                // The original exception reaches only the log. The new WelvaliaException carries
                // the message but no inner exception.
                throw new WelvaliaException(newMessage);
            }
        }

        /// <summary>
        /// Mapper used by the list methods. The caller resolves the user and passes it in, the
        /// realm is looked up in a preloaded list, and storage is read only as a fallback. When the
        /// user or realm is missing, AssignedUserGuid is still copied but the user name and realm
        /// fields stay unset.
        /// </summary>
        private HardToken MapHardTokenEx(HardTokenData hardToken, SimpleUser user = null, StorageContainer container = null, List<Realm> realms = null)
        {
            Logger.Trace("Mapping hard token: {0}", hardToken.SerialNumber);

            HardToken retVal = null;

            // Only HOTP and TOTP data are mapped. Any other HardTokenData type leaves retVal null
            // and reaches the throw below.
            if (hardToken is HOTPHardTokenData) { retVal = new HOTPHardToken(); }
            if (hardToken is TOTPHardTokenData) { retVal = new TOTPHardToken(); }

            if (retVal == null)
            {
                Logger.Debug("Hard token data with type '{0}' is not supported", hardToken.GetType().FullName);
                // InvalidOperationException is not a WelvaliaException. The list methods therefore
                // turn it into their generic unknown-error WelvaliaException, and the whole list
                // fails rather than just this token.
                throw new InvalidOperationException(string.Format("Hard token data with type '{0}' is not supported", hardToken.GetType().FullName));
            }

            retVal.SerialNumber = hardToken.SerialNumber;
            retVal.AssignedUserGuid = hardToken.AssignedUserGuid;
            if (hardToken.AssignedUserGuid == null)
            {
                Logger.Trace("Not assigned to any user");
            }
            else
            {
                if (user != null)
                {
                    Logger.Trace("Assigned to user: {0}", user.Name);
                    // The user record stores its realm as text, so the text is parsed into a key
                    // before it is compared with the preloaded realms.
                    var realmKey = RealmKey.FromText(user.Realm);

                    // When no realm list is passed, the in-memory search is skipped and the realm
                    // comes from storage below.
                    var realm = 
                        realms == null
                        ? null
                        : realms.Find(r => { return r.Key == realmKey; });

                    if (realm == null)
                    {
                        // The container is fetched only when the realm is missing from the list.
                        // Because the parameter is a local copy, a container fetched here is not
                        // reused for later tokens.
                        if (container == null)
                        {
                            container = _storage.Get();
                        }

                        realm = container.realmStorage.LoadRealm(realmKey, false);
                    }


                    // If the realm cannot be found even in storage, the token keeps its GUID but
                    // gets no display name, user name or realm.
                    if (realm == null)
                    {
                        Logger.Trace("The realm '{0}' of the user '{1}' does not exist", realmKey.Text, user.Name);
                    }
                    else
                    {
                        // Display name example: a user named "user1" in a realm whose FullName is
                        // "EXAMPLE" gives "user1 (EXAMPLE)".
                        retVal.AssignedUserName = String.Format("{0} ({1})", user.Name, realm.ToUserRealm().FullName);
                        retVal.AssignedUser_Name = user.Name;
                        retVal.AssignedUser_Realm = realm.ToUserRealm();
                    }
                }
                else
                {
                    Logger.Trace("User not found");
                }
            }
            retVal.Manufacturer = hardToken.Manufacturer;
            retVal.Issuer = hardToken.Issuer;
            // Both dates are clamped into the default PSKC date window by FixDateForWcf before
            // they are returned.
            retVal.StartDate = FixDateForWcf(hardToken.StartDate);
            retVal.ExpiryDate = FixDateForWcf(hardToken.ExpiryDate);
            return retVal;
        }

        /// <summary>
        /// Loads every token, the simple user list and all realms in one container fetch. Each
        /// token is then paired with its user in one forward walk, which avoids a storage lookup
        /// per token. No locks are taken, so the list is a snapshot that concurrent assign or
        /// revoke calls may already have changed.
        /// </summary>
        public IList<HardToken> GetHardTokens()
        {
            Logger.Trace("Getting all hard tokens.");
            try
            {
                var container = _storage.Get();
                var storage = container.hardTokenStorage;

                var hardTokens = storage.GetHardTokens();
                var users = container.userStorage.GetSimpleUserList(true);
                var realms = container.realmStorage.GetRealms(false).ToList();

                // The default string ordering puts null GUIDs first, so unassigned tokens come at
                // the start and leave userIter at 0. Tokens that share a GUID end up next to each
                // other.
                var sortedHardTokens = hardTokens.OrderBy(o => o.AssignedUserGuid).ToList();
                
                // userIter only ever moves forward. Matches are found only if the user list is
                // ordered by Guid the same way the tokens are. Example: tokens A, B, B and users
                // A, C. A matches at 0. For B, the loop moves past A and stops at C because B
                // sorts before C, so both B tokens are mapped with no user.
                var userIter = 0;

                var retVal = new List<HardToken>();

                foreach (var hardToken in sortedHardTokens)
                {
                    var assignedUserGuid = hardToken.AssignedUserGuid;

                    if (assignedUserGuid == null)
                    {
                        retVal.Add(
                            MapHardTokenEx(hardToken)
                        );

                        continue;
                    }

                    // The loop skips users whose GUID sorts before the token's GUID. It stops at
                    // the first user whose GUID is equal or greater, or at the end of the list.
                    while (
                        userIter < users.Count && assignedUserGuid.CompareTo(users[userIter].Guid) > 0
                    )
                    {
                        ++userIter;
                    }

                    // A match needs exact string equality. The iterator does not advance on a
                    // match, so several tokens with the same GUID all pair with the same user. A
                    // token whose user is missing is mapped without a user but keeps its GUID.
                    if (userIter < users.Count && assignedUserGuid == users[userIter].Guid)
                    {
                        retVal.Add(
                            MapHardTokenEx(hardToken, users[userIter], container, realms)
                        );
                    }
                    else
                    {
                        retVal.Add(
                            MapHardTokenEx(hardToken)
                        );
                    }
                }
                
                return retVal;
            }
            catch (WelvaliaException e)
            {
                Logger.Error(
                    e,
                    "Error while getting all hard tokens."
                );
                // A WelvaliaException, for example one raised by a storage call, keeps its own
                // type and message for the caller.
                throw;
            }
            catch (Exception e)
            {
                Logger.Error(
                    e,
                    "Unknown error while getting all hard token."
                );
                throw new WelvaliaException("Unknown error while getting all hard tokens.");
            }
        }

        /// <summary>
        /// Works like GetHardTokens, but over the tokens that storage reports as available. It also
        /// keeps only tokens whose DateWindowValid() returns true, and it drops the rest before any
        /// users are paired.
        /// </summary>
        public IList<HardToken> GetAvailableHardTokens()
        {
            Logger.Trace("Getting all available hard tokens.");
            try
            {
                var container = _storage.Get();
                var storage = container.hardTokenStorage;

                var hardTokens = storage.GetAvailableHardTokens().Where(x =>x.DateWindowValid()).ToList();
                var users = container.userStorage.GetSimpleUserList(true);
                var realms = container.realmStorage.GetRealms(false).ToList();

                // The sort and the forward walk below follow the same rules as in GetHardTokens.
                // Unassigned tokens come first, and each user match needs an exact GUID match in a
                // user list with the same order.
                var sortedHardTokens = hardTokens.OrderBy(o => o.AssignedUserGuid).ToList();

                int userIter = 0;

                var retVal = new List<HardToken>();

                foreach (var hardToken in sortedHardTokens)
                {
                    var assignedUserGuid = hardToken.AssignedUserGuid;

                    if (assignedUserGuid == null)
                    {
                        retVal.Add(
                            MapHardTokenEx(hardToken)
                        );

                        continue;
                    }

                    while (
                        userIter < users.Count && assignedUserGuid.CompareTo(users[userIter].Guid) > 0
                    )
                    {
                        ++userIter;
                    }

                    // When no user matches, the token is mapped as if unassigned, except that its
                    // AssignedUserGuid is still copied into the DTO.
                    if (userIter < users.Count && assignedUserGuid == users[userIter].Guid)
                    {
                        retVal.Add(
                            MapHardTokenEx(hardToken, users[userIter], container, realms)
                        );
                    }
                    else
                    {
                        retVal.Add(
                            MapHardTokenEx(hardToken)
                        );
                    }
                }
    
                return retVal;
            }
            catch (WelvaliaException e)
            {
                Logger.Error(
                    e,
                    "Error while getting available hard tokens."
                );
                throw;
            }
            catch (Exception e)
            {
                Logger.Error(
                    e,
                    "Unknown error while getting available hard tokens."
                );
                // Both the log entry and the wrapping WelvaliaException use the generic text, so
                // the cause is only in the log.
                throw new WelvaliaException("Unknown error while getting available hard tokens.");
            }
        }

        /// <summary>
        /// Deletes a token. If it is assigned, it is revoked first through the same path as
        /// RevokeHardToken. The deletion itself happens under the token lock, after a second check
        /// shows that the token is no longer assigned.
        /// </summary>
        public void DeleteHardToken(string hardTokenSerialNumber)
        {
            Logger.Trace("Deleting hard token '{0}'.", hardTokenSerialNumber);
            try
            {
                // This first read happens without the token lock. It only decides whether to
                // revoke; the real check is repeated under the lock below. An unknown serial
                // throws WelvaliaHardTokenNotFoundException, which is logged and rethrown as is.
                var isAssigned =
                    _storage.Get().hardTokenStorage
                        .GetHardToken(hardTokenSerialNumber)
                        .GetOrElseThrow<WelvaliaHardTokenNotFoundException>()
                        .AssignedUserGuid != null;

                // RevokeHardToken_Internal clears both the token's GUID and the user's credential.
                // It takes and releases its own locks, so no lock is held by this method while it
                // runs.
                if (isAssigned)
                {
                    Logger.Info("Hard token is still assigned, revoking it first: {0}", hardTokenSerialNumber);

                    //first revoke it
                    RevokeHardToken_Internal(hardTokenSerialNumber);
                }

                // The token lock is taken only after the revoke has returned. Another call can
                // therefore act on the token in between, which is why the state is read again
                // inside the lock.
                using (ObjectsLocking.LockHardToken(hardTokenSerialNumber))
                {
                    var container = _storage.Get();
                    var storage = container.hardTokenStorage;

                    // now load the token again and make sure it is not assigned
                    var isStillNotAssigned =
                        storage
                            .GetHardToken(hardTokenSerialNumber)
                            .Value
                            .AssignedUserGuid != null; ;

                    // The flag is true when the token still carries a user GUID, for example
                    // because it was assigned again after the revoke. The plain Exception then
                    // ends as the generic unknown-error WelvaliaException, and nothing is deleted.
                    if (isStillNotAssigned)
                    {
                        throw new Exception("Hard token still assigned");
                    }

                    var oldToken = hardTokenSerialNumber;
                    storage.DeleteHardToken(hardTokenSerialNumber);

                    Logger.Info("The hard token '{0}' successfully deleted.", oldToken);

                    // The audit entry records only the serial number. No user data is attached,
                    // even when a revoke ran first.
                    AuditLog.AuditEvent(AuditEvent.DeleteHardToken, oldToken, System.Diagnostics.EventLogEntryType.SuccessAudit);
                }
            }
            catch (WelvaliaHardTokenNotFoundException)
            {
                // A missing token is logged without the exception object and rethrown, so the
                // caller sees the not-found type rather than a wrapped error.
                Logger.Error("Hard token '{0}' cannot be loaded; unable to delete", hardTokenSerialNumber);
                throw;
            }
            catch (WelvaliaException e)
            {
                Logger.Error(
                    e,
                    "Error while attempting to delete hard token '{0}'.",
                    (hardTokenSerialNumber ?? "NULL")
                );
                throw;
            }
            catch (Exception e)
            {
                var newMessage = String.Format(
                    "Unknown error while attempting to delete hard token '{0}'.",
                    (hardTokenSerialNumber ?? "NULL")
                );
                Logger.Error(
                    e,
                    newMessage
                );
                throw new WelvaliaException(newMessage);
            }
        }

        /// <summary>
        /// Tokens are deleted one at a time in list order. The first failure stops the loop:
        /// earlier deletions stay and later serial numbers are not attempted. A null list throws
        /// from the foreach before anything is deleted.
        /// </summary>
        public void DeleteHardTokens(List<string> hardTokenSerialNumbers)
        {
            foreach (var t in hardTokenSerialNumbers)
            {
                DeleteHardToken(t);
            }
        }

        /// <summary>
        /// Links a token to a user on both sides. The license check comes first, then the user lock
        /// and, nested inside it, the token lock. Both lookups and all checks run under both locks.
        /// A user can hold only one token, and a token only one user.
        /// </summary>
        public void AssignHardToken(string hardTokenSerialNumber, UserRealm realm, string username)
        {
            // The realm with its defaults filled in is used for the lock key, for the user lookup
            // and for every log message.
            realm = RealmUtils.AddRealmDefaults(realm);

            Logger.Info(
                "Assigning hard token '{0}' to user '{1}'.",
                hardTokenSerialNumber,
                LogStrings.UserAndRealm(username, realm)
            );

            // Any exception from the license check leaves this method before any lock or read. It
            // escapes without this method's error logging or wrapping.
            _licenseEnforcer.AssertLicenseAllowsUserManagement();

            var container = _storage.Get();
            var userStorage = container.userStorage;

            using (var _userLocking = ObjectsLocking.LockUser(username, realm.ExtractRealmKey()))
            {
                using (var _hardTokenLocking = ObjectsLocking.LockHardToken(hardTokenSerialNumber))
                {
                    // Both lookups run under the locks but before the try block. A missing user or
                    // token therefore propagates without the error log below.
                    var user =
                        userStorage.GetUser(realm.ExtractRealmKey(), username)
                            .GetOrElseThrow<WelvaliaUserNotFoundException>();

                    var hardToken =
                        _storage.Get().hardTokenStorage
                            .GetHardToken(hardTokenSerialNumber)
                            .GetOrElseThrow<WelvaliaHardTokenNotFoundException>();

                    var userAndRealm = LogStrings.UserAndRealm(username, realm);
                    try
                    {
                        // The serial number the user's credential currently points at, or null
                        // when the user has no hard token credential.
                        string oldHardTokenSerialNumber = null;
                        if (user.Credentials.HardToken.HasValue)
                        {
                            oldHardTokenSerialNumber = user.Credentials.HardToken.Value.HardTokenSerialNumber;
                        }

                        // Idempotent case: both sides already agree. Example: the token has GUID
                        // G, the user's AD GUID is G and the user's credential names the same
                        // serial. The method returns with no write and no audit entry.
                        var isTargetAlreadyAssigned =
                            hardToken.AssignedUserGuid == user.AD.Guid &&
                            hardToken.SerialNumber == oldHardTokenSerialNumber;

                        if (isTargetAlreadyAssigned)
                        {
                            Logger.Warn(
                                "Hard token '{0}' is already assigned to user '{1}'; not taking any action.",
                                hardTokenSerialNumber,
                                LogStrings.UserAndRealm(username, realm)
                            );
                            return;
                        }

                        // Only a non-empty GUID that differs from this user's GUID counts as
                        // another owner. A token with a null or empty GUID is treated as free
                        // here.
                        var isTokenAssignedToSomeoneElse =
                            !String.IsNullOrEmpty(hardToken.AssignedUserGuid) &&
                            hardToken.AssignedUserGuid != user.AD.Guid;

                        if (isTokenAssignedToSomeoneElse)
                        {
                            Logger.Warn(
                                "Hard token '{0}' is already assigned to user with GUID '{1}'; throwing exception.",
                                hardTokenSerialNumber,
                                hardToken.AssignedUserGuid
                            );
                            throw WelvaliaHardTokenAlreadyAssignedException.Construct(hardTokenSerialNumber);
                        }

                        // Reached when the token is free, or when it already points at this user
                        // while the user's credential does not name it. If the user holds any
                        // credential, the exception names that token. A token that points at the
                        // user while the user has no credential falls through, and both sides are
                        // linked again.
                        if (user.Credentials.HardToken.HasValue)
                        {
                            var anotherHardTokenSerialNumber = user.Credentials.HardToken.Value.HardTokenSerialNumber;
                            Logger.Warn(
                                "User '{0}' has already been assigned hard token '{1}'; throwing exception.",
                                LogStrings.UserAndRealm(username, realm),
                                anotherHardTokenSerialNumber
                            );
                            throw WelvaliaHardTokenAlreadyAssignedException.Construct(anotherHardTokenSerialNumber);
                        }

                        var hardTokenSecurityCredential = new HardTokenSecurityCredential
                        {
                            HardTokenSerialNumber = hardTokenSerialNumber
                        };

                        // The user's credential now names this serial. It is saved below, after
                        // the token record.
                        user.Credentials.HardToken = Option.Create(hardTokenSecurityCredential);

                        // The token is written before the user. Both writes happen while both
                        // locks are still held, so any other caller that takes these locks sees
                        // the link only after both writes.
                        hardToken.AssignedUserGuid = user.AD.Guid;
                        _storage.Get().hardTokenStorage.UpdateHardToken(hardToken);

                        userStorage.SaveUser(user, false);

                        Logger.Info(
                            "Hard token '{0}' assigned to user '{1}'.",
                            hardTokenSerialNumber,
                            userAndRealm
                        );

                        // The audit entry carries the user and realm both as its message and as
                        // report data.
                        AuditLog.AuditEvent(
                            AuditEvent.AssignHardToken,
                            userAndRealm,
                            System.Diagnostics.EventLogEntryType.SuccessAudit,
                            reportEventData: new ReportEventDataSerializable().AddUserAndRealm(user.AD.Username, user.Realm)
                        );
                    }
                    catch (WelvaliaException e)
                    {
                        Logger.Error(
                            e,
                            "Error while attempting to assign hard token '{0}' to user '{1}'.",
                            (hardTokenSerialNumber ?? "NULL"),
                            userAndRealm
                        );
                        throw;
                    }
                    catch (Exception e)
                    {
                        var newMessage = String.Format(
                            "Unknown error while attempting to assign hard token '{0}' to user '{1}'.",
                            (hardTokenSerialNumber ?? "NULL"),
                            LogStrings.UserAndRealm(username, realm)
                        );
                        Logger.Error(
                            e,
                            newMessage
                        );
                        // Only failures inside the try block reach this wrapper. Failures from the
                        // license check and the lookups above it are not wrapped here.
                        throw new WelvaliaException(newMessage);
                    }
                }
            }
        }

        /// <summary>
        /// Revokes from the user side. Under the user lock, it clears and saves the user's
        /// credential first. Then, under the token lock, it clears the token's GUID. A token that
        /// cannot be loaded only causes a warning, and the user side stays cleared.
        /// </summary>
        public void RevokeHardTokenFromUser(UserRealm realm, string username)
        {
            realm = RealmUtils.AddRealmDefaults(realm);

            Logger.Debug(
                "Revoking hard token from user '{0}'.",
                LogStrings.UserAndRealm(username, realm)
            );

            var container = _storage.Get();
            var userStorage = container.userStorage;

            using (var _userLocking = ObjectsLocking.LockUser(username, realm.ExtractRealmKey()))
            {
                // The lookup runs before the try block, so a missing user propagates without this
                // method's logging.
                var user = userStorage.GetUser(realm.ExtractRealmKey(), username).GetOrElseThrow<WelvaliaUserNotFoundException>();
                var userAndRealm = LogStrings.UserAndRealm(user.AD.Username, user.Realm);
                try
                {
                    // A user without a token returns early. No write is made and no audit entry is
                    // written.
                    if (!user.Credentials.HardToken.HasValue)
                    {
                        Logger.Debug(
                            "User '{0}' does not have a hard token assigned; returning.",
                            LogStrings.UserAndRealm(username, realm)
                        );
                        return;
                    }

                    var hardTokenSerialNumber = user.Credentials.HardToken.Value.HardTokenSerialNumber;

                    user.Credentials.HardToken = new None<HardTokenSecurityCredential>();

                    // The user is saved before the token lock is taken. A later failure on the
                    // token side leaves the user already without a credential.
                    userStorage.SaveUser(user, false);

                    Logger.Info(
                        "Hard token revoked from user '{0}'.",
                        LogStrings.UserAndRealm(username, realm)
                    );

                    using (var _hardTokenLocking = ObjectsLocking.LockHardToken(hardTokenSerialNumber))
                    {
                        // Unlike the other token lookups, this one tolerates a missing token and
                        // returns null instead of throwing.
                        var hardToken =
                            _storage.Get().hardTokenStorage
                                .GetHardToken(hardTokenSerialNumber)
                                .GetOrElse(() => null);

                        if (hardToken != null)
                        {
                            Logger.Debug(
                                "Removing reference to user '{0}' from hard token '{1}'.",
                                LogStrings.UserAndRealm(username, realm),
                                hardTokenSerialNumber
                            );

                            // The token's GUID is cleared without comparing it to this user's
                            // GUID.
                            hardToken.AssignedUserGuid = null;
                            _storage.Get().hardTokenStorage.UpdateHardToken(hardToken);

                            Logger.Info(
                                "Removed reference to user '{0}' from hard token '{1}'.",
                                LogStrings.UserAndRealm(username, realm),
                                hardTokenSerialNumber
                            );
                        }
                        else
                        {
                            Logger.Warn(
                                "Unable to load hard token '{0}' linked to user '{1}'.",
                                hardTokenSerialNumber,
                                LogStrings.UserAndRealm(username, realm)
                            );
                        }
                    }

                    // The audit entry is written even when the token could not be loaded and only
                    // the user side was changed.
                    AuditLog.AuditEvent(
                        AuditEvent.RevokeHardToken,
                        userAndRealm,
                        System.Diagnostics.EventLogEntryType.SuccessAudit,
                        reportEventData: new ReportEventDataSerializable().AddUserAndRealm(user.AD.Username, user.Realm)
                    );
                }
                catch (WelvaliaException e)
                {
                    Logger.Error(
                        e,
                        "Error while attempting to revoke hard token from user '{0}'.",
                        LogStrings.UserAndRealm(username, realm)
                    );
                    throw;
                }
                catch (Exception e)
                {
                    var newMessage = String.Format(
                        "Unknown error while attempting to revoke hard token from user '{0}'.",
                        LogStrings.UserAndRealm(username, realm)
                    );
                    Logger.Error(
                        e,
                        newMessage
                    );
                    throw new WelvaliaException(newMessage);
                }
            }
        }

        /// <summary>
        /// Public entry point for revoking by serial number. It shares its logic with
        /// DeleteHardToken through RevokeHardToken_Internal.
        /// </summary>
        public void RevokeHardToken(string hardTokenSerialNumber)
        {
            RevokeHardToken_Internal(hardTokenSerialNumber);
        }

        /// <summary>
        /// Revokes from the token side in three steps. It reads the GUID under the token lock and
        /// releases that lock. It then loads the user by GUID without any lock. Finally it takes
        /// the user lock and then the token lock, checks that the GUID is unchanged, and clears
        /// both sides. Taking the user lock only after releasing the token lock keeps the same
        /// user-then-token order as the other methods.
        /// </summary>
        private void RevokeHardToken_Internal(string hardTokenSerialNumber)
        {
            // The audit text starts with the serial number only. It gains the user GUID further
            // down when the token turns out to be assigned.
            var auditMessage = String.Format(
                "Serial number: {0}",
                hardTokenSerialNumber
            );

            try
            {
                var container = _storage.Get();
                var storage = container.hardTokenStorage;

                Logger.Debug(
                    "Revoking hard token '{0}'.",
                    hardTokenSerialNumber
                );

                string previousGuid = null;

                using (var _hardTokenLocking = ObjectsLocking.LockHardToken(hardTokenSerialNumber))
                {
                    var hardToken = storage.GetHardToken(hardTokenSerialNumber).GetOrElseThrow<WelvaliaHardTokenNotFoundException>();


                    // For an unassigned token, previousGuid stays null. The token-only branch
                    // below then checks that the token is still unassigned, writes it again with a
                    // null GUID and still records a successful audit entry.
                    if (hardToken.AssignedUserGuid != null)
                    {
                        previousGuid = hardToken.AssignedUserGuid;
                    }
                    else
                    {
                        Logger.Info(
                          "Hard token '{0}' not assigned.",
                          hardTokenSerialNumber
                        );
                    }
                }

                WELVALIAUser user = null;
                if (previousGuid != null)
                {
                    Logger.Debug(
                        "Revoking hard token '{0}' from user with GUID '{1}'.",
                        hardTokenSerialNumber,
                        previousGuid ?? "N/A"
                    );

                    auditMessage = String.Format(
                        "Serial number: {0}; Assigned user GUID: {1}",
                        hardTokenSerialNumber,
                        previousGuid ?? "N/A"
                    );

                    // A user that cannot be found by GUID only causes a warning. The flow then
                    // takes the token-only branch, which clears the token's GUID with no user left
                    // to update.
                    user = container.userStorage.GetUserByGuid(previousGuid).GetOrElse(() => null);
                    if (user == null)
                    {
                        Logger.Warn(
                            "Unable to load user with GUID '{0}'.",
                            previousGuid
                        );
                    }
                }
                if (user != null)
                {
                    // Both locks share one block: the user lock is taken first, then the token
                    // lock, matching AssignHardToken.
                    using (var _userLocking = ObjectsLocking.LockUser(user.AD.Username, user.Realm))
                    using (var _hardTokenLocking = ObjectsLocking.LockHardToken(hardTokenSerialNumber))
                    {
                        var hardToken = storage.GetHardToken(hardTokenSerialNumber).GetOrElseThrow<WelvaliaHardTokenNotFoundException>();

                        // If the token was reassigned or revoked while no lock was held, the
                        // operation aborts. The caller then gets a WelvaliaException with the
                        // generic "unknown error" message.
                        if (hardToken.AssignedUserGuid != previousGuid)
                        {
                            throw new Exception("Hard token state changed");
                        }

                        hardToken.AssignedUserGuid = null;
                        // The token is saved before the user is reloaded and saved. That is why a
                        // failure below happens after the token has already been cleared.
                        storage.UpdateHardToken(hardToken);

                        Logger.Info(
                            "Hard token '{0}' revoked.",
                            hardTokenSerialNumber
                        );

                        var userStorage = container.userStorage;
                        // The user is reloaded by realm and name under the user lock, so the save
                        // is not applied to the stale copy found by GUID. A null here would throw
                        // and end as an unknown-error WelvaliaException, after the token has
                        // already been cleared.
                        var foundUser =
                            userStorage
                                .GetUser(user.Realm, user.AD.Username)
                                .GetOrElse(() => null);

                        foundUser.Credentials.HardToken = new None<HardTokenSecurityCredential>();

                        userStorage.SaveUser(foundUser, false);

                        // The log names the user by the GUID captured earlier and by the realm of
                        // the copy loaded by GUID.
                        Logger.Info(
                            "Removed reference to hard token '{0}' from user with GUID '{1}' in realm '{2}'.",
                            hardTokenSerialNumber,
                            previousGuid,
                            user.Realm
                        );
                    }
                }
                else
                {
                    // This branch covers both an unassigned token and an assigned token whose user
                    // could not be loaded. Only the token lock is taken, and only the token is
                    // changed.
                    using (var _hardTokenLocking = ObjectsLocking.LockHardToken(hardTokenSerialNumber))
                    {
                        var hardToken = storage.GetHardToken(hardTokenSerialNumber).GetOrElseThrow<WelvaliaHardTokenNotFoundException>();

                        // If previousGuid is null, the check requires that the token is still
                        // unassigned. Otherwise it requires that the token still points at the
                        // same missing user.
                        if (hardToken.AssignedUserGuid != previousGuid)
                        {
                            throw new Exception("Hard token state changed");
                        }

                        hardToken.AssignedUserGuid = null;
                        storage.UpdateHardToken(hardToken);

                        Logger.Info(
                            "Hard token '{0}' revoked.",
                            hardTokenSerialNumber
                        );
                    }
                }

                // Report data is attached only when a user was found by GUID. For unassigned
                // tokens and missing users, only the audit text is recorded.
                AuditLog.AuditEvent(AuditEvent.RevokeHardToken, auditMessage, System.Diagnostics.EventLogEntryType.SuccessAudit, reportEventData: user != null ? new ReportEventDataSerializable().AddUserAndRealm(user.AD.Username, user.Realm) : null);
            }
            catch (WelvaliaHardTokenNotFoundException)
            {
                // A not-found exception is rethrown without being logged here. DeleteHardToken
                // logs it when it is the caller.
                throw;
            }
            catch (WelvaliaException e)
            {
                Logger.Error(
                    e,
                    "Error while attempting to revoke hard token '{0}'.",
                    (hardTokenSerialNumber ?? "NULL")
                );
                throw;
            }
            catch (Exception e)
            {
                var newMessage = String.Format(
                    "Unknown error while attempting to revoke hard token '{0}'.",
                    (hardTokenSerialNumber ?? "NULL")
                );

                Logger.Error(
                    e,
                    newMessage
                );

                throw new WelvaliaException(newMessage);
            }
        }

        /// <summary>
        /// Passes the token and both codes to the resynchronizer, together with one UTC timestamp,
        /// and saves the token only when the resynchronizer returns a new value. The timestamp is
        /// taken at entry, so time spent waiting for the lock is not counted in it.
        /// </summary>
        public void ResynchronizeHardToken(string hardTokenSerialNumber, string firstOtp, string secondOtp)
        {
            var utcNow = DateTime.UtcNow;

            // The audit text holds only the serial number, not the codes that were entered.
            var auditMessage = String.Format("Serial number: {0}", hardTokenSerialNumber ?? "NULL");
            try
            {
                Logger.Debug(
                    "Resynchronizing hard token with serial number '{0}'.",
                    hardTokenSerialNumber
                );
                // Empty codes throw a plain Exception. The outer handler turns it into a
                // WelvaliaException with the generic unknown-error message, not the message about
                // entering two OTPs.
                if (String.IsNullOrEmpty(firstOtp))
                {
                    Logger.Debug("First OTP null or empty; returning failure for hard token '{0}' resynchronization attempt.", hardTokenSerialNumber);
                    throw new Exception("First OTP empty");
                }
                if (String.IsNullOrEmpty(secondOtp))
                {
                    Logger.Debug("Second OTP null or empty; returning failure for hard token '{0}' resynchronization attempt.", hardTokenSerialNumber);
                    throw new Exception("Second OTP empty");
                }

                var container = _storage.Get();
                var storage = container.hardTokenStorage;

                // The read, the resynchronization and the update all run under one token lock, so
                // no other locked operation can change the token in between.
                using (var _hardTokenLocking = ObjectsLocking.LockHardToken(hardTokenSerialNumber))
                {
                    var hardToken = storage.GetHardToken(hardTokenSerialNumber).GetOrElseThrow<WelvaliaHardTokenNotFoundException>();
                    var result = _resynchronizer.ResynchronizeHardToken(hardToken, firstOtp, secondOtp, utcNow);
                    // An empty result leaves the token unchanged and writes no audit entry.
                    // Control then leaves the lock and reaches the failure exception below.
                    if (result.HasValue)
                    {
                        storage.UpdateHardToken(result.Value);

                        Logger.Info(
                            "Hard token with '{0}' successfully resynchronized.",
                            hardTokenSerialNumber
                        );

                        AuditLog.AuditEvent(AuditEvent.ResynchronizeHardToken, auditMessage, System.Diagnostics.EventLogEntryType.SuccessAudit);

                        return;
                    }
                }

                Logger.Debug(
                    "Hard token resynchronization failed for '{0}'.",
                    hardTokenSerialNumber
                );

                // This WelvaliaException is caught by the first handler below, logged and rethrown
                // unchanged. The caller therefore receives this message about entering two
                // consecutive OTPs.
                throw new WelvaliaException("Token resynchronization failed. Please try again, making sure to enter two consecutive OTPs.");
            }
            catch (WelvaliaException e)
            {
                Logger.Error(
                    e,
                    "Error while attempting to resynchronize hard token '{0}'.",
                    (hardTokenSerialNumber ?? "NULL")
                );
                throw;
            }
            catch (Exception e)
            {
                var newMessage = String.Format(
                    "Unknown error while attempting to resynchronize hard token '{0}'.",
                    (hardTokenSerialNumber ?? "NULL")
                );

                Logger.Error(
                    e,
                    newMessage
                );

                throw new WelvaliaException(newMessage);
            }
        }

        /// <summary>
        /// Parses the PSKC contents with the given password, stores each recognized token and
        /// returns the tokens that were newly stored. Tokens whose serial number already exists are
        /// skipped. The call fails when nothing was recognized or when every token already existed.
        /// </summary>
        public HardTokenImportResult ImportHardTokensFromPskc(string pskcContents, string pskcPassword)
        {
            Logger.Debug("Importing hard tokens from PSKC file.");
            try
            {
                // Any exception from parsing that is not a WelvaliaException ends as the generic
                // unknown-error WelvaliaException, and its details go only to the log.
                var importedHardTokens = HardTokens.Import.PskcImporter.Import(pskcContents, pskcPassword);

                if (importedHardTokens.Count == 0)
                {
                    Logger.Warn("No tokens were successfully loaded from PSKC file.");

                    // This check uses the count from the parser, before storage is touched, so no
                    // audit entry is written.
                    throw new WelvaliaException("No hard tokens were recognized");
                }

                var hardTokens = new List<HardToken>();


                var container = _storage.Get();
                var storage = container.hardTokenStorage;

                foreach (var importedHardToken in importedHardTokens)
                {
                    try
                    {
                        // Each token is created under its own lock, and the lock is released
                        // before the token is mapped.
                        using (var _lock = ObjectsLocking.LockHardToken(importedHardToken.SerialNumber))
                        {
                            storage.CreateHardToken(importedHardToken);
                        }
                        // Mapping runs after the token is stored. If it throws, that token and
                        // every token stored earlier remain in storage, and the import fails with
                        // the generic unknown-error message.
                        hardTokens.Add(
                            MapHardToken(importedHardToken)
                        );
                    }
                    catch (WelvaliaHardTokenAlreadyExistsException)
                    {
                        Logger.Warn("Hard token already exists, skipping item: {0}", importedHardToken.SerialNumber);
                    }
                }

                var auditLogMessage = "PSKC file";
                // The audit entry is written before the zero-count check. An import in which every
                // token already existed is therefore audited as a success even though it then
                // fails.
                AuditLog.AuditEvent(AuditEvent.ImportHardTokens, auditLogMessage, System.Diagnostics.EventLogEntryType.SuccessAudit);

                Logger.Debug("Number of imported hard tokens successfully saved: {0}", hardTokens.Count);
                if (hardTokens.Count == 0)
                {
                    Logger.Warn("All tokens were already imported.");
                    throw new WelvaliaException("No hard tokens imported - all tokens already exist");
                }

                Logger.Info("Hard tokens successfully imported from PSKC file.");

                // The result lists only the tokens created in this call, in the order the parser
                // returned them.
                var retVal = new HardTokenImportResult()
                {
                    ImportedHardTokens = hardTokens
                };

                return retVal;
            }

            catch (WelvaliaException e)
            {
                Logger.Error(
                    e,
                    "Error while importing hard tokens from PSKC file."
                );
                throw;
            }
            catch (Exception e)
            {
                Logger.Error(
                    e,
                    "Unknown error while importing hard tokens from PSKC file."
                );
                throw new WelvaliaException("Unknown error while importing hard tokens from PSKC file.");
            }
        }

        #endregion -- IHardTokenManagementService --

        #region -- Private --

        /// <summary>
        /// Maps one token. When the token is assigned, the user is first searched for in the
        /// optional list by a case-insensitive GUID match, then loaded from storage by GUID, and
        /// the user's realm is loaded from storage. The callers in this class pass no list, so each
        /// assigned token costs storage lookups.
        /// </summary>
        private HardToken MapHardToken(HardTokenData hardToken, List<WELVALIAUser> users = null)
        {
            Logger.Trace("Mapping hard token: {0}", hardToken.SerialNumber);

            HardToken retVal = null;

            if (hardToken is HOTPHardTokenData) { retVal = new HOTPHardToken(); }
            if (hardToken is TOTPHardTokenData) { retVal = new TOTPHardToken(); }

            if (retVal == null)
            {
                Logger.Debug("Hard token data with type '{0}' is not supported", hardToken.GetType().FullName);
                throw new InvalidOperationException(string.Format("Hard token data with type '{0}' is not supported", hardToken.GetType().FullName));
            }

            retVal.SerialNumber = hardToken.SerialNumber;
            retVal.AssignedUserGuid = hardToken.AssignedUserGuid;
            if (hardToken.AssignedUserGuid == null)
            {
                Logger.Trace("Not assigned to any user");
            }
            else
            {
                Logger.Trace("Getting user name: {0}", hardToken.AssignedUserGuid);

                // A container is fetched for every assigned token that this method maps.
                var container = _storage.Get();
                WELVALIAUser user = null;

                if (users != null && users.Any())
                {
                    // Both GUIDs are upper-cased, so "ab12" in the list matches "AB12" on the
                    // token.
                    user = users.FirstOrDefault(w => w.AD.Guid.ToUpper() == hardToken.AssignedUserGuid.ToUpper());
                }

                if (user == null)
                {
                    var userOption = container.userStorage.GetUserByGuid(hardToken.AssignedUserGuid);

                    if (userOption.HasValue)
                    {
                        user = userOption.Value;
                    }
                }


                if (user != null)
                {
                    Logger.Trace("Assigned to user: {0}", user.AD.Username);
                    // The realm is loaded by the user's realm key with the same false flag that
                    // MapHardTokenEx uses in its fallback.
                    var realm = container.realmStorage.LoadRealm(user.Realm, false);
                    retVal.AssignedUserName = String.Format("{0} ({1})", user.AD.Username, realm.ToUserRealm().FullName);
                    retVal.AssignedUser_Name = user.AD.Username;
                    retVal.AssignedUser_Realm = realm.ToUserRealm();
                }
                else
                {
                    Logger.Trace("User not found");
                }
            }
            retVal.Manufacturer = hardToken.Manufacturer;
            retVal.Issuer = hardToken.Issuer;
            retVal.StartDate = FixDateForWcf(hardToken.StartDate);
            retVal.ExpiryDate = FixDateForWcf(hardToken.ExpiryDate);
            return retVal;
        }

        /// <summary>
        /// Clamps a date into the range from PskcImporterConstants.DefaultStartDate to
        /// DefaultExpiryDate. Only Ticks are compared, so Kind plays no part in the check. A date
        /// inside the range, including one equal to a bound, is returned unchanged with its own
        /// Kind. Example: DateTime.MinValue has 0 ticks and comes back as DefaultStartDate.
        /// </summary>
        private static DateTime FixDateForWcf(DateTime orig)
        {
            Logger.Trace(
                "Fixing date: {0}, {1}, {2}",
                orig,
                orig.Ticks,
                orig.Kind
            );

            if (orig.Ticks < PskcImporterConstants.DefaultStartDate.Ticks)
            {
                Logger.Trace("Date was too small, returning default start date");
                // The constant itself is returned, with that constant's Kind rather than the Kind
                // of the input.
                return PskcImporterConstants.DefaultStartDate;
            }

            if (orig.Ticks > PskcImporterConstants.DefaultExpiryDate.Ticks)
            {
                Logger.Trace("Date was too large, returning default expiry date");
                return PskcImporterConstants.DefaultExpiryDate;
            }

            return orig;
        }

        #endregion -- Private --
    }
}
