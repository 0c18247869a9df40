using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using Tests.Shared;
using WELVALIA.Constants;
using WELVALIA.Core.Services;
using WELVALIA.Core.Storage;
using WELVALIA.Core.WindowsService;
using WELVALIA.Services.Interfaces.Api;
using WELVALIA.Services.Interfaces.ApiDTOs;
using WELVALIA.Services.Interfaces.DTOs;
using WELVALIA.Services.Interfaces.Services;
using WELVALIA.Utilities;
using WELVALIA.Utilities.Logging;
using WELVALIA.Utilities.Realms;

namespace ADFSAdapter.Tests
{
    /// <summary>
    /// The core on localhost (app.config), started with its program data in a scratch folder, with
    /// the user alice (no 2FA: an unactivated core enables no 2FA method) in the realm of the domain
    /// EXAMPLE; and the example host doing AD FS's part against it (AdfsHost.exe.config), the DC
    /// locator stand-in knowing EXAMPLE.
    /// </summary>
    public sealed class CoreAndHost : IDisposable
    {
        private const string DomainGuid = "6f1c9a52-3b1d-4e0a-9c7e-2a4b5c6d7e8f";

        private readonly string _scratch;
        private readonly WelvaliaCoreService _core;
        private readonly Process _host;
        private readonly HttpClient _client;

        public CoreAndHost()
        {
            _scratch = ScratchCore.UseScratchProgramData("adfs-tests");
            WelvaliaLoggingConfiguration.ConfigureServiceLogging("AdfsTests", false);
            ScratchCore.WriteWebAdminConfig("admin", "Adm1n-Passw0rd");
            _core = new WelvaliaCoreService();
            _core.Start();
            var realm = new UserRealm { Type = "auth", Id = DomainGuid };
            RealmManagementService.SaveRealmWithNameConflictsResolution(
                new WELVALIA.Core.Realms.Realm { Key = realm.ExtractRealmKey(), Name = "example.local", Category = "ad_ldap" }, NinjectKernel.Get<IStorageProvider>());
            NinjectKernel.Get<IAuthenticationService>().CreateUser(realm, "alice", "+420603123456", "alice@example.com", "Alice", null);

            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            var start = new ProcessStartInfo("mono", $"\"{Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "AdfsHost.exe")}\" {port}")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
            };
            start.EnvironmentVariables["NETAPI32_DOMAINS"] = "EXAMPLE=example.local=" + DomainGuid;
            _host = Process.Start(start);
            _host.StandardOutput.ReadLine();
            _client = new HttpClient { BaseAddress = new Uri($"http://localhost:{port}/"), Timeout = TimeSpan.FromSeconds(60) };
        }

        /// <summary>
        /// AD FS's sign-in of the user: the page BeginAuthentication gives (or OnError's).
        /// </summary>
        public string SignIn(string user)
        {
            return _client.GetStringAsync("?user=" + Uri.EscapeDataString(user)).Result;
        }

        /// <summary>
        /// Posts the page's form (its AuthMethod and Context) with the given fields: the page
        /// TryEndAuthentication gives, or the claims.
        /// </summary>
        public string Post(string page, string fields)
        {
            string context = Regex.Match(page, "name=\"Context\" value=\"([^\"]*)\"").Groups[1].Value;
            var body = new StringContent("AuthMethod=alrilix_adfs_adapter&Context=" + context + fields, Encoding.UTF8, "application/x-www-form-urlencoded");
            return _client.PostAsync("", body).Result.Content.ReadAsStringAsync().Result;
        }

        /// <summary>
        /// The administrator's setting of the registered adapter (management API).
        /// </summary>
        public void AllowNon2FaUsers(bool allow)
        {
            var management = NinjectKernel.Get<IApiService_Management>();
            string key = management.GetComponentSettings(DefaultComponentTypes.ADFS).Single().Info.Key;
            management.SetComponentSettings(DefaultComponentTypes.ADFS, new List<ComponentWithSettings>
            {
                new ComponentWithSettings { Info = new ComponentInfo_KeyOnly { Key = key }, Settings = new ComponentSettings { AllowNon2FaUsers = allow } },
            });
        }

        public void Dispose()
        {
            _client.Dispose();
            _host.Kill();
            _host.WaitForExit(10000);
            _core.Stop();
            try { Directory.Delete(_scratch, true); } catch (IOException) { }
        }
    }
}
