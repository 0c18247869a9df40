using System.Collections.Generic;
using Microsoft.Win32;

namespace WELVALIA.Installer.Shared.Utilities
{
    /// <summary>
    /// Reads registry values and key names in a given view. A missing key or value reads as null
    /// (or no names); the 64Or32 variants try the 64-bit view first, then the 32-bit one.
    /// </summary>
    public static class RegistryWrapper
    {
        public static string GetValue(RegistryView view, RegistryHive hive, string keyPath, string valueName)
        {
            using (var baseKey = RegistryKey.OpenBaseKey(hive, view))
            using (var key = baseKey.OpenSubKey(keyPath))
            {
                return key?.GetValue(valueName)?.ToString();
            }
        }

        public static IEnumerable<string> GetSubKeys(RegistryView view, RegistryHive hive, string keyPath)
        {
            using (var baseKey = RegistryKey.OpenBaseKey(hive, view))
            using (var key = baseKey.OpenSubKey(keyPath))
            {
                return key == null ? new string[0] : key.GetSubKeyNames();
            }
        }

        public static string GetValue64Or32(RegistryHive hive, string keyPath, string valueName)
        {
            return GetValue(RegistryView.Registry64, hive, keyPath, valueName)
                ?? GetValue(RegistryView.Registry32, hive, keyPath, valueName);
        }

        public static IEnumerable<string> GetValueNames64Or32(RegistryHive hive, string keyPath)
        {
            foreach (var view in new[] { RegistryView.Registry64, RegistryView.Registry32 })
            {
                using (var baseKey = RegistryKey.OpenBaseKey(hive, view))
                using (var key = baseKey.OpenSubKey(keyPath))
                {
                    if (key != null)
                    {
                        return key.GetValueNames();
                    }
                }
            }
            return new string[0];
        }

        /// <summary>
        /// Opens the subkey for writing, creating it (and missing parents) when absent.
        /// </summary>
        public static RegistryKey OpenOrCreateSubKey(this RegistryKey key, string subKey)
        {
            return key.OpenSubKey(subKey, true) ?? key.CreateSubKey(subKey);
        }
    }
}
