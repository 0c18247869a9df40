/*
 * Lists schema properties, picks those for customizable fields from a preferred list, reads a
 * user's property value, which may be null, and gives a nullable usability flag.
 */
using System.Collections.Generic;
using WELVALIA.Services.Interfaces.DTOs;
using WELVALIA.Utilities.Realms;

namespace WELVALIA.Core.UserProperties
{
    public interface IUserProperties
    {
        IList<SchemaProperty> GetAllProperties();
        IList<SchemaProperty> GetPropertiesForCustomizableFields(string[] preferredProperties, bool preferredOnly);
        string GetValueOrNull(RealmKey realm, string username, string property);
        bool? IsPropertyUsable(string name);
    }
}
