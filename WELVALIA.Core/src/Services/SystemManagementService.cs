/*
 * Answers schema, group, cached-user and phone-number queries by reading the storage of the
 * current integration mode on every call.
 */
using System.Collections.Generic;
using WELVALIA.Core.PhoneNumber;
using WELVALIA.Core.Storage;
using WELVALIA.Core.UserProperties;
using WELVALIA.Services.Interfaces.ApiDTOs;
using WELVALIA.Services.Interfaces.DTOs;
using WELVALIA.Services.Interfaces.Services;
using WELVALIA.Utilities.Realms;

namespace WELVALIA.Core.Services
{
    /// <summary>
    /// Directory schema, groups, cached users and phone number checks, each answered from the
    /// storage of the current integration mode.
    /// </summary>
    public class SystemManagementService : ISystemManagementService
    {
        private readonly IStorageProvider _storageProvider;

        public SystemManagementService(IStorageProvider storageProvider)
        {
            _storageProvider = storageProvider;
        }

        public IList<SchemaProperty> GetPropertiesForCustomizableFields(bool preferred, CustomizableFieldTypes fieldType)
        {
            // The field type is first mapped to its list of directory attributes.
            return _storageProvider.Get().userProperties.GetPropertiesForCustomizableFields(CommonConstants.FieldTypeToAttributeList(fieldType), preferred);
        }

        public IList<Group> GetGroups()
        {
            return _storageProvider.Get().groups.GetGroups();
        }

        public IList<SchemaProperty> GetUserProperties()
        {
            return _storageProvider.Get().userProperties.GetAllProperties();
        }

        public void InvalidateCachedUser(UserRealm realm, string username)
        {
            // Defaults are added before the realm key is extracted, so the cached entry is found
            // under the same key it was stored with.
            realm = RealmUtils.AddRealmDefaults(realm);
            _storageProvider.Get().userStorage.InvalidateCached(realm.ExtractRealmKey(), username);
        }

        public PhoneNumberResult CheckPhoneNumber(string phoneNumber, string twoLetterIsoRegionName)
        {
            // A new checker is built for each call, bound to the given two-letter region.
            return new CountryPhoneNumberChecker(twoLetterIsoRegionName).EvaluateNumber(phoneNumber);
        }
    }
}
