using WELVALIA.Core.Users.AD;
using WELVALIA.Services.Interfaces.DTOs;
using WELVALIA.Services.Interfaces.Exceptions;
using System.Collections.Generic;
using System.DirectoryServices;
using NLog;
using System;
using System.Runtime.InteropServices;
using WELVALIA.Utilities.Network;

namespace WELVALIA.Core.Realms
{
	/// <summary>
	/// Gets organizational units available in the current domain.
	/// Only the founded domain itself considered, no descendant or parent organizational units.
	/// </summary>
	public static class CurrentDomainOrganizationalUnits
	{
	    #region Private fields

	    private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

	    #endregion

        #region Public methods

        /// <summary>
        /// Gets organizational units available in the current domain.
        /// Only the founded domain itself considered, no descendant or parent organizational units.
        /// </summary>
        /// <param name="domainHelper">Domain helper used for lookups.</param>
        /// <returns>List of organizational units available in the current domain.</returns>
        public static IEnumerable<OrganizationalUnit> GetOrganizationalUnits(DomainHelper domainHelper)
		{
			// Matches organizational units and also containers named Users.
			var filter = "(|(objectCategory=organizationalUnit)(cn=Users)(|(objectClass=organizationalUnit)))";

            Logger.Trace("Getting organizational units from AD");

            return GetOrganizationalUnitsRec(domainHelper, filter, null);
		}

        #endregion

        #region Private methods		

        /// <summary>
        /// Walks the tree depth-first, one level per call; a null adspath starts at the domain root
        /// entry.
        /// </summary>
        private static IEnumerable<OrganizationalUnit> GetOrganizationalUnitsRec(DomainHelper domainHelper, string filter, string adspath = null)
		{
			var ous = new List<OrganizationalUnit>();

			try
			{
				using (var usersPath = adspath == null
					? domainHelper.GetDirectoryEntry(null, true)
				    : domainHelper.GetRawDirectoryEntry(adspath))
				using (var deSearcher = new DirectorySearcherWithoutLimits(filter, usersPath))
				{
					// OneLevel keeps each search to direct children; deeper levels come from the
					// recursive call, so each OU appears once under its parent.
					deSearcher.Configure().SearchScope = SearchScope.OneLevel;
					deSearcher.Configure().PropertiesToLoad.Add("name");
					deSearcher.Configure().PropertiesToLoad.Add("distinguishedName");
					deSearcher.Configure().PropertiesToLoad.Add("adspath");
					deSearcher.Configure().PropertiesToLoad.Add("canonicalName");
				    deSearcher.Configure().PropertiesToLoad.Add("objectGUID");

					foreach (SearchResult result in deSearcher)
					{
						var ouName = (string) result.Properties.GetFirstOrNull("name");
						var fullName = (string) result.Properties.GetFirstOrNull("distinguishedName");

						if (ouName != null && OuNameFilter.IsNameAllowed(ouName))
						{
							// Reuses the adspath parameter for the child path; later iterations
							// overwrite it, which does not affect the search already built from
							// it.
							adspath = (string) result.Properties.GetFirstOrNull("adspath");
					        var objectGuid = (byte[]) result.Properties.GetFirstOrNull("objectGUID");

							var ouList = GetOrganizationalUnitsRec(domainHelper, filter, adspath);
					        var ou = new OrganizationalUnit
					        {
					            Name = ouName,
					            OrganizationalUnits = ouList,
					            StructurePath = adspath
					        };
                            // Without objectGUID a generated GUID is used, so that value is not
                            // stable between reads.
                            ou.Guid = objectGuid != null ? new Guid(objectGuid).ToString() : ou.GenerateGuid();

							ous.Add(ou);
						}
					}

					return ous;
				}
			}
			catch (COMException e)
			{
				// Directory COM failures surface as WelvaliaActiveDirectoryException carrying only
				// the message; nested calls wrap them inside the same catch.
				throw new WelvaliaActiveDirectoryException(e.Message);
			}
		}

        #endregion
    }
}
