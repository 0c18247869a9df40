/*
 * Declares four user groups, and a contract that adds a user to one of these groups or removes the
 * user from it, within a realm and by username.
 */
using System.DirectoryServices;
using WELVALIA.Core.Services;
using WELVALIA.Core.Messaging;
using WELVALIA.Services.Interfaces.DTOs;
using WELVALIA.Utilities;
using WELVALIA.Utilities.Realms;

namespace WELVALIA.Core.AlrilixGroups
{
    public enum AlrilixGroup
    {
        SMS_USERS,
        APP_USERS,
        HARD_TOKEN_USERS,
        FIDO_USERS
    }

    public interface IAlrilixGroups
    {
        void AddUser(RealmKey realm, string username, AlrilixGroup group);
        void RemoveUser(RealmKey realm, string username, AlrilixGroup group);
    }
}
