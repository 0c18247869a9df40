using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using WELVALIA.Constants;
using WELVALIA.Core.Storage;
using WELVALIA.Core.Users;
using WELVALIA.Core.WindowsService;
using WELVALIA.Management.ADUC;
using WELVALIA.Utilities;
using WELVALIA.Utilities.Logging;
using WELVALIA.Utilities.Realms;
using Xunit;

namespace Aduc.Tests
{
    /// <summary>
    /// The core on localhost (app.config), started with its program data in a scratch folder, and
    /// the extension loaded as ADUC loads it. The tests arrange the core's users through its own
    /// storage (an unactivated core enables no 2FA method).
    /// </summary>
    public sealed class Core : IDisposable
    {
        private readonly WelvaliaCoreService _core;

        public Core()
        {
            UseScratchProgramData();
            WelvaliaLoggingConfiguration.ConfigureServiceLogging("AducTests", false);
            WriteWebAdminConfig("admin", "Adm1n-Passw0rd");
            _core = new WelvaliaCoreService();
            _core.Start();
            new AducExtension();
        }

        public void Dispose()
        {
            _core.Stop();
        }

        public static WELVALIAUser User(string userName)
        {
            var realm = StandardRealms.CreateRealmForAdDomain("example.com");
            return NinjectKernel.Get<IStorageProvider>().Get().userStorage.GetUser(RealmUtils.ExtractRealmKey(realm), userName).Value;
        }

        public static void Change(string userName, Action<WELVALIAUser> change)
        {
            var user = User(userName);
            change(user);
            NinjectKernel.Get<IStorageProvider>().Get().userStorage.SaveUser(user, false);
        }

        /// <summary>
        /// A component registers itself as it does at its start (auth API, JSON over HTTP).
        /// </summary>
        public static void RegisterComponent(string componentType, string machineName)
        {
            using (var client = new WebClient())
            {
                client.Headers[HttpRequestHeader.ContentType] = "application/json";
                client.UploadString("http://localhost:18114/auth/v2/RegisterComponent", "{\"componentType\":\"" + componentType
                    + "\",\"callerName\":\"SYSTEM\",\"machineName\":\"" + machineName + "\",\"componentStartup\":true}");
            }
        }

        /// <summary>
        /// Points every program-data path at a scratch folder (Mono fixes the common application
        /// data folder at /usr/share).
        /// </summary>
        private static void UseScratchProgramData()
        {
            var scratch = Path.Combine(Path.GetTempPath(), "aduc-tests-" + Guid.NewGuid().ToString("N"));
            var programData = WELVALIAConstants.LocalDataFolderLocation;
            foreach (var field in typeof(WELVALIAConstants).GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => f.FieldType == typeof(string) && !f.IsLiteral))
            {
                var value = (string)field.GetValue(null);
                if (value != null && value.StartsWith(programData))
                    field.SetValue(null, scratch + value.Substring(programData.Length));
            }
            System.IO.Directory.CreateDirectory(scratch);
        }

        /// <summary>
        /// The web-console admin as the installer writes it: the salted hash and the salt, encrypted.
        /// </summary>
        private static void WriteWebAdminConfig(string user, string password)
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
