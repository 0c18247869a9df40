/*
 * Lists and reads Active Directory attributes of the user schema class that are fit to serve as
 * user fields. GetAllProperties and GetPropertiesForCustomizableFields both walk every attribute
 * of the user class through ProcessUsableProperties. That method applies the caller's filter, then
 * the shared usability rule, then the caller's action, which collects the name and common name.
 * GetValueOrNull finds a user in the integrated domain and reads one attribute through the
 * underlying directory entry. It returns the value only when the attribute holds exactly one value
 * and its schema entry passes the same rule. Directory and schema contexts all come from the
 * injected DomainHelper.
 */
using System;
using System.Collections.Generic;
using System.DirectoryServices;
using System.DirectoryServices.AccountManagement;
using System.DirectoryServices.ActiveDirectory;
using System.Linq;
using WELVALIA.Services.Interfaces.DTOs;
using WELVALIA.Utilities;
using WELVALIA.Utilities.Network;
using WELVALIA.Utilities.Realms;
using NLog;

namespace WELVALIA.Core.UserProperties
{
    public class AdUserProperties : IUserProperties
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Allow-list of string syntaxes. GetPropertiesForCustomizableFields applies it to every
        /// customizable field request, not only mobile numbers, so attributes of any other syntax,
        /// such as Bool or Int, are never offered there.
        /// </summary>
        private static readonly ActiveDirectorySyntax[] AdSchemaSyntaxTypesForMobileNumber =
        {
           ActiveDirectorySyntax.CaseExactString,
           ActiveDirectorySyntax.CaseIgnoreString,
           ActiveDirectorySyntax.DirectoryString,
           ActiveDirectorySyntax.IA5String,
           ActiveDirectorySyntax.NumericString,
           ActiveDirectorySyntax.PrintableString
        };

        /// <summary>
        /// Syntaxes that the private IsPropertyUsable rejects for every caller, whatever filter the
        /// caller passes; this check runs before the single-valued and OID checks.
        /// </summary>
        private static readonly ActiveDirectorySyntax[] DisallowedAdSchemaSyntaxTypes =
        {
            ActiveDirectorySyntax.OctetString,
            ActiveDirectorySyntax.SecurityDescriptor,
            ActiveDirectorySyntax.Sid,
            ActiveDirectorySyntax.Int64,
            ActiveDirectorySyntax.Oid,
            ActiveDirectorySyntax.ReplicaLink,
            ActiveDirectorySyntax.DNWithBinary, // This has binary data too...
        };

        /// <summary>
        /// Class name for Active Directory user to get properties
        /// </summary>
        private const string UserClassLdapName = "user";

        private readonly DomainHelper _domainHelper;

        /// <summary>
        /// Constructor
        /// </summary>
        public AdUserProperties(DomainHelper domainHelper)
        {
            _domainHelper = domainHelper;
        }

        /// <summary>
        /// Interface method for getting all names of all user properties
        /// </summary>
        /// <returns>List of properties found</returns>
        public IList<SchemaProperty> GetAllProperties()
        {
            Logger.Trace("Gettting user class properties.");

            var result = new List<SchemaProperty>();

            // The filter accepts everything, so the result is exactly the user class attributes
            // that pass the usability rule, in the order the schema enumerates them.
            ProcessUsableProperties(
                adProperty => true, // no filtering
                adProperty =>
                {
                    var property = new SchemaProperty
                    {
                        Name = adProperty.Name,
                        DisplayName = adProperty.CommonName,
                    };

                    result.Add(property);
                }
            );

            return result;
        }

        /// <summary>
        /// Returns attributes offered for a customizable field. With preferredOnly true, only names
        /// in preferredProperties are kept; with false, only names outside it are kept, so the two
        /// calls give disjoint lists. Name matching is exact and case-sensitive. Example:
        /// preferredProperties {"mobile","pager"} with preferredOnly true yields at most mobile and
        /// pager, and each only if it has an allowed string syntax and passes the usability rule.
        /// </summary>
        public IList<SchemaProperty> GetPropertiesForCustomizableFields(
            string[] preferredProperties, bool preferredOnly)
        {
            Logger.Trace("Gettting allowed schema properties for customizable fields.");

            var result = new List<SchemaProperty>();

            ProcessUsableProperties(
                adProperty =>
                {
                    bool isPreferred = preferredProperties.Contains(adProperty.Name);
                    if (preferredOnly != isPreferred)
                    {
                        return false;
                    }

                    if (!AdSchemaSyntaxTypesForMobileNumber.Contains(adProperty.Syntax))
                    {
                        return false;
                    }
                    return true;
                },
                adProperty =>
                {
                    var property = new SchemaProperty
                    {
                        Name = adProperty.Name,
                        DisplayName = adProperty.CommonName,
                    };

                    result.Add(property);
                }
            );
            return result;
        }

