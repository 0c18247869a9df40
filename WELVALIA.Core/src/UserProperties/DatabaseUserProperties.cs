/*
 * Implements IUserProperties with no backing store. Lookups of all schema properties and of
 * per-user values always return null. The customizable-field query instead filters one hard-coded
 * list of directory attribute names and display names against the caller's preferred names. The
 * class keeps no state except the logger, so its methods can be called in any order and each call
 * gives the same result for the same arguments.
 */
using System.Collections.Generic;
using System.Linq;
using WELVALIA.Services.Interfaces.DTOs;
using WELVALIA.Utilities;
using WELVALIA.Utilities.Realms;
using NLog;

namespace WELVALIA.Core.UserProperties
{
    /// <summary>
    /// Independent implementation for database domains.
    /// Manages the predefined list of properties for different database domain types
    /// </summary>
    internal class DatabaseUserProperties : IUserProperties
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Returns null rather than an empty list, so callers must check for null before
        /// enumerating. Writing the trace message is the only side effect.
        /// </summary>
        public IList<SchemaProperty> GetAllProperties()
        {
            Logger.Trace("No user properties are supported in standalone mode");
            return null;
        }

        /// <summary>
        /// Entries are chosen by membership alone. When preferredOnly is true, an entry is kept if
        /// its Name appears in preferredProperties; when it is false, an entry is kept if its Name
        /// does not appear there. Two calls with the same array therefore split the fixed list with
        /// no overlap and no entry left out. Matching uses default string equality, so case must
        /// agree exactly: "Mail" does not match "mail". Names that are not in the list are ignored,
        /// and duplicates in the array change nothing. A null array makes Contains throw
        /// ArgumentNullException.
        /// </summary>
        public IList<SchemaProperty> GetPropertiesForCustomizableFields(string[] preferredProperties, bool preferredOnly)
        {
            Logger.Trace("Returning pre-defined customizable fields properties for standalone mode");
            // The list is built anew on every call, so a caller can modify the returned list
            // without affecting later calls. Results follow this list's order, not the order of
            // preferredProperties. For example, with {"sn", "mail"} and preferredOnly true the
            // result is mail then sn; with preferredOnly false it is every other entry, starting
            // with cn. With an empty array, true gives an empty list and false gives the whole
            // list.
            return new List<SchemaProperty>
                {
                new SchemaProperty { Name = "cn", DisplayName = "Common-Name" },
                new SchemaProperty { Name = "sAMAccountName", DisplayName = "SAM-Account-Name" },
                new SchemaProperty { Name = "aCSPolicyName", DisplayName = "ACS-Policy-Name" },
                new SchemaProperty { Name = "adminDescription", DisplayName = "Admin-Description" },
                new SchemaProperty { Name = "adminDisplayName", DisplayName = "Admin-Display-Name" },
                new SchemaProperty { Name = "c", DisplayName = "Country-Name" },
                new SchemaProperty { Name = "co", DisplayName = "Text-Country" },
                new SchemaProperty { Name = "comment", DisplayName = "User-Comment" },
                new SchemaProperty { Name = "company", DisplayName = "Company" },
                new SchemaProperty { Name = "department", DisplayName = "Department" },
                new SchemaProperty { Name = "desktopProfile", DisplayName = "Desktop-Profile" },
                new SchemaProperty { Name = "displayName", DisplayName = "Display-Name" },
                new SchemaProperty { Name = "displayNamePrintable", DisplayName = "Display-Name-Printable" },
                new SchemaProperty { Name = "division", DisplayName = "Division" },
                new SchemaProperty { Name = "employeeID", DisplayName = "Employee-ID" },
                new SchemaProperty { Name = "employeeNumber", DisplayName = "Employee-Number" },
                new SchemaProperty { Name = "employeeType", DisplayName = "Employee-Type" },
                new SchemaProperty { Name = "facsimileTelephoneNumber", DisplayName = "Facsimile-Telephone-Number" },
                new SchemaProperty { Name = "gecos", DisplayName = "Gecos" },
                new SchemaProperty { Name = "generationQualifier", DisplayName = "Generation-Qualifier" },
                new SchemaProperty { Name = "givenName", DisplayName = "Given-Name" },
                new SchemaProperty { Name = "homeDirectory", DisplayName = "Home-Directory" },
                new SchemaProperty { Name = "homeDrive", DisplayName = "Home-Drive" },
                new SchemaProperty { Name = "homePhone", DisplayName = "Phone-Home-Primary" },
                new SchemaProperty { Name = "homePostalAddress", DisplayName = "Address-Home" },
                new SchemaProperty { Name = "info", DisplayName = "Comment" },
                new SchemaProperty { Name = "initials", DisplayName = "Initials" },
                new SchemaProperty { Name = "ipPhone", DisplayName = "Phone-Ip-Primary" },
                new SchemaProperty { Name = "l", DisplayName = "Locality-Name" },
                new SchemaProperty { Name = "legacyExchangeDN", DisplayName = "Legacy-Exchange-DN" },
                new SchemaProperty { Name = "loginShell", DisplayName = "LoginShell" },
                new SchemaProperty { Name = "mail", DisplayName = "E-mail-Addresses" },
                new SchemaProperty { Name = "middleName", DisplayName = "Other-Name" },
                new SchemaProperty { Name = "mobile", DisplayName = "Phone-Mobile-Primary" },
                new SchemaProperty { Name = "msDS-LastKnownRDN", DisplayName = "ms-DS-Last-Known-RDN" },
                new SchemaProperty { Name = "msDS-PhoneticCompanyName", DisplayName = "ms-DS-Phonetic-Company-Name" },
                new SchemaProperty { Name = "msDS-PhoneticDepartment", DisplayName = "ms-DS-Phonetic-Department" },
                new SchemaProperty { Name = "msDS-PhoneticDisplayName", DisplayName = "ms-DS-Phonetic-Display-Name" },
                new SchemaProperty { Name = "msDS-PhoneticFirstName", DisplayName = "ms-DS-Phonetic-First-Name" },
                new SchemaProperty { Name = "msDS-PhoneticLastName", DisplayName = "ms-DS-Phonetic-Last-Name" },
                new SchemaProperty { Name = "msDS-PrincipalName", DisplayName = "ms-DS-Principal-Name" },
                new SchemaProperty { Name = "msDS-SourceObjectDN", DisplayName = "ms-DS-Source-Object-DN" },
                new SchemaProperty { Name = "msExchAssistantName", DisplayName = "ms-Exch-Assistant-Name" },
                new SchemaProperty { Name = "msExchHouseIdentifier", DisplayName = "ms-Exch-House-Identifier" },
                new SchemaProperty { Name = "msIIS-FTPDir", DisplayName = "ms-IIS-FTP-Dir" },
                new SchemaProperty { Name = "msIIS-FTPRoot", DisplayName = "ms-IIS-FTP-Root" },
                new SchemaProperty { Name = "msRADIUS-FramedInterfaceId", DisplayName = "ms-RADIUS-FramedInterfaceId" },
                new SchemaProperty { Name = "msRADIUS-FramedIpv6Prefix", DisplayName = "ms-RADIUS-FramedIpv6Prefix" },
                new SchemaProperty { Name = "msRADIUS-SavedFramedInterfaceId", DisplayName = "ms-RADIUS-SavedFramedInterfaceId" },
                new SchemaProperty { Name = "msRADIUS-SavedFramedIpv6Prefix", DisplayName = "ms-RADIUS-SavedFramedIpv6Prefix" },
                new SchemaProperty { Name = "msRADIUSCallbackNumber", DisplayName = "msRADIUSCallbackNumber" },
                new SchemaProperty { Name = "msRASSavedCallbackNumber", DisplayName = "msRASSavedCallbackNumber" },
                new SchemaProperty { Name = "msSFU30Name", DisplayName = "msSFU-30-Name" },
                new SchemaProperty { Name = "msSFU30NisDomain", DisplayName = "msSFU-30-Nis-Domain" },
                new SchemaProperty { Name = "msTSHomeDirectory", DisplayName = "ms-TS-Home-Directory" },
                new SchemaProperty { Name = "msTSHomeDrive", DisplayName = "ms-TS-Home-Drive" },
                new SchemaProperty { Name = "msTSInitialProgram", DisplayName = "ms-TS-Initial-Program" },
                new SchemaProperty { Name = "msTSLicenseVersion", DisplayName = "MS-TS-LicenseVersion" },
                new SchemaProperty { Name = "msTSLicenseVersion2", DisplayName = "MS-TS-LicenseVersion2" },
                new SchemaProperty { Name = "msTSLicenseVersion3", DisplayName = "MS-TS-LicenseVersion3" },
                new SchemaProperty { Name = "msTSLicenseVersion4", DisplayName = "MS-TS-LicenseVersion4" },
                new SchemaProperty { Name = "msTSManagingLS", DisplayName = "MS-TS-ManagingLS" },
                new SchemaProperty { Name = "msTSManagingLS2", DisplayName = "MS-TS-ManagingLS2" },
                new SchemaProperty { Name = "msTSManagingLS3", DisplayName = "MS-TS-ManagingLS3" },
                new SchemaProperty { Name = "msTSManagingLS4", DisplayName = "MS-TS-ManagingLS4" },
                new SchemaProperty { Name = "msTSProfilePath", DisplayName = "ms-TS-Profile-Path" },
                new SchemaProperty { Name = "msTSWorkDirectory", DisplayName = "ms-TS-Work-Directory" },
                new SchemaProperty { Name = "name", DisplayName = "RDN" },
                new SchemaProperty { Name = "pager", DisplayName = "Phone-Pager-Primary" },
                new SchemaProperty { Name = "personalTitle", DisplayName = "Personal-Title" },
                new SchemaProperty { Name = "physicalDeliveryOfficeName", DisplayName = "Physical-Delivery-Office-Name" },
                new SchemaProperty { Name = "postalCode", DisplayName = "Postal-Code" },
                new SchemaProperty { Name = "preferredLanguage", DisplayName = "preferredLanguage" },
                new SchemaProperty { Name = "primaryInternationalISDNNumber", DisplayName = "Phone-ISDN-Primary" },
                new SchemaProperty { Name = "primaryTelexNumber", DisplayName = "Telex-Primary" },
                new SchemaProperty { Name = "profilePath", DisplayName = "Profile-Path" },
                new SchemaProperty { Name = "scriptPath", DisplayName = "Script-Path" },
                new SchemaProperty { Name = "sn", DisplayName = "Surname" },
                new SchemaProperty { Name = "st", DisplayName = "State-Or-Province-Name" },
                new SchemaProperty { Name = "street", DisplayName = "Street-Address" },
                new SchemaProperty { Name = "streetAddress", DisplayName = "Address" },
                new SchemaProperty { Name = "telephoneNumber", DisplayName = "Telephone-Number" },
                new SchemaProperty { Name = "textEncodedORAddress", DisplayName = "Text-Encoded-OR-Address" },
                new SchemaProperty { Name = "title", DisplayName = "Title" },
                new SchemaProperty { Name = "unixHomeDirectory", DisplayName = "UnixHomeDirectory" },
                new SchemaProperty { Name = "userParameters", DisplayName = "User-Parameters" },
                new SchemaProperty { Name = "userPrincipalName", DisplayName = "User-Principal-Name" },
                new SchemaProperty { Name = "userSharedFolder", DisplayName = "User-Shared-Folder" },
                new SchemaProperty { Name = "userWorkstations", DisplayName = "User-Workstations" },
                new SchemaProperty { Name = "wWWHomePage", DisplayName = "WWW-Home-Page" }
            }.Where(p => preferredProperties.Contains(p.Name) == preferredOnly).ToList();
        }

        /// <summary>
        /// The result never depends on realm, username or property; those values are only formatted
        /// into the trace message. The null return is what the log text describes as the user not
        /// having the property.
        /// </summary>
        public string GetValueOrNull(RealmKey realm, string username, string property)
        {
            Logger.Trace("User properties are not supported in database - returning that user does not have the property {0}: {1}", property, LogStrings.UserAndRealm(username, realm));
            return null;
        }

        // Maps to ActiveDirectoryFactoryBase.SameTypeOfAttribute: return false if the property needs to be handled differently
        //     for this domain type. Currently no Databse properties need it
        public bool? IsPropertyUsable(string name)
        {
            // Returns null for every name without reading it, so no property is ever reported as
            // usable (true) or as needing different handling (false).
            return null;
        }


    }
}
