/*
 * A fake system-management service that returns fixed directory data and logs each call at Info
 * level. The schema-property call builds two new lists on every call, a preferred pair and a long
 * list of other user attributes, and wraps them in an AllowedSchemaPropertyCollection. The AD
 * groups and the user class properties are small fixed sets, name translation hands back its
 * input, and cache invalidation only logs. Nothing is cached or shared between calls except the
 * static logger.
 */
using System.Collections.Generic;

using WELVALIA.Services.Interfaces.DTOs;
using WELVALIA.Services.Interfaces.Services;

using NLog;

namespace WELVALIA.Services.Shared.Stubbed
{
    /// <summary>
    /// Implements ISystemManagementService with canned results on top of RetryableStubbedService
    /// and keeps no instance state of its own.
    /// </summary>
    public class StubbedSystemManagementService : RetryableStubbedService, ISystemManagementService
    {
        /// <summary>
        /// The constructor only logs. The static Logger declared at the end of the class is already
        /// set by then, because static field initialisers run before any instance constructor.
        /// </summary>
        public StubbedSystemManagementService()
        {
            Logger.Info("Initialising stubbed system management service.");
        }

        /// <summary>
        /// Returns the attributes allowed to hold a mobile number, split into preferred and other
        /// entries. Nothing is queried, so every call yields the same content in new list
        /// instances.
        /// </summary>
        public AllowedSchemaPropertyCollection GetAllowedSchemaPropertiesForMobileNumber()
        {
            // Every method here logs at Info, so each stubbed answer leaves a trace in the log.
            Logger.Info("Returning stubbed allowed schema properties for mobile number...");

            // Exactly two preferred entries, mobile first and pager second, each with DataType,
            // Name and DisplayName set.
            List<SchemaProperty> prefferedProperties = new List<SchemaProperty>
                                                           {
                                                               new SchemaProperty
                                                                   {
                                                                       // Only some entries in these lists set DataType; the
                                                                       // ones that omit it keep the SchemaProperty default.
                                                                       DataType = "StubbedString",
                                                                       Name = "mobile",
                                                                       DisplayName = "Phone-Mobile-Primary",
                                                                   },
                                                               new SchemaProperty
                                                                   {
                                                                       DataType = "StubbedString",
                                                                       Name = "pager",
                                                                       DisplayName = "Phone-Pager-Primary",
                                                                   }
                                                           };
            // The first six and the last four entries set DataType to StubbedString, while all the
            // entries between them set only Name and DisplayName, so code that reads DataType must
            // cope with the unset default. No Name repeats within or across the two lists, so a
            // consumer keying on Name sees no collisions.
            List<SchemaProperty> otherAllowedProperties = new List<SchemaProperty>
            {
                new SchemaProperty {DataType = "StubbedString", Name = "cn", DisplayName = "Common-Name",},
                new SchemaProperty {DataType = "StubbedString", Name = "sAMAccountName", DisplayName = "SAM-Account-Name",},
                new SchemaProperty {DataType = "StubbedString", Name = "aCSPolicyName", DisplayName = "ACS-Policy-Name",},
                new SchemaProperty {DataType = "StubbedString", Name = "adminDescription", DisplayName = "Admin-Description",},
                new SchemaProperty {DataType = "StubbedString", Name = "adminDisplayName", DisplayName = "Admin-Display-Name",},
                new SchemaProperty {DataType = "StubbedString", Name = "c", DisplayName = "Country-Name",},
                new SchemaProperty {Name = "co", DisplayName = "Text-Country",},
                new SchemaProperty {Name = "comment", DisplayName = "User-Comment",},
                new SchemaProperty {Name = "company", DisplayName = "Company",},
                new SchemaProperty {Name = "department", DisplayName = "Department",},
                new SchemaProperty {Name = "desktopProfile", DisplayName = "Desktop-Profile",},
                new SchemaProperty {Name = "displayName", DisplayName = "Display-Name",},
                new SchemaProperty {Name = "displayNamePrintable", DisplayName = "Display-Name-Printable",},
                new SchemaProperty {Name = "division", DisplayName = "Division",},
                new SchemaProperty {Name = "employeeID", DisplayName = "Employee-ID",},
                new SchemaProperty {Name = "employeeNumber", DisplayName = "Employee-Number",},
                new SchemaProperty {Name = "employeeType", DisplayName = "Employee-Type",},
                new SchemaProperty {Name = "alrilixAuthenticationData", DisplayName = "alrilixAuthenticationData",},
                new SchemaProperty {Name = "facsimileTelephoneNumber", DisplayName = "Facsimile-Telephone-Number",},
                new SchemaProperty {Name = "gecos", DisplayName = "Gecos",},
                new SchemaProperty {Name = "generationQualifier", DisplayName = "Generation-Qualifier",},
                new SchemaProperty {Name = "givenName", DisplayName = "Given-Name",},
                new SchemaProperty {Name = "homeDirectory", DisplayName = "Home-Directory",},
                new SchemaProperty {Name = "homeDrive", DisplayName = "Home-Drive",},
                new SchemaProperty {Name = "homePhone", DisplayName = "Phone-Home-Primary",},
                new SchemaProperty {Name = "homePostalAddress", DisplayName = "Address-Home",},
                new SchemaProperty {Name = "info", DisplayName = "Comment",},
                new SchemaProperty {Name = "initials", DisplayName = "Initials",},
                new SchemaProperty {Name = "ipPhone", DisplayName = "Phone-Ip-Primary",},
                new SchemaProperty {Name = "l", DisplayName = "Locality-Name",},
                new SchemaProperty {Name = "legacyExchangeDN", DisplayName = "Legacy-Exchange-DN",},
                new SchemaProperty {Name = "loginShell", DisplayName = "LoginShell",},
                new SchemaProperty {Name = "mail", DisplayName = "E-mail-Addresses",},
                new SchemaProperty {Name = "middleName", DisplayName = "Other-Name",},
                new SchemaProperty {Name = "msDS-LastKnownRDN", DisplayName = "ms-DS-Last-Known-RDN",},
                new SchemaProperty {Name = "msDS-PhoneticCompanyName", DisplayName = "ms-DS-Phonetic-Company-Name",},
                new SchemaProperty {Name = "msDS-PhoneticDepartment", DisplayName = "ms-DS-Phonetic-Department",},
                new SchemaProperty {Name = "msDS-PhoneticDisplayName", DisplayName = "ms-DS-Phonetic-Display-Name",},
                new SchemaProperty {Name = "msDS-PhoneticFirstName", DisplayName = "ms-DS-Phonetic-First-Name",},
                new SchemaProperty {Name = "msDS-PhoneticLastName", DisplayName = "ms-DS-Phonetic-Last-Name",},
                new SchemaProperty {Name = "msDS-PrincipalName", DisplayName = "ms-DS-Principal-Name",},
                new SchemaProperty {Name = "msDS-SourceObjectDN", DisplayName = "ms-DS-Source-Object-DN",},
                new SchemaProperty {Name = "msExchAssistantName", DisplayName = "ms-Exch-Assistant-Name",},
                new SchemaProperty {Name = "msExchHouseIdentifier", DisplayName = "ms-Exch-House-Identifier",},
                new SchemaProperty {Name = "msIIS-FTPDir", DisplayName = "ms-IIS-FTP-Dir",},
                new SchemaProperty {Name = "msIIS-FTPRoot", DisplayName = "ms-IIS-FTP-Root",},
                new SchemaProperty {Name = "msRADIUS-FramedInterfaceId", DisplayName = "ms-RADIUS-FramedInterfaceId",},
                new SchemaProperty {Name = "msRADIUS-FramedIpv6Prefix", DisplayName = "ms-RADIUS-FramedIpv6Prefix",},
                new SchemaProperty {Name = "msRADIUS-SavedFramedInterfaceId", DisplayName = "ms-RADIUS-SavedFramedInterfaceId",},
                new SchemaProperty {Name = "msRADIUS-SavedFramedIpv6Prefix", DisplayName = "ms-RADIUS-SavedFramedIpv6Prefix",},
                new SchemaProperty {Name = "msRADIUSCallbackNumber", DisplayName = "msRADIUSCallbackNumber",},
                new SchemaProperty {Name = "msRASSavedCallbackNumber", DisplayName = "msRASSavedCallbackNumber",},
                new SchemaProperty {Name = "msSFU30Name", DisplayName = "msSFU-30-Name",},
                new SchemaProperty {Name = "msSFU30NisDomain", DisplayName = "msSFU-30-Nis-Domain",},
                new SchemaProperty {Name = "msTSHomeDirectory", DisplayName = "ms-TS-Home-Directory",},
                new SchemaProperty {Name = "msTSHomeDrive", DisplayName = "ms-TS-Home-Drive",},
                new SchemaProperty {Name = "msTSInitialProgram", DisplayName = "ms-TS-Initial-Program",},
                new SchemaProperty {Name = "msTSLicenseVersion", DisplayName = "MS-TS-LicenseVersion",},
                new SchemaProperty {Name = "msTSLicenseVersion2", DisplayName = "MS-TS-LicenseVersion2",},
                new SchemaProperty {Name = "msTSLicenseVersion3", DisplayName = "MS-TS-LicenseVersion3",},
                new SchemaProperty {Name = "msTSLicenseVersion4", DisplayName = "MS-TS-LicenseVersion4",},
                new SchemaProperty {Name = "msTSManagingLS", DisplayName = "MS-TS-ManagingLS",},
                new SchemaProperty {Name = "msTSManagingLS2", DisplayName = "MS-TS-ManagingLS2",},
                new SchemaProperty {Name = "msTSManagingLS3", DisplayName = "MS-TS-ManagingLS3",},
                new SchemaProperty {Name = "msTSManagingLS4", DisplayName = "MS-TS-ManagingLS4",},
                new SchemaProperty {Name = "msTSProfilePath", DisplayName = "ms-TS-Profile-Path",},
                new SchemaProperty {Name = "msTSWorkDirectory", DisplayName = "ms-TS-Work-Directory",},
                new SchemaProperty {Name = "name", DisplayName = "RDN",},
                new SchemaProperty {Name = "personalTitle", DisplayName = "Personal-Title",},
                new SchemaProperty {Name = "physicalDeliveryOfficeName", DisplayName = "Physical-Delivery-Office-Name",},
                new SchemaProperty {Name = "postalCode", DisplayName = "Postal-Code",},
                new SchemaProperty {Name = "preferredLanguage", DisplayName = "preferredLanguage",},
                new SchemaProperty {Name = "primaryInternationalISDNNumber", DisplayName = "Phone-ISDN-Primary",},
                new SchemaProperty {Name = "primaryTelexNumber", DisplayName = "Telex-Primary",},
                new SchemaProperty {Name = "profilePath", DisplayName = "Profile-Path",},
                new SchemaProperty {Name = "scriptPath", DisplayName = "Script-Path",},
                new SchemaProperty {Name = "sn", DisplayName = "Surname",},
                new SchemaProperty {Name = "st", DisplayName = "State-Or-Province-Name",},
                new SchemaProperty {Name = "street", DisplayName = "Street-Address",},
                new SchemaProperty {Name = "streetAddress", DisplayName = "Address",},
                new SchemaProperty {Name = "telephoneNumber", DisplayName = "Telephone-Number",},
                new SchemaProperty {Name = "textEncodedORAddress", DisplayName = "Text-Encoded-OR-Address",},
                new SchemaProperty {Name = "title", DisplayName = "Title",},
                new SchemaProperty {Name = "unixHomeDirectory", DisplayName = "UnixHomeDirectory",},
                new SchemaProperty {Name = "userParameters", DisplayName = "User-Parameters",},
                new SchemaProperty {DataType = "StubbedString", Name = "userPrincipalName", DisplayName = "User-Principal-Name",},
                new SchemaProperty {DataType = "StubbedString", Name = "userSharedFolder", DisplayName = "User-Shared-Folder",},
                new SchemaProperty {DataType = "StubbedString", Name = "userWorkstations", DisplayName = "User-Workstations",},
                new SchemaProperty {DataType = "StubbedString", Name = "wWWHomePage", DisplayName = "WWW-Home-Page",},
            };
            // Both lists are handed over directly rather than copied. Because they are built fresh
            // on each call, no other caller shares them, and editing one does not affect later
            // results.
            return new AllowedSchemaPropertyCollection
                       {
                           PreferredProperties = prefferedProperties,
                           OtherAllowedProperties = otherAllowedProperties
                       };
        }

