/*
 * Builds realm descriptors for the current domain, the local computer, a named domain and the web
 * console. Each access creates a new object, and all but the web console call RealmDataGetting
 * again. IntegratedRealm depends on two mutable static fields, so its result changes with whatever
 * code last set them.
 */
using WELVALIA.Utilities.Collections;
using WELVALIA.Utilities.Network;
using WELVALIA.Services.Interfaces.DTOs;

namespace WELVALIA.Utilities.Realms
{
    public static class StandardRealms
    {
        /// <summary>
        /// Must be true before IntegratedRealm can be read, even when an override is set.
        /// </summary>
        public static bool HasIntegratedRealm = false;
        /// <summary>
        /// When set, IntegratedRealm returns this exact instance instead of building one from the
        /// current domain.
        /// </summary>
        public static UserRealm_WithAutoRegParams IntegratedRealmOverride = null;

        public static UserRealm_WithAutoRegParams CurrentAdDomain
        {
            get
            {
                // Name is the current domain name after TryConvertToFqdnIfNeeded, while Id comes
                // from a separate lookup.
                return new UserRealm_WithAutoRegParams
                {
                    Type = "auth",
                    Id = RealmDataGetting.GetCurrentDomainId(),
                    Name = RealmDataGetting.TryConvertToFqdnIfNeeded(RealmDataGetting.GetCurrentDomainName()),
                    Category = "ad_ldap",
                    IsVerified = true
                };
            }
        }

        public static UserRealm_WithAutoRegParams IntegratedRealm
        {
            get
            {
                if (!StandardRealms.HasIntegratedRealm)
                {
                    Logger.Error("Cannot get integrated realm (maybe not integrated to a domain)");
                    throw new System.Exception("Cannot get integrated realm");
                }

                if (IntegratedRealmOverride != null)
                    return IntegratedRealmOverride;

                // Without an override, this builds the same descriptor as CurrentAdDomain.
                return new UserRealm_WithAutoRegParams
                {
                    Type = "auth",
                    Id = RealmDataGetting.GetCurrentDomainId(),
                    Name = RealmDataGetting.TryConvertToFqdnIfNeeded(RealmDataGetting.GetCurrentDomainName()),
                    Category = "ad_ldap",
                    IsVerified = true
                };
            }
        }

        public static UserRealm_WithAutoRegParams CurrentWindowsComputer
        {
            get
            {
                // Id and Name describe this machine, with Category windows_computer instead of
                // ad_ldap.
                return new UserRealm_WithAutoRegParams
                {
                    Type = "auth",
                    Id = RealmDataGetting.GetCurrentComputerId(),
                    Name = RealmDataGetting.GetCurrentComputerName(),
                    Category = "windows_computer",
                    IsVerified = true
                };
            }
        }

        /// <summary>
        /// Looks up the Id for the given domain name, and the same name after
        /// TryConvertToFqdnIfNeeded becomes Name.
        /// </summary>
        public static UserRealm_WithAutoRegParams CreateRealmForAdDomain(string domainName)
        {
            return new UserRealm_WithAutoRegParams
            {
                Type = "auth",
                Id = RealmDataGetting.GetDomainId(domainName),
                Name = RealmDataGetting.TryConvertToFqdnIfNeeded(domainName),
                Category = "ad_ldap",
                IsVerified = true
            };
        }

        /// <summary>
        /// Uses only fixed values, with Type "system" and Category "custom", unlike the
        /// directory-backed realms.
        /// </summary>
        public static UserRealm_WithAutoRegParams CreateRealmForWebConsole
        {
            get
            {
                return new UserRealm_WithAutoRegParams
                {
                    Type = "system",
                    Id = "alrilixWebConsoleRealm",
                    Name = "Web Console Credentials",
                    Category = "custom",
                    IsVerified = true
                };
            }
        }
        
        private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();
    }
}
