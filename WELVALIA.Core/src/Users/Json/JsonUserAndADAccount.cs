using WELVALIA.Core.Users.AD;
using PhoneNumbers;
using System.DirectoryServices;
using System.DirectoryServices.AccountManagement;

namespace WELVALIA.Core.Users.Json
{
    /// <summary>
    /// This class bundles the data object together so it eases the filtering of the data.
    /// </summary>
    public class JsonUserAndADAccount
    {
        /// <summary>
        /// Create object of this user mock
        /// </summary>
        /// <param name="data"></param>
        /// <param name="settings"></param>
        public JsonUserAndADAccount(JsonUserDataStorageObject data, InMemoryADUserAccount settings)
        {
            // Both references are stored as given, so later changes to either object show through
            // this pair.
            DataObject = data;
            ADUser = settings;
        }

        /// <summary>
        /// User mock
        /// </summary>
        public JsonUserDataStorageObject DataObject { get; set; }

        /// <summary>
        /// Ad account of this user mock
        /// </summary>
        public InMemoryADUserAccount ADUser { get; set; }
    }
}
