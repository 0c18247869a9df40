/*
 * Group provider for database users that has no groups: GetGroups returns null rather than an
 * empty list, and IsInGroup answers false for any input, logging each call at Trace.
 */
using System.Collections.Generic;
using WELVALIA.Services.Interfaces.DTOs;
using NLog;
using WELVALIA.Utilities;

namespace WELVALIA.Core.Groups
{
	public class DatabaseGroups : IGroups
	{
		private static Logger Logger = LogManager.GetCurrentClassLogger();

		public IList<Group> GetGroups()
		{
			Logger.Trace("No user groups are supported in database");
			return null;
		}

		public bool IsInGroup(UserRealm_WithRegParams realm, string username, string group)
		{
			Logger.Trace("No user groups are supported in database - returning that user is not in group {0}: {1}", group, LogStrings.UserAndRealm(username, realm));
			return false;
		}
	}
}
