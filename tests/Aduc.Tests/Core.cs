using System;
using System.IO;
using System.Net;
using Tests.Shared;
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
            ScratchCore.UseScratchProgramData("aduc-tests");
            WelvaliaLoggingConfiguration.ConfigureServiceLogging("AducTests", false);
            ScratchCore.WriteWebAdminConfig("admin", "Adm1n-Passw0rd");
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
    }
}
