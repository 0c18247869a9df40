/*
 * Plain interface, with no WCF attributes, for reading schema properties and groups, invalidating
 * one cached user and checking a phone number against a two-letter ISO region name.
 */
using System.Collections.Generic;

using WELVALIA.Services.Interfaces.ApiDTOs;
using WELVALIA.Services.Interfaces.DTOs;


namespace WELVALIA.Services.Interfaces.Services
{
    public interface ISystemManagementService {
        IList<SchemaProperty> GetPropertiesForCustomizableFields(bool preferred, CustomizableFieldTypes fieldType);
        IList<Group> GetGroups();
        IList<SchemaProperty> GetUserProperties();
        void InvalidateCachedUser(UserRealm realm, string username);
        PhoneNumberResult CheckPhoneNumber(string phoneNumber, string twoLetterIsoRegionName);        
    }
}
