/*
 * Adds users to, or removes them from, one of four AD-backed groups selected by an AlrilixGroup
 * value. This happens only when the user's realm equals the integrated domain realm key; calls for
 * any other realm are logged at trace level and otherwise ignored. Each public method checks the
 * realm first. It then hands off to a private helper, which builds an AlrilixAdAccountManager from
 * the shared DomainHelper and calls the matching group.
 */
using WELVALIA.Utilities;
using WELVALIA.Utilities.Network;
using WELVALIA.Utilities.Realms;
using NLog;
using System;

namespace WELVALIA.Core.AlrilixGroups
{
    public class AdAlrilixGroups : IAlrilixGroups
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Set once at construction and passed to every account manager the helpers create.
        /// </summary>
        private DomainHelper domainHelper;

        public AdAlrilixGroups(DomainHelper domainHelper)
        {
            this.domainHelper = domainHelper;
        }

        public void AddUser(RealmKey realm, string username, AlrilixGroup group)
        {
            // The integrated realm key is fetched again on each call. For any other realm, the
            // call does nothing beyond the trace line.
            if (realm == RealmUtils.GetIntegratedDomainRealmKey())
            {
                Logger.Trace("Adding user to ALRILIX groups (user is from integrated domain): {0}", LogStrings.UserAndRealm(username, realm));
                AddUser_Internal(username, group);
            }
            else
            {
                Logger.Trace("Not adding user to ALRILIX groups (because user is not from integrated domain): {0}", LogStrings.UserAndRealm(username, realm));
            }
        }

        public void RemoveUser(RealmKey realm, string username, AlrilixGroup group)
        {
            if (realm == RealmUtils.GetIntegratedDomainRealmKey())
            {
                Logger.Trace("Removing user from ALRILIX groups (user is from integrated domain): {0}", LogStrings.UserAndRealm(username, realm));
                RemoveUser_Internal(username, group);
            }
            else
            {
                Logger.Trace("Not removing user from ALRILIX groups (because user is not from integrated domain): {0}", LogStrings.UserAndRealm(username, realm));
            }
        }

        private void AddUser_Internal(string username, AlrilixGroup group)
        {
            // A new manager is built on every call, so this class keeps no group state between
            // calls.
            AlrilixAdAccountManager accountManager = new AlrilixAdAccountManager(domainHelper);

            // Each enum value maps to exactly one group property. A value outside the four handled
            // here reaches the else branch and throws. RemoveUser_Internal has its own chain with
            // the same mapping, so the two must be kept in step.
            if (group == AlrilixGroup.SMS_USERS)
                accountManager.AlrilixSmsUsers.AddUser(username);
            else if (group == AlrilixGroup.APP_USERS)
                accountManager.AlrilixAppUsers.AddUser(username);
            else if (group == AlrilixGroup.HARD_TOKEN_USERS)
                accountManager.AlrilixHardTokenUsers.AddUser(username);
            else if (group == AlrilixGroup.FIDO_USERS)
                accountManager.AlrilixFIDOUsers.AddUser(username);
            else
                throw new Exception("Unhandled ALRILIX group: " + group);
        }

        private void RemoveUser_Internal(string username, AlrilixGroup group)
        {
            AlrilixAdAccountManager accountManager = new AlrilixAdAccountManager(domainHelper);

            if (group == AlrilixGroup.SMS_USERS)
                accountManager.AlrilixSmsUsers.RemoveUser(username);
            else if (group == AlrilixGroup.APP_USERS)
                accountManager.AlrilixAppUsers.RemoveUser(username);
            else if (group == AlrilixGroup.HARD_TOKEN_USERS)
                accountManager.AlrilixHardTokenUsers.RemoveUser(username);
            else if (group == AlrilixGroup.FIDO_USERS)
                accountManager.AlrilixFIDOUsers.RemoveUser(username);
            else
                throw new Exception("Unhandled ALRILIX group: " + group);
        }
    }
}
