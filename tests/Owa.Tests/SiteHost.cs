using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;

namespace Owa.Tests
{
    /// <summary>
    /// Runs the example host (examples/AspNetHost) on a copy of examples/OwaSite (copied beside the
    /// tests) whose bin/ holds the module, its dependencies and the Exchange marker, its connector
    /// pointed at the given port on localhost; stops it when disposed.
    /// </summary>
    public sealed class SiteHost : IDisposable
    {
        private static readonly string[] TestOnlyAssemblies = { "xunit", "Microsoft.TestPlatform", "Microsoft.VisualStudio", "testhost", "Owa.Tests" };

        private readonly Process _process;

        public string Root { get; }
        public Uri BaseUri { get; }

        public SiteHost(int corePort)
        {
            string output = AppDomain.CurrentDomain.BaseDirectory;
            Root = Path.Combine(Path.GetTempPath(), "owa-site-" + Guid.NewGuid().ToString("N"));
            string site = Path.Combine(output, "OwaSite");
            foreach (string file in Directory.GetFiles(site, "*", SearchOption.AllDirectories))
            {
                string relative = file.Substring(site.Length + 1);
                Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(Root, relative)));
                File.Copy(file, Path.Combine(Root, relative));
            }
            string config = Path.Combine(Root, "web.config");
            File.WriteAllText(config, File.ReadAllText(config).Replace("\"localhost:8000\"", "\"localhost:" + corePort + "\""));
            string bin = Path.Combine(Root, "bin");
            Directory.CreateDirectory(bin);
            foreach (string dll in Directory.GetFiles(output, "*.dll").Where(f => !TestOnlyAssemblies.Any(Path.GetFileName(f).StartsWith)))
            {
                File.Copy(dll, Path.Combine(bin, Path.GetFileName(dll)));
            }

            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            BaseUri = new Uri($"http://localhost:{port}/");

            _process = Process.Start(new ProcessStartInfo("mono", $"\"{Path.Combine(output, "AspNetHost.exe")}\" --root \"{Root}\" --port {port}")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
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
                        client.GetAsync(new Uri(BaseUri, "auth/logon.aspx")).Result.Dispose();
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
