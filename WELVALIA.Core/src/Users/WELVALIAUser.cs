using System;
using System.Collections.Generic;
using System.Linq;
using WELVALIA.Core.Services;
using WELVALIA.Core.Services.Security;
using WELVALIA.Core.Users.AD;
using WELVALIA.Core.Users.Auditing;
using WELVALIA.Core.Users.Security;
using WELVALIA.Services.Interfaces.ApiDTOs;
using WELVALIA.Services.Interfaces.Exceptions;
using WELVALIA.Utilities;
using WELVALIA.Utilities.Realms;
using NLog;

namespace WELVALIA.Core.Users
{
    /// <summary>
    /// User account that holds its realm, directory account, credentials, audit counters and the
    /// list of login token ids it has issued. Every token method here reads and changes that list
    /// in place.
    /// </summary>
    public class WELVALIAUser : WELVALIAUserState
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public WELVALIAUser(RealmKey realm,
            IADUserAccount adUserAccount,
            EnabledCredentials enabledCredentials,
            Credentials credentials, Audit audit,
            bool locked,
            string internalPhone,
            bool provisionedWithCompleteId,
            SelfEnrollmentKey selfEnrollmentKey,
            string canonicalName,
            WELVALIAUserState unconfirmedData,
            string manualPhoneNumber,
            string manualEmail,
            string manualDisplayname,
            int profileVersion,
            WELVALIA.Services.Interfaces.DTOs.TokenTypes softTokenType,
            List<JWTInstance> jwtTokens,
            List<UsedComponent> usedComponents)
        {
            Logger.Debug("Creating a user account object for user {0}", adUserAccount.Username);
            Realm = realm;
            AD = adUserAccount;
            EnabledCredentials = enabledCredentials;
            Credentials = credentials;
            Audit = audit;
            TwoFaLocked = locked;
            InternalPhoneNumber = internalPhone;
            ProvisionedWithCompleteId = provisionedWithCompleteId;
            SelfEnrollmentKey = selfEnrollmentKey;
            CanonicalName = canonicalName;
            UnconfirmedData = unconfirmedData;
            ManualPhoneNumber = manualPhoneNumber;
            ProfileVersion = profileVersion;
            SoftTokenType = softTokenType;
            JwtTokens = jwtTokens; // NEW in V3.4 -> Here we use json objects and WCF does not. KEEP IN MIND WHEN CHANGING!!!!!
            UsedComponents = usedComponents;
            ManualEmail = manualEmail;
            ManualDisplayname = manualDisplayname;
        }

        /// <summary>
        /// "Deep" because InternalUser contains credentials.
        /// </summary>
        public WELVALIAUser Copy()
        {
            // The cast throws InvalidCastException unless base.Copy returns an object whose
            // runtime type is WELVALIAUser.
            return (WELVALIAUser)base.Copy();
        }

        public WELVALIAUserState CopyWithClearedCredentials()
        {
            var copy = Copy();
            // Only the copy's fields are reassigned; this instance keeps its enabled set and
            // credentials.
            copy.EnabledCredentials = EnabledCredentials.CreateNone();
            copy.Credentials = Credentials.CreateNone();
            return copy;
        }

        #region JWT Functions

        /// <summary>
        /// Generates a new Id and adds it to the JWT list. Additionally cleans up the list.
        /// </summary>
        public string GenerateNewJwtIdToUser(DateTime expTime)
        {
            Logger.Trace("GenerateNewJwtIdToUser: {0}", LogStrings.UserAndRealm(AD.Username, Realm));
            // The list may arrive null from the constructor, and GenerateUniqueJWT dereferences it
            // without a check, so it has to exist first.
            if (JwtTokens == null)
            {
                JwtTokens = new List<JWTInstance>();
            }

            // Cleaning first keeps expired ids out of the uniqueness check and stops the list from
            // growing without bound.
            CleanUserJWTs();

            return GenerateUniqueJWT(expTime);
        }

        /// <summary>
        /// Deletes the specified JWT. Additionally cleans up the list.
        /// </summary>
        public void DeleteJwtToUser(string jwtGuid)
        {
            Logger.Trace("DeleteJwtToUser: {0}", LogStrings.UserAndRealm(AD.Username, Realm));
            if (JwtTokens == null) return;

            // string.Equals is exact and case-sensitive. A null jwtGuid matches nothing.
            var jwtToDelete = JwtTokens.FirstOrDefault(o => o.id.Equals(jwtGuid));
            // An unknown id, or no list at all, is a silent no-op rather than an error.
            if (jwtToDelete == null) return;

            JwtTokens.Remove(jwtToDelete);

            CleanUserJWTs();
        }

