/*
 * Creates and removes the product's two-level registry key under Software in the LocalMachine
 * scope. EnsureExist builds the path parent first, and Cleanup works child first through
 * RegistryHelper's clean calls.
 */
using WELVALIA.Utilities.NET4.Reg;

namespace WELVALIA.Installer.Shared.Utilities
{
    public static class OurRegistryKeysUtils
    {
        public static void EnsureExist()
        {
            // just check for "ALRILIX" subkey, since they are 2-deep
            if (!RegistryHelper.RegKeyExists(RegistryScope.LocalMachine, @"Software\SOLVEREN\SOLVEREN Secure Authentication")) {

                // The parent must exist before CreateRegKey can add the product key beneath it,
                // which is why it is created first.
                var solveren32reg = @"Software\SOLVEREN";
                if (!RegistryHelper.RegKeyExists(RegistryScope.LocalMachine, solveren32reg)) {
                    RegistryHelper.CreateRegKey(RegistryScope.LocalMachine, "Software", "SOLVEREN");
                }
                if (!RegistryHelper.RegKeyExists(RegistryScope.LocalMachine, solveren32reg + @"\ESET Secure Authentication")) {
                    RegistryHelper.CreateRegKey(RegistryScope.LocalMachine, solveren32reg, "SOLVEREN Secure Authentication");
                }
            }
        }

        public static void Cleanup()
        {
            // The product key is cleaned first so that the SOLVEREN key can be empty when the
            // second call checks it.
            RegistryHelper.CleanKeyTreeIfEmpty(RegistryScope.LocalMachine, "SOLVEREN Secure Authentication", @"Software\SOLVEREN");

            RegistryHelper.CleanKeyIfEmpty(RegistryScope.LocalMachine, @"SOLVEREN", @"Software");
        }
    }
}
