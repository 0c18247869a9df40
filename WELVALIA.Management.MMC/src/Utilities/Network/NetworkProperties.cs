using System;
using System.IO;
using System.Net.NetworkInformation;
using WELVALIA.Utilities.DomainInfo;
using WELVALIA.Utilities.DomainInfo.Sources;
using NLog;

namespace WELVALIA.Utilities.Network
{
    /// <summary>
    /// Contains network information.
    /// </summary>
    public class NetworkProperties
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Hostname (without domain).
        /// </summary>
        public static string HostName
        {
            // Invariant upper-casing keeps the host name identical across cultures and in the
            // composed names below.
            get { return IPGlobalProperties.GetIPGlobalProperties().HostName.ToUpperInvariant(); }
        }

        /// <summary>
        /// DNS name of the current domain. If not joined to domain - exception, that should be caught.
        /// </summary>
        /// <exception cref="NotJoinedToDomainException">When machine is not joined to domain.</exception>
        public static string DomainNameOrThrow
        {
            get
            {
                // Only one thread at a time runs the lookup and fills the cache.
                lock (lock_cached_CurrentDomainName)
                {
                    // Null means not looked up yet. A NotJoinedToDomainException or a null result
                    // leaves it null, so later calls retry the lookup.
                    if (cached_CurrentDomainName == null)
                    {
                        // get name
                        string name = null;
                        // try to get it using 1st method
                        if (name == null)
                        {
                            try
                            {
                                name = Source_DsRoleGetPrimaryDomainInformation.GetCurrentDomainInfo().Name_Fqdn.Value;
                            }
                            catch (NotJoinedToDomainException)
                            {
                                // just let exception through - machine is not joined
                                throw;
                            }
                            catch (Exception) { }
                        }

                        // if still no name - try 2nd method
                        if (name == null)
                        {
                            name = Source_GetComputerDomain.GetCurrentDomainInfo().Name_Fqdn.Value;
                        }

                        // save info
                        cached_CurrentDomainName = name;
                        Logger.Trace("Domain name: {0}", cached_CurrentDomainName);
                    }
                    return cached_CurrentDomainName;
                }
            }
        }

        /// <summary>
        /// DNS name of the current domain. If not joined to domain - null.
        /// </summary>
        public static string DomainNameOrNull
        {
            get
            {
                try
                {
                    return DomainNameOrThrow;
                }
                catch (NotJoinedToDomainException ex)
                {
                    Logger.Trace(ex, "Domain name getting failed - not joined to domain.");
                    return null;
                }
            }
        }

        /// <summary>
        /// If joined to domain - returns "Netbios.Fqdn", else only "Netbios".
        /// </summary>
        public static string FullyQualifiedDomainName
        {
            get
            {
                // if not joined - return only hostname
                var dFqdn = DomainNameOrNull;
                if (dFqdn == null)
                    return HostName;

                // if joined - return fullDomainName
                return String.Concat(HostName, ".", dFqdn);
            }
        }

        private static string cached_CurrentDomainName;
        private static readonly object lock_cached_CurrentDomainName = new object();

        /// <summary>
        /// Windows limits the pre-Windows 2000 logon name to 20 characters.
        /// </summary>
        private const int MaxSamAccountNameLength = 20;

        /// <summary>
        /// returns file, where name of the core service account is saved
        /// </summary>
        /// <returns></returns>
        public static string GetWelvaliaServiceAccountNamePath()
        {
            return Path.Combine(TempDir.GetUserTempDir_NoPerSession(), "alrilix_core_accountname");
        }

        public static string WelvaliaServiceAccountName
        {
            get
            {
                var path_accountName = GetWelvaliaServiceAccountNamePath();
                var nameFromService = ServiceUtils.GetServiceLogOnName("ALRILIXCore");
                if (string.IsNullOrEmpty(nameFromService))
                {
                    #region read name from file
                    if (File.Exists(path_accountName))
                    {
                        var nameFromFile = File.ReadAllText(path_accountName);
                        Logger.Trace("WelvaliaServiceAccountName > nameFromFile: "+nameFromFile);
                        // An empty file is ignored and falls through to the generated fallback
                        // name.
                        if (!string.IsNullOrEmpty(nameFromFile))
                            return nameFromFile;
                    }
                    #endregion read name from file
                }
                else
                {
                    #region save name to file
                    // FileMode.Create overwrites any earlier content, so the file always holds the
                    // last name the service reported.
                    using (var writer = new StreamWriter(File.Open(path_accountName, FileMode.Create)))
                    {
                        writer.Write(nameFromService);
                    }
                    Logger.Trace("WelvaliaServiceAccountName > name saved to file: " + nameFromService);
                    #endregion save name to file
                    return nameFromService;
                }

                // Fallback name when neither the service nor the file gives one. Hyphens are
                // removed and the result is cut to MaxSamAccountNameLength. For example, host
                // "OFFICE-WORKSTATION-12" gives "ALRILIXSrv_OFFICEWORKSTATION12" (26 chars), returned
                // as "ALRILIXSrv_OFFICEWORKSTA".
                var name = "ALRILIXSrv_" + HostName.Replace("-", string.Empty);
                if (name.Length <= MaxSamAccountNameLength)
                    return name;
                return name.Substring(0, MaxSamAccountNameLength);
            }
        }
    }
}
