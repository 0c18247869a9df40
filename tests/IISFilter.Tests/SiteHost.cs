using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using WELVALIA.Constants;
using WELVALIA.Core.WindowsService;
using WELVALIA.Utilities;
using WELVALIA.Utilities.Logging;

namespace IISFilter.Tests
{
    /// <summary>
    /// The core, started in this process on scratch program data as the program starts it, and the
    /// example host (examples/AspNetHost) serving a copy of examples/IISFilterSite whose bin/ holds
    /// the filter; the site is pointed at the core. Both stop when disposed.
    /// </summary>
    public sealed class SiteHost : IDisposable
    {
        /// <summary>
        /// The Active Directory domain the DC-locator stand-in knows; the site's forms user is in it.
        /// </summary>
        public const string DomainSetting = "EXAMPLE=example.local=2f1c4a7e-0b6d-4c55-9a1e-3d2b8c7f6e10";

        private readonly string _scratch = Path.Combine(Path.GetTempPath(), "iisfilter-tests-" + Guid.NewGuid().ToString("N"));
        private readonly WelvaliaCoreService _core;
        private readonly Process _host;

        public int Port { get; }
        public Uri BaseUri => new Uri($"http://localhost:{Port}/");
        public string CoreUri { get; } = "http://localhost:" + ConfigurationManager.AppSettings["AlrilixAuthApiServicePort_NoSecure"] + "/";

        public SiteHost()
        {
            string output = AppDomain.CurrentDomain.BaseDirectory;
            string root = Path.Combine(_scratch, "site");
            string site = Path.GetFullPath(Path.Combine(ThisFolder(), "..", "..", "examples", "IISFilterSite"));
            foreach (string file in Directory.GetFiles(site, "*", SearchOption.AllDirectories))
            {
                string relative = file.Substring(site.Length + 1);
                if (relative.StartsWith("bin") || relative.StartsWith("obj") || relative.EndsWith(".csproj")) continue;
                Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(root, relative)));
                File.Copy(file, Path.Combine(root, relative));
            }
            string webConfig = Path.Combine(root, "web.config");
            File.WriteAllText(webConfig, File.ReadAllText(webConfig).Replace("localhost:8002", new Uri(CoreUri).Authority));
            string bin = Path.Combine(root, "bin");
            Directory.CreateDirectory(bin);
            foreach (string file in SiteAssemblies(output).Concat(new[] { Path.Combine(output, "libNetapi32.so") }))
                File.Copy(file, Path.Combine(bin, Path.GetFileName(file)));

            StartCore();
            _core = new WelvaliaCoreService();
            _core.Start();

            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            var start = new ProcessStartInfo("mono", $"\"{Path.Combine(output, "AspNetHost.exe")}\" --root \"{root}\" --port {Port}")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            start.EnvironmentVariables["NETAPI32_DOMAINS"] = DomainSetting;
            _host = Process.Start(start);
            _host.OutputDataReceived += (s, e) => { };
            _host.ErrorDataReceived += (s, e) => { };
            _host.BeginOutputReadLine();
            _host.BeginErrorReadLine();
            using (var client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) })
            {
                DateTime until = DateTime.UtcNow.AddSeconds(60);
                while (true)
                {
                    try
                    {
                        client.GetAsync(new Uri(BaseUri, "auth/login.aspx")).Result.Dispose();
                        break;
                    }
                    catch (Exception) when (DateTime.UtcNow < until && !_host.HasExited)
                    {
                        Thread.Sleep(500);
                    }
                }
            }
        }

        private static string ThisFolder([CallerFilePath] string file = null)
        {
            return Path.GetDirectoryName(file);
        }

        /// <summary>
        /// Points the core's program-data paths at the scratch folder and gives it the web console
        /// administrator it needs to start.
        /// </summary>
        private void StartCore()
        {
            string programData = WELVALIAConstants.LocalDataFolderLocation;
            foreach (var field in typeof(WELVALIAConstants).GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => f.FieldType == typeof(string) && !f.IsLiteral))
            {
                var value = (string)field.GetValue(null);
                if (value != null && value.StartsWith(programData))
                    field.SetValue(null, Path.Combine(_scratch, "core") + value.Substring(programData.Length));
            }
            Directory.CreateDirectory(Path.Combine(_scratch, "core"));
            WelvaliaLoggingConfiguration.ConfigureServiceLogging("IISFilterTests", false);
            var salt = CryptoHelper.generateSalt();
            var config = new AppConfig(WELVALIAConstants.WebAdminConfigFile);
            config.Set("WebConsoleUser", "admin");
            config.Set("WebConsolePassword", CryptoHelper.EncryptStringToStringWithIV_Aes(CryptoHelper.HashDataWithoutSalt("Adm1n-Passw0rd.ALRILIX." + salt)));
            config.Set("WebConsolePasswordSalt", CryptoHelper.EncryptStringToStringWithIV_Aes(salt));
            config.Save();
        }

        /// <summary>
        /// The site's marker assembly, the filter and what it references from the output folder.
        /// </summary>
        private static IEnumerable<string> SiteAssemblies(string output)
        {
            var found = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            var pending = new Queue<string>(new[] { "WELVALIA.Owa.Runner", "WELVALIA.IISFilter" });
            while (pending.Count > 0)
            {
                string file = Path.Combine(output, pending.Dequeue() + ".dll");
                if (!File.Exists(file) || !found.Add(file)) continue;
                foreach (var reference in Assembly.ReflectionOnlyLoadFrom(file).GetReferencedAssemblies())
                    pending.Enqueue(reference.Name);
            }
            return found;
        }

        /// <summary>
        /// A browser-like client: keeps cookies, does not follow redirects.
        /// </summary>
        public HttpClient CreateClient(CookieContainer cookies)
        {
            var handler = new HttpClientHandler { CookieContainer = cookies, AllowAutoRedirect = false };
            return new HttpClient(handler) { BaseAddress = BaseUri, Timeout = TimeSpan.FromSeconds(60) };
        }

        public void Dispose()
        {
            try
            {
                if (!_host.HasExited) _host.Kill();
                _host.WaitForExit(10000);
            }
            finally
            {
                _core.Stop();
                try { Directory.Delete(_scratch, true); } catch (IOException) { }
            }
        }
    }
}
