/*
 * Lists groups and tests whether a user in a realm belongs to a named group.
 */
using System.Collections.Generic;
using WELVALIA.Services.Interfaces.DTOs;


namespace WELVALIA.Core.Groups
{
    public interface IGroups
    {

        IList<Group> GetGroups();

        bool IsInGroup(UserRealm_WithRegParams realm, string username, string group);
    }
}
