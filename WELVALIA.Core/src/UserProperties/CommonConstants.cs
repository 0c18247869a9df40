/*
 * Maps each customizable field type to the Active Directory attribute names preferred for it.
 */
using WELVALIA.Services.Interfaces.DTOs;

namespace WELVALIA.Core.UserProperties
{
    internal class CommonConstants
    {
        public static readonly string[] PreferredAdSchemaPropertiesForMobileNumber = { "mobile", "pager" };
        public static readonly string[] PreferredAdSchemaPropertiesForEmail = { "mail" };
        public static readonly string[] PreferredAdSchemaPropertiesForDisplayname = { "displayName", "displayNamePrintable" };

        /// <summary>
        /// Returns the shared static array itself rather than a copy, so a caller that writes into
        /// it changes the list for every later call. Unmapped field types give null. Example: Email
        /// yields {"mail"}.
        /// </summary>
        public static string[] FieldTypeToAttributeList(CustomizableFieldTypes fieldType)
        {
            switch (fieldType)
            {
                case CustomizableFieldTypes.MobileNumber:
                    return PreferredAdSchemaPropertiesForMobileNumber;
                case CustomizableFieldTypes.Email:
                    return PreferredAdSchemaPropertiesForEmail;
                case CustomizableFieldTypes.DisplayName:
                    return PreferredAdSchemaPropertiesForDisplayname;
                default:
                    return null;
            }
        }
    }
}