        /// <summary>
        /// Deletes all JWTs of a user
        /// </summary>
        public void DeleteAllJwtsToUser()
        {
            Logger.Trace("DeleteAllJwtsToUser: {0}", LogStrings.UserAndRealm(AD.Username, Realm));
            // A null list stays null here. Otherwise the list is replaced with a new one rather
            // than cleared.
            if(JwtTokens == null || JwtTokens.Count == 0) return;
            JwtTokens = new List<JWTInstance>();
        }

        /// <summary>
        /// Handles a JWT. If JWT is found and only usage is defined, this function generates a new JWT (guid). Else nothing is done. Additionally cleans up the list.
        /// </summary>
        public string HandleJwtUser(JWTData jwtData, DateTime expDateTime)
        {
            var uar = LogStrings.UserAndRealm(AD.Username, Realm);
            Logger.Trace("HandleJwtUser for '{0}'.", uar);
            // Cleaning before the lookup means an expired id is reported as not found and throws.
            CleanUserJWTs();

            JWTInstance jwtFound;
            if (JwtTokens == null || (jwtFound = JwtTokens.FirstOrDefault(o => o.id.Equals(jwtData.guid))) == null)
            {
                // JWT not found
                Logger.Debug("The specified jwt for '{0}' not found - unauthorized.", uar);

                AuditLog.AuditEvent(AuditEvent.UnauthorizedJWTUsed, uar, System.Diagnostics.EventLogEntryType.Warning);
                throw new WelvaliaJwtNotFoundException();
            }

            // On the first use (time is null), the presented id gets jwtData.expires_at as a grace
            // time and a new id is issued. The old id keeps passing until cleanup removes it.
            if (!jwtFound.time.HasValue)
            {
                Logger.Trace("No temporary usage time present");
                jwtFound.time = jwtData.expires_at;
                var jwtGuid = GenerateUniqueJWT(expDateTime);
                Logger.Debug("The jwt for '{0}' successfully renewed.", uar);

                return jwtGuid;
            }

            Logger.Debug("The jwt for '{0}' used in usage time.", uar);
            // An empty string means the id was already renewed and is still inside its grace time,
            // so no new id is issued.
            return string.Empty;
        }

        /// <summary>
        /// Generates a unique (to the user) JWT (guid) and then adds it to the JWT list
        /// </summary>
        private string GenerateUniqueJWT(DateTime expDateTime)
        {
            string guid;
            Logger.Trace("Generating JWT: {0}", expDateTime);
            var maxTries = 100;
            var tryCounter = 0;

            do
            {
                guid = Guid.NewGuid().ToString();
                tryCounter++;
            } while (JwtTokens.FirstOrDefault(o => o.id.Equals(guid)) != null && tryCounter < maxTries);

            // When the loop stops at 100 tries, the whole list is replaced. This drops every other
            // id of the user, and the new guid is not checked again.
            if (tryCounter == maxTries)
            {
                JwtTokens = new List<JWTInstance>();
                guid = Guid.NewGuid().ToString();
            }

            // A null time marks the id as not yet renewed, so its first HandleJwtUser call issues
            // a replacement.
            JwtTokens.Add(new JWTInstance
            {
                id = guid,
                time = null,
                expTime = expDateTime
            });

            return guid;
        }

        /// <summary>
        /// Deletes all expired JWTs in the JWT list
        /// </summary>
        private void CleanUserJWTs()
        {
            Logger.Trace("CleanUserJWTs: {0}", LogStrings.UserAndRealm(AD.Username, Realm));
            if (JwtTokens == null ) return;
            // An entry is removed once either its grace time or its expiry lies before UTC now.
            // For example, expTime 10:00 UTC with now at 10:01 UTC removes it, so stored times
            // must be UTC.
            JwtTokens.RemoveAll(jwt => (jwt.time.HasValue && jwt.time.Value < DateTime.UtcNow) || jwt.expTime < DateTime.UtcNow);
            
        }

        #endregion
    }
}
