/*
 * Finds IIS applications whose virtual directory points at a given folder and derives from them
 * the application pool or a browsable URI. It also reads and sets HTTPS certificate bindings,
 * detects SharePoint sites from files on disk, and maps a pool's process identity to a SID or an
 * account name. Every lookup opens its own ServerManager over the IIS configuration. Physical
 * paths are compared after expanding environment variables, resolving to full paths and trimming
 * trailing backslashes. DetermineWebAppUri passes the matched site's bindings to SelectBinding and
 * hands the chosen binding to ConstructUri. A pool like the one GetWebAppPool returns is what
 * GetSidForApplicationPool and GetNameForApplicationPool take.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Security.Principal;
using WELVALIA.Utilities.Collections;
using WELVALIA.Installer.Shared.Prerequisites.WebApps;
using WELVALIA.Utilities;
using Microsoft.Web.Administration;
using NLog;

namespace WELVALIA.Installer.Shared.Utilities
{
    /// <summary>
    /// Contains helper methods for determining the IIS-related info
    /// that references specific web app registrations.</summary>
    public class IisHelper
    {
        /// <summary>
        /// Gets an instance of <see cref="ApplicationPool"/> to which 
        /// to grant access  for the specified <paramref name="webRootPath"/>.</summary>
        public static Option<ApplicationPool> GetWebAppPool(string webRootPath)
        {
            // A null or empty path throws here rather than yielding None, unlike
            // DetermineWebAppUri, which returns None for an empty root.
            if (string.IsNullOrEmpty(webRootPath))
                throw new ArgumentNullException(nameof(webRootPath));

            // Anything thrown below, such as an invalid path from GetFullPath or a failure reading
            // the IIS configuration, is logged and ends in None.
            try {
                // remove trailing backslashes to eliminate path variations
                webRootPath = Path.GetFullPath(webRootPath).TrimEnd('\\');

                var serverManager = new ServerManager();
                var matchingApps = serverManager.Sites
                    .SelectMany(site => site.Applications)
                    .Where(app => app.VirtualDirectories.Any(vDir => {
                        // Example: a directory configured as %SystemDrive%\inetpub\wwwroot and a
                        // webRootPath of C:\inetpub\wwwroot\ both become C:\inetpub\wwwroot when
                        // SystemDrive is C:, so they match, and the comparison ignores case.
                        string expandedPath = Path.GetFullPath(Environment.ExpandEnvironmentVariables(vDir.PhysicalPath)).TrimEnd('\\');
                        return webRootPath.Equals(expandedPath, StringComparison.InvariantCultureIgnoreCase);
                    })).ToList();

                // Only a unique match is accepted, and its pool is looked up by name in the same
                // ServerManager instance.
                if (matchingApps.Count() == 1) {
                    var poolName = matchingApps.First().ApplicationPoolName;
                    return new Some<ApplicationPool> (serverManager.ApplicationPools[poolName]);
                }
                // Several applications sharing the folder are ambiguous, so after logging the
                // method falls through to None; zero matches return None without any log entry.
                if (matchingApps.Count() > 1) {
                    Logger.Error("Multiple webapps match the physical path '{0}'.", webRootPath);
                }
            }
            catch (Exception ex) {
                Logger.Error(ex, $"Unexpected error while determining IIS App Pool Identity.");
            }
            return new None<ApplicationPool>();
        }

        /// <summary>
        /// Returns a URI for the first site, in configuration order, that has an application mapped
        /// to the registration's web root, or None when nothing matches, the site has no usable
        /// binding, or an error occurs.
        /// </summary>
        public static Option<Uri> DetermineWebAppUri(WebAppRegistrationInfo webAppRegistrationInfo)
        {
            // The registration is read before the try block, so exceptions from reading it reach
            // the caller.
            string webAppRootPath = webAppRegistrationInfo.WebRoot;

            if (string.IsNullOrEmpty(webAppRootPath)) {
                return new None<Uri>();
            }

            try {
                // remove trailing backslashes to eliminate path variations
                webAppRootPath = Path.GetFullPath(webAppRootPath).TrimEnd('\\');

                var serverManager = new ServerManager();
                // Sites are searched in order, and the first site with any matching application
                // ends the search, so later sites are never examined.
                foreach (var site in serverManager.Sites) {
                    Logger.Trace("site: {0}", site.Name);
                    var matchingApps = site.Applications
                        .Where(a => a.VirtualDirectories
                            .Any(v => webAppRootPath.Equals(Path.GetFullPath(Environment.ExpandEnvironmentVariables(v.PhysicalPath)).TrimEnd('\\'),
                                StringComparison.InvariantCultureIgnoreCase)))
                        .ToList();

                    foreach (var app in matchingApps) {
                        Logger.Trace("app: {0}", app?.Path);
                    }

                    if (matchingApps.Count > 0) {
                        // The binding is chosen from the whole site rather than the application,
                        // and only the first matching application supplies the path; a null
                        // binding from SelectBinding becomes None in ConstructUri.
                        return ConstructUri(SelectBinding(site.Bindings), matchingApps[0]);
                    }
                }
            }
            catch (Exception exception) {
                Logger.Error(exception, "Unexpected error whhile attempting to determine URI for web app registration");
                return new None<Uri>();
            }
            return new None<Uri>();
        }

        /// <summary>
        /// Returns the uppercase hex hash of the certificate on the site's first HTTPS binding, or
        /// null when that binding has no certificate or the site has no HTTPS binding.
        /// </summary>
        public static string GetCertificateHash(string siteName)
        {
            Logger.Trace("Checking if certificate is missing for site: {0}", siteName);

            using (var serverManager = new ServerManager()) {
                // Single throws when no site, or more than one site, has this exact case-sensitive
                // name, and the exception is not caught here.
                var site = serverManager.Sites.Where(x => x.Name == siteName).Single();
                Logger.Trace("Site found");

                foreach (var binding in site.Bindings) {
                    Logger.Trace("Binding: {0}, {1}", binding.Protocol, binding.BindingInformation);
                    // Only the first HTTPS binding is inspected, and its result is returned even
                    // if later HTTPS bindings carry certificates.
                    if (binding.Protocol.ToLowerInvariant() == "https") {
                        if (binding.CertificateHash != null) {
                            return HexString.BytesToHexString(binding.CertificateHash).ToUpperInvariant();
                        }
                        Logger.Trace("Certificate missing");
                        return null;
                    }
                }

                return null;
            }
        }

        /// <summary>
        /// Attaches the LocalMachine personal-store certificate with the given thumbprint to each
        /// HTTPS binding of the named site that has no certificate yet, then commits the IIS
        /// configuration.
        /// </summary>
        public static void SetCertificateToSite(string siteName, string thumbprint)
        {
            Logger.Trace("Checking if certificate is missing for site: {0}, {1}", siteName, thumbprint);

            using (var serverManager = new ServerManager()) {
                var site = serverManager.Sites.Where(x => x.Name == siteName).Single();
                Logger.Trace("Site found");

                var store = new X509Store(StoreName.My, StoreLocation.LocalMachine);
                // OpenExistingOnly makes Open fail rather than create a missing store; the finally
                // block below closes the store even when a lookup throws.
                store.Open(OpenFlags.ReadWrite | OpenFlags.OpenExistingOnly);
                try {
                    // The thumbprint is compared with ==, so it must equal
                    // X509Certificate2.Thumbprint exactly in case and without spaces; no match or
                    // several matches throw from Single.
                    var certificate = store.Certificates.OfType<X509Certificate2>().Where(x => x.Thumbprint == thumbprint).Single();
                    Logger.Trace("Certificate found: {0}", certificate.Thumbprint);

                    foreach (var binding in site.Bindings) {
                        Logger.Trace("Binding: {0}, {1}", binding.Protocol, binding.BindingInformation);
                        // Bindings that already hold a certificate are left untouched, so an
                        // existing certificate is never replaced.
                        if (binding.Protocol.ToLowerInvariant() == "https" && binding.CertificateHash == null) {
                            Logger.Trace("Setting certificate");

                            binding.CertificateStoreName = store.Name;
                            binding.CertificateHash = certificate.GetCertHash();
                            binding.BindingInformation = binding.BindingInformation;

                            Logger.Trace("Certificate set");
                        }
                    }

                    // Changes are saved only here, inside the try, so a failed certificate lookup
                    // leaves the configuration unchanged; the commit runs even when no binding was
                    // altered.
                    serverManager.CommitChanges();
                } finally {
                    store.Close();
                }
            }
        }

        /// <summary>
        /// Selects a single <see cref="Binding"/> from an application's set of bindings.</summary>
        /// <param name="bindings">Application's bindings.</param>
        /// <returns><para>This method will search the application's bindings for the following patterns 
        /// (in order) and return the determine match:</para>
        /// <list type="bullet">
        /// <item><term>HTTP on port 80</term></item>
        /// <item><term>HTTP on any port</term></item>
        /// <item><term>HTTPS on port 443</term></item>
        /// <item><term>HTTPS on any port</term></item>
        /// </list>
        /// <para>If a match for these patterns is found, then it is returned.  Otherwise, 
        /// <see langword="null"/> is returned.</para>
        /// </returns>
        private static Binding SelectBinding(BindingCollection bindings)
        {
            // Within each search the first binding in collection order wins. Example: with https
            // *:443 and http *:8080, no HTTP binding uses port 80, so the second search picks http
            // 8080 ahead of the HTTPS binding.
            var binding = bindings.FirstOrDefault(b => b.Protocol.Equals("http", StringComparison.InvariantCultureIgnoreCase) && b.EndPoint.Port == 80);
            if (binding != null)
                return binding;
            binding = bindings.FirstOrDefault(b => b.Protocol.Equals("http", StringComparison.InvariantCultureIgnoreCase));
            if (binding != null)
                return binding;
            binding = bindings.FirstOrDefault(b => b.Protocol.Equals("https", StringComparison.InvariantCultureIgnoreCase) && b.EndPoint.Port == 443);
            if (binding != null)
                return binding;
            binding = bindings.FirstOrDefault(b => b.Protocol.Equals("https", StringComparison.InvariantCultureIgnoreCase));
            if (binding != null)
                return binding;
            // Only HTTP and HTTPS bindings are considered, so a site whose bindings are all
            // net.tcp gets null.
            return null;
        }

        private static Option<Uri> ConstructUri(Binding binding, Application application)
        {
            if (binding == null)
                return new None<Uri>();
            if (!binding.Protocol.Equals("http", StringComparison.InvariantCultureIgnoreCase) &&
                !binding.Protocol.Equals("https", StringComparison.InvariantCultureIgnoreCase))
                return new None<Uri>();
            string host;
            if (!string.IsNullOrEmpty(binding.Host))
                host = binding.Host;
            else if (binding.EndPoint.Address.Equals(IPAddress.Any) || IPAddress.IsLoopback(binding.EndPoint.Address))
                host = Environment.MachineName;
            else
                host = binding.EndPoint.Address.ToString();
            return new Some<Uri>(new UriBuilder(binding.Protocol, host, binding.EndPoint.Port, application.Path).Uri);
        }

        /// <summary>
        /// Gets information for SharePoint websites.
        /// </summary>
        public static IList<WebAppModel> GetSharePointWebAppModels()
        {
            var modelList = new List<WebAppModel>();

            // Any exception discards the models gathered so far and returns an empty list.
            try {
                var serverManager = new ServerManager();
                foreach (Site site in serverManager.Sites) {
                    foreach (Application app in site.Applications) {
                        // Each qualifying virtual directory yields its own model, so an
                        // application with several such directories appears several times.
                        foreach (VirtualDirectory vDir in app.VirtualDirectories) {
                            if (IsSharePointWebsite(vDir)) {
                                var pool = serverManager.ApplicationPools[app.ApplicationPoolName];
                                // WebRoot is the raw PhysicalPath, not expanded or normalized the
                                // way the path lookups above are.
                                var webAppModel = new WebAppModel(vDir.PhysicalPath, pool);
                                modelList.Add(webAppModel);
                                Logger.Debug("SharePoint website detected at path: {0}", webAppModel.WebRoot);
                            }
                        }
                    }
                }
            }
            catch (Exception exception) {
                Logger.Error(exception, "Unexpected error while attempting to get SharePoint websites");
                return new List<WebAppModel>();
            }
            return modelList;
        }

        /// <summary>
        /// Tests whether the <paramref name="virtualDirectory"/> is a SharePoint website
        /// and returns <see langword="true"/> if it is.
        /// </summary>
        private static bool IsSharePointWebsite(VirtualDirectory virtualDirectory)
        {
            // The physical path is used as configured, without expanding environment variables.
            string webAppRootPath = virtualDirectory.PhysicalPath;
            if (string.IsNullOrEmpty(webAppRootPath))
                return false;
            try {
                // Both checks must pass: a web.config in the root, and
                // _app_bin\Microsoft.SharePoint.ApplicationPages.dll beneath it.
                string webConfigPath = Path.Combine(webAppRootPath, "web.config");
                if (!File.Exists(webConfigPath))
                {
                    Logger.Trace("Web.config not found for path: {0}", webConfigPath);
                    return false;
                }
                // now check if the application pages DLL is present
                string sharePointCheckDllPath = Path.Combine(Path.Combine(webAppRootPath, "_app_bin"), "Microsoft.SharePoint.ApplicationPages.dll");
                var dllInfo = new DllFileInfo(sharePointCheckDllPath);
                if (!dllInfo.Exists) {
                    Logger.Trace("SharePoint DLL not found for path: {0}", sharePointCheckDllPath);
                    return false;
                }
                var version = dllInfo.Version;
                if (version.Major != 15 && version.Major != 16) {
                    Logger.Trace("SharePoint DLL found, but unsupported version: {0}", version);
                    return false;
                }
                return true;
            }
            catch (Exception exception) {
                // Errors are logged and treated as "not SharePoint", so one bad directory does not
                // abort the scan in GetSharePointWebAppModels.
                Logger.Error(exception, "Exception thrown while testing for SharePoint website");
                return false;
            }
        }

        /// <summary>
        /// Resolves the SID of the account a pool runs as through domainHelper. Built-in and pool
        /// identities map to the machine's computer account, and a specific user maps to that
        /// user's account.
        /// </summary>
        public static SecurityIdentifier GetSidForApplicationPool(ApplicationPool pool, WELVALIA.Utilities.Network.DomainHelper domainHelper)
        {
            WELVALIA.Utilities.Network.AlrilixAdAccount accountResolver;
            switch (pool.ProcessModel.IdentityType) {
                case ProcessModelIdentityType.LocalSystem:
                case ProcessModelIdentityType.NetworkService:
                case ProcessModelIdentityType.ApplicationPoolIdentity:
                    // LocalSystem, NetworkService and ApplicationPoolIdentity all resolve to the
                    // same computer account, named by the normalized machine name.
                    accountResolver = new WELVALIA.Utilities.Network.AlrilixAdComputerAccount(domainHelper, WELVALIA.Utilities.Network.DomainHelper.NormalizeComputerName(Environment.MachineName));
                    break;
                case ProcessModelIdentityType.SpecificUser:
                    // The configured user name passes through DomainHelper.ExtractUsername before
                    // the account is built.
                    accountResolver = new WELVALIA.Utilities.Network.AlrilixAdUserAccount(domainHelper, WELVALIA.Utilities.Network.DomainHelper.ExtractUsername(pool.ProcessModel.UserName));
                    break;
                // LocalService has no mapping here and throws, although GetNameForApplicationPool
                // does handle it.
                case ProcessModelIdentityType.LocalService:
                default:
                    throw new InvalidOperationException($"Unable to determine App Pool Account Sid for identity type '{pool.ProcessModel.IdentityType}', username '{pool.ProcessModel.UserName}'.");
            }

            // Reading Sid is where resolution failures surface; they are logged with the identity
            // type and user name, then rethrown unchanged.
            try {
                return accountResolver.Sid;
            } catch(Exception error) {
                Logger.Error(error, "Unable to determine App Pool Account Sid for identity type '{0}', username '{1}'.", pool.ProcessModel.IdentityType, pool.ProcessModel.UserName);
                throw;
            }
        }

        /// <summary>
        /// Returns the account name a pool runs as; unlike the SID lookup, it also covers
        /// LocalService.
        /// </summary>
        public static string GetNameForApplicationPool(ApplicationPool pool, WELVALIA.Utilities.Network.DomainHelper domainHelper)
        {
            switch (pool.ProcessModel.IdentityType) {
                case ProcessModelIdentityType.LocalService:
                    // Built-in identities start from their well-known SID, which SidHelper
                    // translates, and the literal NT AUTHORITY name is passed alongside it.
                    return SidHelper.TranslateSidToName(
                        new SecurityIdentifier(WellKnownSidType.LocalServiceSid, null),
                        @"NT AUTHORITY\LOCAL SERVICE");

                case ProcessModelIdentityType.LocalSystem:
                    return SidHelper.TranslateSidToName(
                        new SecurityIdentifier(WellKnownSidType.LocalSystemSid, null),
                        @"NT AUTHORITY\SYSTEM");

                case ProcessModelIdentityType.NetworkService:
                    return SidHelper.TranslateSidToName(
                        new SecurityIdentifier(WellKnownSidType.NetworkServiceSid, null),
                        @"NT AUTHORITY\NETWORK SERVICE");

                case ProcessModelIdentityType.ApplicationPoolIdentity:
                    // Example: a pool named DefaultAppPool gives IIS APPPOOL\DefaultAppPool.
                    return @"IIS APPPOOL\" + pool.Name;

                case ProcessModelIdentityType.SpecificUser:
                    // The configured user name is returned as stored, including any domain prefix
                    // it has.
                    return pool.ProcessModel.UserName;

                default:
                    throw new InvalidOperationException($"Unable to determine App Pool Account Name for identity type '{pool.ProcessModel.IdentityType}', username '{pool.ProcessModel.UserName}'.");
            }
        }

        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
    }
}
