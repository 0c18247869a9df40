/*
 * Static helpers for directory storage: spotting a repeated hash code, renaming one directory
 * object found by category and common name, and starting replication in the background when the
 * domain allows it.
 */
using WELVALIA.Utilities.Network;
using NLog;
using System.Collections.Generic;
using System.DirectoryServices;
using System.Linq;
using System.Threading.Tasks;
using AD = WELVALIA.Utilities.Network.DomainHelper;

namespace WELVALIA.Core.Storage
{
    public static class AdStorageHelper
    {
        public static readonly string CnfSuffix = "CNF:";
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public static bool HasDuplicates(IEnumerable<int> hashCodes)
        {
            var knownKeys = new HashSet<int>();
            // Add returns false for a value already seen, so Any stops at the first repeat: for 3,
            // 5, 3 the third Add fails and the result is true, and an empty sequence gives false.
            return hashCodes.Any(hashCode => !knownKeys.Add(hashCode));
        }

        public static void RenameAlrilixAdObject(string objectCategory, DirectoryEntry directoryEntry, string originalCommonName, string commonNameToRename)
        {
            // Both values are escaped for LDAP filter syntax, so parentheses or asterisks in a
            // name are matched literally.
            using (var search = new DirectorySearcherWithoutLimits(
                "(&(objectCategory=" + AD.EscapeLdapSearchFilter(objectCategory) + ")(cn=" + AD.EscapeLdapSearchFilter(originalCommonName) + "))",
                directoryEntry))
            {
                using (var res = search.GetSingle().GetDirectoryEntry())
                {
                    Logger.Info("Renaming duplicate object from category '" + objectCategory + "' with common name " + originalCommonName + " to " + commonNameToRename + ".");
                    // The new name is escaped for distinguished-name use before being used in
                    // the relative name.
                    res.Rename("CN=" + AD.EscapeCommonNamePart(commonNameToRename));
                    res.CommitChanges();
                    Logger.Info("Renaming from " + originalCommonName + " to " + commonNameToRename + " successful.");
                }
            }
        }

        public static void RunReplication(AD domainHelper)
        {
            if (AD.CanDoAdReplication)
            {
                // The started task isn't kept, so the caller neither waits for the replication nor
                // sees its failure.
                Task.Run(() => domainHelper.RunReplication());
            }
        }
    }
}
