using System;
using System.Collections.Generic;
using WELVALIA.Installer.Shared.Components;
using WELVALIA.Services.Interfaces.StringEnums;
using WELVALIA.Utilities;
using Microsoft.Win32;

namespace WELVALIA.Installer.Shared.Utilities
{
    public class ADFSRegistryUtil
    {
        /// <summary>
        /// The registry view follows the OS bitness, not the process bitness, so a 32-bit installer
        /// on a 64-bit OS still reads and writes the 64-bit hive.
        /// </summary>
        private static readonly RegistryView View = OsBitness.Is64BitOs ? RegistryView.Registry64 : RegistryView.Registry32;
        private const string RootKey = @"Software\SOLVEREN\SOLVEREN Secure Authentication\ADFS";
        private const string VersionName = "Version";

        /// <summary>
        /// Only the components listed here are probed by GetInstalledADFSApps; a key for any other
        /// app under RootKey is ignored.
        /// </summary>
        private readonly List<IADFSComponent> AppNames;

        public ADFSRegistryUtil(InstallableComponentFactory installableComponentFactory)
        {
            AppNames = new List<IADFSComponent>
            {
                (IADFSComponent)installableComponentFactory.ADFS3
            };
        }

        /// <summary> 
        /// Returns list of app names which are registered to this device's ADFS. 
        /// </summary> 
        public Dictionary<IADFSComponent, ADFSRegistrationInfo> GetInstalledADFSApps()
        {
            Dictionary<IADFSComponent, ADFSRegistrationInfo> appsDictionary = new Dictionary<IADFSComponent, ADFSRegistrationInfo>();

            using (RegistryKey hklMachine = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, View))
            using (RegistryKey root = hklMachine.OpenSubKey(RootKey)) // One layer down from this is List of Apps 
            {
                // A missing root key means nothing was ever registered, so the result is an empty
                // dictionary rather than an error.
                if (root == null)
                {
                    return appsDictionary;
                }

                foreach (var appName in AppNames)
                {
                    using (RegistryKey appKey = root.OpenSubKey(appName.RegistryKey))
                    {
                        if (appKey == null)
                        {
                            continue;
                        }

                        // A subkey without a Version value gives null here, and the string-enum
                        // conversion then decides the outcome; a value that maps to no ADFSVersion
                        // is not filtered out.
                        var adfsVersion = ((string)appKey.GetValue(VersionName)).GetEnumFromStringValue<ADFSVersion>();
                        // Add throws on a duplicate key, so AppNames must not list the same
                        // component twice.
                        appsDictionary.Add(appName, new ADFSRegistrationInfo(adfsVersion));
                    }
                }
            }
            return appsDictionary;
        }

        /// <summary> 
        /// Registers app with given name to ADFS management on this device. 
        /// </summary> 
        /// <param name="appKey">Name of the app</param> 
        /// <param name="regInfo">Parameters of the registration</param> 
        public static void Enable(string appKey, ADFSRegistrationInfo regInfo)
        {
            using (RegistryKey hklMachine = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, View))
            using (RegistryKey root = hklMachine.OpenOrCreateSubKey(RootKey))
            using (RegistryKey key = root.OpenOrCreateSubKey(appKey))
            {
                key.SetValue(VersionName, regInfo.ADFSVersion.GetStringValue());
            }
        }

        /// <summary> 
        /// Unregisters app with given name from ADFS management on this device.  
        /// </summary> 
        /// <param name="appKeyName">Name of the app</param> 
        public static void Disable(string appKeyName)
        {
            using (RegistryKey hklMachine = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, View))
            using (RegistryKey root = hklMachine.OpenSubKey(RootKey, true)) // One layer down from this is List of Apps 
            {
                // The root key is opened writable because DeleteSubKeyTree needs write access; if
                // the root is absent there is nothing to remove.
                root?.DeleteSubKeyTree(appKeyName, false);
            }

            // Cleanup runs even when no root key existed.
            OurRegistryKeysUtils.Cleanup();
        }

    }
}
