/*
 * Builds a site folder inside a unique temp folder from the example site's sources, points its
 * web.config at the core's port, and fills bin with the filter's assemblies found by walking their
 * references. The core's program data, logging and admin login are then set up in the same temp
 * folder, and the core starts in this process. After that the example host serves the site with
 * NETAPI32_DOMAINS set, and the constructor waits until the login page answers. Dispose stops the
 * host, then the core, then deletes the temp folder.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Runtime.CompilerServices;
using Tests.Shared;
using WELVALIA.Core.WindowsService;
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
        private readonly ExampleHost _host;

        public int Port => _host.Port;
        public Uri BaseUri => _host.BaseUri;
        /// <summary>
        /// Read from app settings; its authority, localhost plus that port, replaces localhost:8002
        /// in the copied web.config.
        /// </summary>
        public string CoreUri { get; } = "http://localhost:" + ConfigurationManager.AppSettings["AlrilixAuthApiServicePort_NoSecure"] + "/";

        public SiteHost()
        {
            string output = AppDomain.CurrentDomain.BaseDirectory;
            string root = Path.Combine(_scratch, "site");
            // ThisFolder is the source file's folder, so the site is found in the source tree, not
            // beside the test output.
            string site = Path.GetFullPath(Path.Combine(ThisFolder(), "..", "..", "examples", "IISFilterSite"));
            foreach (string file in Directory.GetFiles(site, "*", SearchOption.AllDirectories))
            {
                string relative = file.Substring(site.Length + 1);
                // bin is rebuilt below from the test output, so the site's own bin and obj and its
                // project file are not copied.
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

            ScratchCore.UseScratchProgramDataAt(Path.Combine(_scratch, "core"));
            WelvaliaLoggingConfiguration.ConfigureServiceLogging("IISFilterTests", false);
            ScratchCore.WriteWebAdminConfig("admin", "Adm1n-Passw0rd");
            _core = new WelvaliaCoreService();
            _core.Start();

            _host = new ExampleHost(root, new Dictionary<string, string> { ["NETAPI32_DOMAINS"] = DomainSetting });
            using (var client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) })
            {
                // Any response counts as ready: the probe disposes it without checking the status.
                _host.WaitUntil(() => client.GetAsync(new Uri(BaseUri, "auth/login.aspx")).Result.Dispose(), 60);
            }
        }

        /// <summary>
        /// CallerFilePath makes the compiler pass this source file's path at build time.
        /// </summary>
        private static string ThisFolder([CallerFilePath] string file = null)
        {
            return Path.GetDirectoryName(file);
        }

        /// <summary>
        /// The site's marker assembly, the filter and what it references from the output folder.
        /// </summary>
        private static IEnumerable<string> SiteAssemblies(string output)
        {
            // The set doubles as the visited list, so an assembly reached twice, or through a
            // cycle, is read only once.
            var found = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            var pending = new Queue<string>(new[] { "WELVALIA.Owa.Runner", "WELVALIA.IISFilter" });
            while (pending.Count > 0)
            {
                string file = Path.Combine(output, pending.Dequeue() + ".dll");
                // Names with no DLL in the output folder are skipped, which ends that branch of
                // the walk.
                if (!File.Exists(file) || !found.Add(file)) continue;
                // Reflection-only loading reads the references from metadata without running the
                // assembly's code.
                foreach (var reference in Assembly.ReflectionOnlyLoadFrom(file).GetReferencedAssemblies())
                    pending.Enqueue(reference.Name);
            }
            return found;
        }

        public HttpClient CreateClient(CookieContainer cookies) => _host.CreateClient(cookies);

        public void Dispose()
        {
            try
            {
                _host?.Dispose();
            }
            finally
            {
                // This runs even if disposing the host throws, so the core still stops and the
                // folder is still removed.
                _core.Stop();
                // An IOException, such as a file still in use, leaves the folder behind instead of
                // failing Dispose.
                try { Directory.Delete(_scratch, true); } catch (IOException) { }
            }
        }
    }
}
