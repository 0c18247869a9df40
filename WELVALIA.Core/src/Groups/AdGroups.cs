using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using WELVALIA.Core.Realms.Storage;
using WELVALIA.Services.Interfaces.DTOs;
using WELVALIA.Services.Interfaces.Exceptions;
using WELVALIA.Utilities.Network;
using NLog;
using WELVALIA.Utilities;

namespace WELVALIA.Core.Groups
{
	public class AdGroups : IGroups
	{
		private static Logger Logger = LogManager.GetCurrentClassLogger();

		private readonly DomainHelper _domainHelper;
		private readonly IRealmStorage _realmStorage;

		public AdGroups(DomainHelper domainHelper, IRealmStorage realmStorage)
		{
			_domainHelper = domainHelper;
			_realmStorage = realmStorage;
		}

		public IList<Group> GetGroups()
		{
			Logger.Trace("Gettting AD groups.");
			var groupsList = new List<Group>();
			using (var rootDirEntry = _domainHelper.GetDomainDirectoryEntry(null))
			using (var result = new DirectorySearcherWithoutLimits("(objectClass=Group)", rootDirEntry))
			{
				// Only these two attributes are requested, and the loop below reads nothing else.
				result.Configure().PropertiesToLoad.Add("SamAccountName");
				result.Configure().PropertiesToLoad.Add("Name");
				try
				{
					// Only COM errors raised while enumerating are converted to
					// WelvaliaActiveDirectoryException. Errors from opening the root entry or
					// building the searcher propagate unchanged.
					foreach (System.DirectoryServices.SearchResult srEntry in result)
					{
						Logger.Trace("Processing search result: {0}", srEntry.Path);
						using (var group = srEntry.GetDirectoryEntry())
						{
							var groupInfo = new Group
							{
								Name = group.Properties["SamAccountName"].Value.ToString(),
								DisplayName = group.Properties["Name"].Value.ToString()
							};
							Logger.Trace("Group: {0}, {1}", groupInfo.Name, groupInfo.DisplayName);
							groupsList.Add(groupInfo);
						}
					}
				}
				catch (COMException ex)
				{
					throw new WelvaliaActiveDirectoryException(ex.Message);
				}
			}
			// Sorting happens after the directory objects are disposed and uses the
			// culture-sensitive comparison of string.CompareTo.
			groupsList.Sort((g1, g2) => g1.DisplayName.CompareTo(g2.DisplayName));
			return groupsList;
		}

		public bool IsInGroup(UserRealm_WithRegParams realm, string username, string group)
		{
			var trustedDomain = Core.Realms.CoreRealmUtils.ToTrustedDomainOrNull(realm, _realmStorage);
			if (trustedDomain == null)
			{
				Logger.Trace("User is not in group {0} (because trusted domain not found): {1}", group, LogStrings.UserAndRealm(username, realm));
				return false;
			}
			var isInGroup = _domainHelper.VerifyGroupMembership(trustedDomain + "\\" + username, group);
			Logger.Trace("User {0} is in group {1}: {2}", LogStrings.UserAndRealm(username, realm), group, isInGroup);
			return isInGroup;
		}
	}
}
