using WELVALIA.Core.Users;
using System.Linq;

namespace WELVALIA.Core.Realms.Import
{
    /// <summary>
    /// One user read from an import file, together with the matching stored user if one was found.
    /// </summary>
    internal class RealmImportEntry
    {
        /// <summary>
        /// User affected by the import.
        /// </summary>
        public WELVALIAUser Found { get; set; }
        /// <summary>
        /// Name from the import file.
        /// </summary>
        public string UserName { get; set; }
        /// <summary>
        /// Phone number from the import file.
        /// </summary>
        public string UserPhone { get; set; }
        /// <summary>
        /// Email from the import file.
        /// </summary>
        public string UserEmail { get; set; }
        /// <summary>
        /// Displayname from the import file.
        /// </summary>
        public string UserDisplayname { get; set; }
    }
}