        /// <summary>
        /// Returns three groups whose Name and SamAccountName are identical, so code mapping one to
        /// the other sees the same string on both sides.
        /// </summary>
        public IList<ActiveDirectoryGroup> GetActiveDirectoryGroups()
        {
            Logger.Info("Returning stubbed AD groups.");
            // A new array is built on each call. Exposed as an IList, it lets callers replace
            // elements, but Add or Remove throws NotSupportedException because arrays have a fixed
            // size.
            ActiveDirectoryGroup[] ret = new ActiveDirectoryGroup[]
                {
                   new ActiveDirectoryGroup() { Name = "AD group 1", SamAccountName = "AD group 1" },
                   new ActiveDirectoryGroup() { Name = "AD group 2", SamAccountName = "AD group 2" },
                   new ActiveDirectoryGroup() { Name = "AD group 3", SamAccountName = "AD group 3" },
                };

            // The array itself is returned and no reference is kept, so a caller's edits never
            // reach later calls.
            return ret;
        }

        /// <summary>
        /// Returns three fixed key/label pairs in a new Dictionary that callers may change freely.
        /// The keys are distinct, so the collection initialiser never throws on a duplicate key.
        /// </summary>
        public IDictionary<string, string> GetUserClassProperties()
        {
            Logger.Info("Returning stubbed user class properties.");
            return new Dictionary<string, string>
                {
                    { "prop1","property 1" },
                    { "prop2", "property 2" },
                    { "prop3", "property 3"}
                };
        }

        /// <summary>
        /// Translation is the identity: the same list instance comes back, so a null input returns
        /// null, and a caller's later changes to the result also change its argument.
        /// </summary>
        public IList<string> ObjectNamesToSamAccountNames(IList<string> objectNames)
        {
            Logger.Info("Returning stubbed sam account names.");
            // No lookup is made, so names that are not SAM account names pass through unchanged as
            // well.
            return objectNames;
        }

        /// <summary>
        /// This stub caches nothing, so there is nothing to invalidate; the username is neither
        /// checked nor logged.
        /// </summary>
        public void InvalidateCachedUser(string username)
        {
            // Logs at Info even though nothing happens, so these calls stay visible when tracing
            // cache behaviour.
            Logger.Info("InvalidateCachedUser, doing nothing.");
        }

        /// <summary>
        /// Static, so one logger is shared by all instances and is ready before the constructor
        /// first logs.
        /// </summary>
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
    }
}
