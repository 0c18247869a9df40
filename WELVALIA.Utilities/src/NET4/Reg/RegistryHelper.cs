using Microsoft.Win32;

namespace WELVALIA.Utilities.NET4.Reg
{
    public enum RegistryScope
    {
        LocalMachine
    }

    /// <summary>
    /// Reads and writes keys and values below a registry root, given as path plus name.
    /// </summary>
    public static class RegistryHelper
    {
        private static RegistryKey Root(RegistryScope scope)
        {
            return Registry.LocalMachine;
        }

        public static bool RegKeyExists(RegistryScope scope, string path)
        {
            using (var key = Root(scope).OpenSubKey(path))
            {
                return key != null;
            }
        }

        public static bool RegValueExists(RegistryScope scope, string path, string name)
        {
            using (var key = Root(scope).OpenSubKey(path))
            {
                return key != null && key.GetValue(name) != null;
            }
        }

        public static void SetRegValue(RegistryScope scope, string path, string name, object value)
        {
            using (var key = Root(scope).CreateSubKey(path))
            {
                key.SetValue(name, value);
            }
        }

        /// <summary>
        /// Creates the subkey keyName under path with value as its default value.
        /// </summary>
        public static void SetRegKey(RegistryScope scope, string path, string keyName, string value)
        {
            using (var key = Root(scope).CreateSubKey(path + "\\" + keyName))
            {
                key.SetValue("", value);
            }
        }

        public static void DeleteRegValue(RegistryScope scope, string path, string name)
        {
            using (var key = Root(scope).OpenSubKey(path, true))
            {
                key?.DeleteValue(name, false);
            }
        }

        public static void DeleteRegKey(RegistryScope scope, string path, string keyName)
        {
            using (var key = Root(scope).OpenSubKey(path, true))
            {
                key?.DeleteSubKeyTree(keyName, false);
            }
        }
        /// <summary>
        /// Creates the subkey keyName under path (an existing key is left as it is).
        /// </summary>
        public static void CreateRegKey(RegistryScope scope, string path, string keyName)
        {
            using (Root(scope).CreateSubKey(path + "\\" + keyName))
            {
            }
        }

        /// <summary>
        /// Deletes the subkey keyName under path when it holds no values and no subkeys.
        /// </summary>
        public static void CleanKeyIfEmpty(RegistryScope scope, string keyName, string path)
        {
            DeleteSubKeyWhen(scope, keyName, path, key => key.ValueCount == 0 && key.SubKeyCount == 0);
        }

        /// <summary>
        /// Deletes the subkey keyName under path when no key in its tree holds a value.
        /// </summary>
        public static void CleanKeyTreeIfEmpty(RegistryScope scope, string keyName, string path)
        {
            DeleteSubKeyWhen(scope, keyName, path, HasNoValues);
        }

        private static void DeleteSubKeyWhen(RegistryScope scope, string keyName, string path, System.Func<RegistryKey, bool> empty)
        {
            using (var parent = Root(scope).OpenSubKey(path, true))
            {
                if (parent == null)
                {
                    return;
                }
                bool delete;
                using (var key = parent.OpenSubKey(keyName))
                {
                    if (key == null)
                    {
                        return;
                    }
                    delete = empty(key);
                }
                if (delete)
                {
                    parent.DeleteSubKeyTree(keyName, false);
                }
            }
        }

        private static bool HasNoValues(RegistryKey key)
        {
            if (key.ValueCount > 0)
            {
                return false;
            }
            foreach (var name in key.GetSubKeyNames())
            {
                using (var subKey = key.OpenSubKey(name))
                {
                    if (subKey != null && !HasNoValues(subKey))
                    {
                        return false;
                    }
                }
            }
            return true;
        }
    }
}
