using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;

namespace IISFilter.Tests
{
    /// <summary>
    /// Runs the example host (examples/AspNetHost) on a copy of examples/IISFilterSite whose bin/
    /// holds the filter's assemblies, on a free localhost port; stops it when disposed.
    /// </summary>
    public sealed class SiteHost : IDisposable
    {
        private static readonly string[] TestOnlyAssemblies = { "xunit", "Microsoft.TestPlatform", "Microsoft.VisualStudio", "testhost", "IISFilter.Tests" };

        /// <summary>
        /// The Active Directory domain the DC-locator stand-in knows; the site's forms users are in it.
        /// </summary>
        public const string Domain = "EXAMPLE";
        public const string DomainDns = "example.local";
        public const string DomainGuid = "2f1c4a7e-0b6d-4c55-9a1e-3d2b8c7f6e10";

        private readonly Process _process;

        public string Root { get; }
        public int Port { get; }
        public Uri BaseUri => new Uri($"http://localhost:{Port}/");

        public SiteHost()
        {
            string output = AppDomain.CurrentDomain.BaseDirectory;
            string repo = output;
            while (!File.Exists(Path.Combine(repo, "Security.slnx")))
            {
                repo = Path.GetDirectoryName(repo.TrimEnd(Path.DirectorySeparatorChar));
            }

            Root = Path.Combine(Path.GetTempPath(), "iisfilter-site-" + Guid.NewGuid().ToString("N"));
            string site = Path.Combine(repo, "examples", "IISFilterSite");
            foreach (string file in Directory.GetFiles(site, "*", SearchOption.AllDirectories))
            {
                string relative = file.Substring(site.Length + 1);
                if (relative.StartsWith("bin") || relative.StartsWith("obj") || relative.EndsWith(".csproj")) continue;
                Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(Root, relative)));
                File.Copy(file, Path.Combine(Root, relative));
            }
            string bin = Path.Combine(Root, "bin");
            Directory.CreateDirectory(bin);
            foreach (string dll in Directory.GetFiles(output, "*.dll").Concat(Directory.GetFiles(output, "*.so")).Where(f => !TestOnlyAssemblies.Any(Path.GetFileName(f).StartsWith)))
            {
                File.Copy(dll, Path.Combine(bin, Path.GetFileName(dll)));
            }

            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();

            _process = Process.Start(new ProcessStartInfo("mono", $"\"{Path.Combine(output, "AspNetHost.exe")}\" --root \"{Root}\" --port {Port}")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                EnvironmentVariables = { ["NETAPI32_DOMAINS"] = Domain + "=" + DomainDns + "=" + DomainGuid },
            });
            _process.OutputDataReceived += (s, e) => { };
            _process.ErrorDataReceived += (s, e) => { };
            _process.BeginOutputReadLine();
            _process.BeginErrorReadLine();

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
                    catch (Exception) when (DateTime.UtcNow < until && !_process.HasExited)
                    {
                        Thread.Sleep(500);
                    }
                }
            }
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
                if (!_process.HasExited) _process.Kill();
                _process.WaitForExit(10000);
            }
            finally
            {
                try { Directory.Delete(Root, true); } catch (IOException) { }
            }
        }
    }
}
