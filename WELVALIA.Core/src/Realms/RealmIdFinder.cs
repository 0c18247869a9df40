using System;
using System.Collections.Generic;
using System.Linq;
using WELVALIA.Core.Storage;
using WELVALIA.Services.Interfaces.ApiDTOs;
using NLog;

namespace WELVALIA.Core.Realms
{
    /// <summary>
    /// Supports finding of a realm's ID by realm name.
    /// </summary>
    internal class RealmIdFinder
    {
        #region Private fields

        private readonly IStorageProvider storageProvider;

        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        #endregion

        #region Constructors

        public RealmIdFinder(IStorageProvider storageProvider)
        {
            this.storageProvider = storageProvider;
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Returns null on every failure: blank name, no match, more than one match, blank ID, or
        /// an ID that is not a GUID.
        /// </summary>
        public RealmIdResult GetRealmId_OrNull(string realmName)
        {
            if (string.IsNullOrWhiteSpace(realmName))
            {
                Logger.Trace("No realm name provided");
                return null;
            }

            Logger.Trace("Finding realm ID for realm name: {0}", realmName);

            // Only auth realms with custom naming are considered; the name matches either FQDN or
            // NetBIOS, ignoring case.
            var realmsFound = storageProvider.Get()
                .realmStorage.GetRealms(withOrganizationalUnits: false)
                .Where(r => r.Key.Type == "auth")
                .Where(r => r.Settings.NameMode == RealmNameMode.AD)
                .Where(r => string.Equals(r.Settings.Name_Fqdn, realmName, StringComparison.InvariantCultureIgnoreCase) || string.Equals(r.Settings.Name_Netbios, realmName, StringComparison.InvariantCultureIgnoreCase))
                .ToList();

            foreach (var realm in realmsFound)
            {
                Logger.Trace("Found stored realm: {0}, {1}, {2}", realm.Key.Text, realm.Name, realm.NameSuffix);
            }

            if (realmsFound.Count == 0) // no domain found
            {
                Logger.Trace("No realm found");
                return null;
            }
            // An ambiguous match yields null rather than picking one.
            if (realmsFound.Count > 1) // multiple domains found; should NOT be possible
            {
                Logger.Trace("Multiple realms found, ignoring");
                return null;
            }
		// One domain found
            var realmFound = realmsFound[0];
            var realmId = realmFound.Key.Id;
            if (String.IsNullOrWhiteSpace(realmId))
            {
                Logger.Trace("Invalid ID in storage");
                return null;
            }

            // Check whether the ID found is GUID
            // We get only domain GUIDs, realms not based on domains should not be checked to be GUIDs
            // In case that there could be other types of trusted realms added, we need to modify this part
            if (!Guid.TryParseExact(realmId, "D", out _))
            {
                Logger.Trace($"ID is not GUID. Currently, only finding of domain GUIDs is supported");
                return null;
            }

            Logger.Trace("Found ID: {0}", realmId);

            var allNames = new List<string>();
            if (realmFound.Settings.Name_Fqdn != null) allNames.Add(realmFound.Settings.Name_Fqdn);
            if (realmFound.Settings.Name_Netbios != null) allNames.Add(realmFound.Settings.Name_Netbios);

            return new RealmIdResult
            {
                RealmId = realmId,
                RealmName = realmFound.Name,
                Category = realmFound.Category,
                AllNames = allNames
            };
        }

        #endregion
    }
}
