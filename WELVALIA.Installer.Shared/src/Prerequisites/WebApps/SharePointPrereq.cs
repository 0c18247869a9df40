/*
 * Checks that SharePoint or a related product is installed on a 64-bit machine and that IIS hosts
 * SharePoint web applications with usable pool identities. Installation is detected from the
 * registry in four ways: fixed product GUID lists under the 15.0 and 16.0 keys, a scan of 16.0
 * subkey display names, and a GUID whose product key carries no DisplayName subkey. The web
 * applications come from IisHelper and are cached, so the checks and later callers see the same
 * list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELVALIA.Installer.Shared.Tasks;
using WELVALIA.Installer.Shared.Utilities;
using WELVALIA.Utilities;
using Microsoft.Web.Administration;
using Microsoft.Win32;
using NLog;

namespace WELVALIA.Installer.Shared.Prerequisites.WebApps
{
    public class SharePointPrereq : PrerequisiteBase
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Matched as substrings, ignoring case, against DisplayName values in
        /// AreProductsInstalled_ByName.
        /// </summary>
        private static readonly string[] PossibleDisplayNameParts = {"SharePoint Server", "SharePoint Foundation", "Project Server", "Office Web Apps Server"};

        /// <summary>
        /// {0} takes a product GUID; DisplayName here is a subkey whose default value is read.
        /// </summary>
        private const string Sharepoint2013RegKey = @"SOFTWARE\Microsoft\Shared Tools\Web Server Extensions\15.0\WSS\InstalledProducts\{0}\DisplayName";
        /// <summary>
        /// Keys are GUIDs substituted into the format string; the names are only written to the
        /// trace log.
        /// </summary>
        private static readonly Dictionary<string, string> Sharepoint2013Products = new Dictionary<string, string>
        {
            { "35466B1A-B17B-4DFB-A703-F74E2A1F5F5E", "Project Server 2013" },
            { "BC7BAF08-4D97-462C-8411-341052402E71", " Project Server 2013 Preview" },
            { "C5D855EE-F32B-4A1C-97A8-F0A28CE02F9C", "SharePoint Server 2013" },
            { "CBF97833-C73A-4BAF-9ED3-D47B3CFF51BE", "SharePoint Server 2013 Preview" },
            { "B7D84C2B-0754-49E4-B7BE-7EE321DCE0A9", "SharePoint Server 2013 Enterprise" },
            { "298A586A-E3C1-42F0-AFE0-4BCFDC2E7CD0", "SharePoint Server 2013 Enterprise Preview" },
            { "D6B57A0D-AE69-4A3E-B031-1F993EE52EDC ", "Microsoft Office Web Apps Server 2013" },
            { "9FF54EBC-8C12-47D7-854F-3865D4BE8118", "SharePoint Foundation 2013" },
            { "90150000-110D-0000-1000-0000000FF1CE", "Microsoft SharePoint Server 2013" },
        };

        /// <summary>
        /// Same layout without the DisplayName subkey, so the default value of the product key
        /// itself is read.
        /// </summary>
        private const string Sharepoint2013RegKey_FoundationWithoutDisplayName = @"SOFTWARE\Microsoft\Shared Tools\Web Server Extensions\15.0\WSS\InstalledProducts\{0}";
        private static readonly Dictionary<string, string> Sharepoint2013Products_FoundationWithoutDisplayName = new Dictionary<string, string>
        {
            { "90150000-1110-0000-1000-0000000FF1CE", "SharePoint Foundation 2013" },
        };

        private const string Sharepoint2016RegKey = @"SOFTWARE\Microsoft\Shared Tools\Web Server Extensions\16.0\WSS\InstalledProducts\{0}\DisplayName";
        private static readonly Dictionary<string, string> Sharepoint2016Products = new Dictionary<string, string>
        {
            { "90160000-110D-0000-1000-0000000FF1CE", "Microsoft SharePoint Server 2016" },
        };

        /// <summary>
        /// Scanned subkey by subkey instead of by known GUIDs.
        /// </summary>
        private const string Sharepoint2016RegKey_InstalledProducts = @"SOFTWARE\Microsoft\Shared Tools\Web Server Extensions\16.0\WSS\InstalledProducts";

        public override string Title => "SharePoint Server";

        private IList<WebAppModel> _webAppModels;
        /// <summary>
        /// Loaded on first access; any non-null result, empty or not, is cached and reused.
        /// </summary>
        public IList<WebAppModel> WebAppModels => _webAppModels ?? ( _webAppModels = IisHelper.GetSharePointWebAppModels() );

        protected override ResultWrapper ExecuteInternal()
        {
            if (!OsBitness.Is64BitOs)
            {
                return Failure("SharePoint Server is not compatible with 32-bit processors.");
            }

            if (!SharePointIsInstalled)
            {
                return Failure("SharePoint Server is not installed.");
            }

            // Checked before the identity rules because All returns true on an empty list, which
            // would otherwise report the LocalService failure.
            if (WebAppModels.Count == 0)
            {
                return Failure(AddElevatedModeMessageIfNeeded("SharePoint Server detected, but unable to locate any SharePoint websites"));
            }

            // Fails only when every pool uses LocalService; one pool with any other identity lets
            // the check move on.
            if (WebAppModels.All(w => w.Pool.ProcessModel.IdentityType == ProcessModelIdentityType.LocalService))
            {
                return Failure("All SharePoint website application pools are running as LocalService, which is not supported. Change at least one pool identity to LocalSystem or a domain account and try again.");    
            }

            // Only ApplicationPoolIdentity raises this warning, so a mix of LocalService and
            // LocalSystem, NetworkService or specific-user pools reaches Success.
            if (WebAppModels.Any(w => w.Pool.ProcessModel.IdentityType == ProcessModelIdentityType.ApplicationPoolIdentity))
            {
                return Warning("One or more of the SharePoint website application pools is not running as a domain account, which is not recommended.");   
            }

            return Success;
        }

        /// <summary>
        /// Evaluated anew on each read; the four checks run in this order and stop at the first
        /// that finds a product.
        /// </summary>
        private static bool SharePointIsInstalled => AreProductsInstalled(Sharepoint2013RegKey, Sharepoint2013Products) ||
                                                     AreProductsInstalled(Sharepoint2016RegKey, Sharepoint2016Products) ||
                                                     AreProductsInstalled_ByName(Sharepoint2016RegKey_InstalledProducts) ||
                                                     AreProductsInstalled(Sharepoint2013RegKey_FoundationWithoutDisplayName, Sharepoint2013Products_FoundationWithoutDisplayName);

        /// <summary>
        /// Formats the key with each GUID in turn and reads the value with an empty name, which in
        /// the registry is the key's default value, stopping at the first non-empty one. For
        /// example the 2016 GUID gives SOFTWARE\Microsoft\Shared Tools\Web Server
        /// Extensions\16.0\WSS\InstalledProducts\90160000-110D-0000-1000-0000000FF1CE\DisplayName.
        /// </summary>
        private static bool AreProductsInstalled(string baseKey, Dictionary<string, string> products)
        {
            return products.Any(pair =>
            {
                string installedProduct = RegistryWrapper.GetValue(RegistryView.Registry64, RegistryHive.LocalMachine, string.Format(baseKey, pair.Key), string.Empty);
                if (!string.IsNullOrEmpty(installedProduct))
                {
                    Logger.Trace("Found {0} ({1})", pair.Value, installedProduct);
                    return true;
                }

                return false;
            });
        }
        
        /// <summary>
        /// Returns true for the first subkey whose DisplayName matches a part. Subkeys that do
        /// not match are skipped and later subkeys are checked.
        /// </summary>
        private static bool AreProductsInstalled_ByName(string baseKey)
        {
            Logger.Trace("Checking if SharePoint is installed (by name): {0}", baseKey);

            try
            {            
                foreach (string subKey in RegistryWrapper.GetSubKeys(RegistryView.Registry64, RegistryHive.LocalMachine, baseKey))
                {
                    Logger.Trace("Checking subKey: {0}", subKey);

                    try
                    {
                        string displayNameKey = baseKey + @"\" + subKey + @"\DisplayName";
                        Logger.Trace("Display name key: {0}", displayNameKey);

                        string displayName = RegistryWrapper.GetValue(RegistryView.Registry64, RegistryHive.LocalMachine, displayNameKey, string.Empty);
                        if (!string.IsNullOrEmpty(displayName))
                        {
                            Logger.Trace("Display name found: {0}", displayName);

                            // Both sides are upper-cased invariantly, so "Microsoft SharePoint
                            // Server 2016" matches the part "SharePoint Server".
                            displayName = displayName.ToUpperInvariant();
                            
                            if (PossibleDisplayNameParts.Any(possiblePart => displayName.Contains(possiblePart.ToUpperInvariant())))
                            {
                                return true;
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        // A failure reading one subkey is logged and the scan moves on to the next
                        // subkey.
                        Logger.Trace(e, "Unable to check if SharePoint is installed (subKey: {0}).", subKey);
                    }
                }
            }
            catch (Exception e)
            {
                // Reached when listing the subkeys fails; the method then reports not installed.
                Logger.Trace(e, "Unable to check if SharePoint is installed (by name).");
            }

            return false;
        }
    }
}