        /// <summary>
        /// Interface method for reading only one property of user.
        /// </summary>
        /// <param name="realm">Realm of the user (only users from integrated
        /// domain are supported at this time)</param>
        /// <param name="username">User name</param>
        /// <param name="property">Property name</param>
        public string GetValueOrNull(RealmKey realm, string username, string property)
        {
            // Users from any other realm get null without any directory lookup.
            if (realm != RealmUtils.GetIntegratedDomainRealmKey())
            {
                Logger.Trace(
                    "User does not have property {0} (because user is not from integrated domain): {1}",
                    property,
                    LogStrings.UserAndRealm(username, realm));
                return null;
            }

            // The context, the principal and the directory entry are all disposed after the single
            // read.
            using (var pc = _domainHelper.GetPrincipalContext())
            {
                using (var ctx = UserPrincipal.FindByIdentity(pc, username))
                {
                    if (ctx == null)
                    {
                        return null;
                    }

                    using (var de = ctx.GetUnderlyingObject() as DirectoryEntry)
                    {
                        var values = de.Properties[property];

                        // An absent attribute has Count 0 and a multi-valued one has more than 1;
                        // both fall through to null. The schema check runs only after a single
                        // value is found, and it costs one more schema lookup per call.
                        if (values.Count == 1)
                        {
                            var isUsable = IsPropertyUsable(property);
                            // A null verdict is treated as unusable, the same as false.
                            if (!isUsable.HasValue || !isUsable.Value)
                            {
                                return null;
                            }

                            return values[0].ToString();
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Used for determining if parameter is a usable user property
        /// </summary>
        /// <param name="name">Name of the property</param>
        public bool? IsPropertyUsable(string name)
        {
            using (var mobileProperty = ActiveDirectorySchemaProperty.FindByName(
                _domainHelper.GetSchemaCapableDirectoryContext(), name))
            {
                return IsPropertyUsable(mobileProperty);
            }
        }

        /// <summary>
        /// Walks the mandatory and optional attributes of the user class. It runs firstFilter
        /// before the usability rule, so the caller's name and syntax checks can drop attributes
        /// early. Only attributes that pass both checks reach the action.
        /// </summary>
        private void ProcessUsableProperties(
            Func<ActiveDirectorySchemaProperty, bool> firstFilter,
            Action<ActiveDirectorySchemaProperty> action)
        {
            Logger.Trace("ProcessUsableProperties - begin");
            var context = _domainHelper.GetSchemaCapableDirectoryContext();
            Logger.Trace("Context obtained");
            using (var schema = ActiveDirectorySchema.GetSchema(context))
            {
                Logger.Trace("Schema obtained");
                using (var userClass = schema.FindClass(UserClassLdapName))
                {
                    Logger.Trace("User schema class obtained");
                    var allProperties = userClass.GetAllProperties();

                    Logger.Trace("Enumerating schema properties for user class");
                    foreach (ActiveDirectorySchemaProperty adProperty in allProperties)
                    {
                        Logger.Trace("Processing AD property");
                        // Any exception from the filter, the rule or the action is logged, and the
                        // loop moves on to the next attribute, so one failing schema entry does
                        // not abort the whole list.
                        try
                        {
                            Logger.Trace("Processing AD property: {0}", adProperty.Name);

                            Logger.Trace("Executing first filter");
                            if (!firstFilter(adProperty))
                            {
                                Logger.Trace("Filtered out by first filter");
                                continue;
                            }

                            Logger.Trace("Checking if usable");
                            if (!IsPropertyUsable(adProperty))
                            {
                                Logger.Trace("Not usable");
                                continue;
                            }

                            Logger.Trace("Executing action");
                            action(adProperty);
                            Logger.Trace("Action done");
                        }
                        catch (Exception e)
                        {
                            Logger.Error(e, "Error while checking property '{0}' (skipping to next property).", adProperty);
                        }
                    }
                }
            }
            Logger.Trace("ProcessUsableProperties - end");
        }

        /// <summary>
        /// An attribute is usable only if its syntax is not disallowed, it is single-valued, and
        /// its OID does not start with the prefix below. The checks run in that order, and only the
        /// first failure is logged. Example: a multi-valued string attribute passes the syntax
        /// check and is rejected by the second check.
        /// </summary>
        private static bool IsPropertyUsable(ActiveDirectorySchemaProperty adProperty)
        {
            if (DisallowedAdSchemaSyntaxTypes.Contains(adProperty.Syntax))
            {
                Logger.Trace("Property {0} is not usable - disallowed syntax: {1}", adProperty.Name, adProperty.Syntax);
                return false;
            }
            if (!adProperty.IsSingleValued)
            {
                Logger.Trace("Property {0} is not usable - not single valued", adProperty.Name);
                return false;
            }
            // The prefix includes the trailing dot, so only OIDs below that arc are excluded, not
            // OIDs that merely share leading digits.
            if (adProperty.Oid.StartsWith("1.1.1.3.6.1.4.1.36642."))
            {
                Logger.Trace("Property {0} is not usable - internal ALRILIX property", adProperty.Name);
                return false;
            }
            return true;
        }
    }
}
