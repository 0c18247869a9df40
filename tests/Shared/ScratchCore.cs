using System;
using System.IO;
using System.Linq;
using System.Reflection;
using WELVALIA.Constants;
using WELVALIA.Utilities;

namespace Tests.Shared
{
    /// <summary>
    /// What the test projects that start a core set up first: the program data in a scratch
    /// folder and the web-console admin. Compiled into each of them (Compile Include).
    /// </summary>
    public static class ScratchCore
    {
        /// <summary>
        /// Points every program-data path at a new scratch folder under the temp folder (Mono
        /// fixes the common application data folder at /usr/share); returns the folder.
        /// </summary>
        public static string UseScratchProgramData(string prefix = "tests")
        {
            return UseScratchProgramDataAt(Path.Combine(Path.GetTempPath(), prefix + "-" + Guid.NewGuid().ToString("N")));
        }

        /// <summary>
        /// Points every program-data path (the WELVALIAConstants string fields under
        /// LocalDataFolderLocation) at the given folder, which it creates; returns the folder.
        /// </summary>
        public static string UseScratchProgramDataAt(string scratch)
        {
            var programData = WELVALIAConstants.LocalDataFolderLocation;
            foreach (var field in typeof(WELVALIAConstants).GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => f.FieldType == typeof(string) && !f.IsLiteral))
            {
                var value = (string)field.GetValue(null);
                if (value != null && value.StartsWith(programData))
                    field.SetValue(null, scratch + value.Substring(programData.Length));
            }
            Directory.CreateDirectory(scratch);
            return scratch;
        }

        /// <summary>
        /// The web-console admin as the installer writes it: the salted hash and the salt, encrypted.
        /// </summary>
        public static void WriteWebAdminConfig(string user, string password)
        {
            var salt = CryptoHelper.generateSalt();
            var config = new AppConfig(WELVALIAConstants.WebAdminConfigFile);
            config.Set("WebConsoleUser", user);
            config.Set("WebConsolePassword", CryptoHelper.EncryptStringToStringWithIV_Aes(CryptoHelper.HashDataWithoutSalt(password + ".ALRILIX." + salt)));
            config.Set("WebConsolePasswordSalt", CryptoHelper.EncryptStringToStringWithIV_Aes(salt));
            config.Save();
        }
    }
}
