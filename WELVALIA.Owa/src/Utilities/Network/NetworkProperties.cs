using System;
using System.Net.NetworkInformation;

namespace WELVALIA.Utilities.Network
{
    /// <summary>
    /// Class providing host and network information.
    /// </summary>
    public class NetworkProperties
    {
        /// <summary>
        /// Longest sAMAccountName allowed; WelvaliaServiceAccountName cuts its result to this
        /// length.
        /// </summary>
        private const int MaxSamAccountNameLength = 20;

        /// <summary>
        /// Represents the hostname for this machine
        /// </summary>
        /// <returns></returns>
        public static string HostName
        {
            get
            {
                var properties = IPGlobalProperties.GetIPGlobalProperties();
                // Upper-cased with the invariant culture so the name does not vary with the
                // current culture.
                return properties.HostName.ToUpperInvariant();
            }
        }


        /// <summary>
        /// Returns the DomainName for this machine
        /// </summary>
        public static string DomainName 
        {
            get
            {
                var properties = IPGlobalProperties.GetIPGlobalProperties();

                return properties.DomainName;
            }
        }

        /// <summary>
        /// Returns the fully qualified DNS name (FQDN) of this machine
        /// </summary>
        public static string FullyQualifiedDomainName
        {
            get
            {
                var domainName = DomainName;
                // A machine without a DNS domain gets the bare host name, with no trailing dot.
                if (!String.IsNullOrEmpty(domainName))
                    return HostName + "." + domainName;
                return HostName;
            }
        }

        /// <summary>
        /// Returns the name of the AD service account used by WELVALIA.
        /// </summary>
        public static string WelvaliaServiceAccountName
        {
            get
            {
                // Hyphens are dropped before the length cut. Host WEB-01 gives ALRILIXSrv_WEB01.
                // APPLICATION-HOST-7 gives 23 characters, which are cut to ALRILIXSrv_APPLICATIONHO.
                var candidate = String.Format("ALRILIXSrv_{0}", HostName.Replace("-", String.Empty));
                if (candidate.Length <= MaxSamAccountNameLength)
                    return candidate;
                return candidate.Substring(0, MaxSamAccountNameLength);
            }
        }

    }
}
