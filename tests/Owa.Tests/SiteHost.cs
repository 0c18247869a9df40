/*
 * Builds a separate copy of the example OWA site in the temp folder for each instance. It rewrites
 * the copy's web.config so the connector calls the given core port, and fills bin with the test
 * output's DLLs minus the test-framework ones. It then starts ExampleHost on that folder and
 * blocks until the logon page answers, so callers get a site that is ready. Dispose stops the host
 * before deleting the folder.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using Tests.Shared;

namespace Owa.Tests
{
    /// <summary>
    /// Runs the example host (examples/AspNetHost) on a copy of examples/OwaSite (copied beside the
    /// tests) whose bin/ holds the module, its dependencies and the Exchange marker, its connector
    /// pointed at the given port on localhost; stops it when disposed.
    /// </summary>
    public sealed class SiteHost : IDisposable
    {
        /// <summary>
        /// DLLs whose file name starts with any of these prefixes stay out of the site's bin; every
        /// other DLL in the test output is copied.
        /// </summary>
        private static readonly string[] TestOnlyAssemblies = { "xunit", "Microsoft.TestPlatform", "Microsoft.VisualStudio", "testhost", "Owa.Tests" };

        private readonly ExampleHost _host;

        public string Root { get; }
        public Uri BaseUri => _host.BaseUri;

        public SiteHost(int corePort)
        {
            string output = AppDomain.CurrentDomain.BaseDirectory;
            // A new GUID gives each instance its own folder, so File.Copy, which does not
            // overwrite, never meets an existing file.
            Root = Path.Combine(Path.GetTempPath(), "owa-site-" + Guid.NewGuid().ToString("N"));
            string site = Path.Combine(output, "OwaSite");
            foreach (string file in Directory.GetFiles(site, "*", SearchOption.AllDirectories))
            {
                // Strips the source folder and its separator to get the path below it; for
                // example, "<site>\bin\x.dll" gives "bin\x.dll".
                string relative = file.Substring(site.Length + 1);
                Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(Root, relative)));
                File.Copy(file, Path.Combine(Root, relative));
            }
            string config = Path.Combine(Root, "web.config");
            // Only the quoted "localhost:8000" text is replaced; a config without that exact text
            // keeps its own address.
            File.WriteAllText(config, File.ReadAllText(config).Replace("\"localhost:8000\"", "\"localhost:" + corePort + "\""));
            string bin = Path.Combine(Root, "bin");
            Directory.CreateDirectory(bin);
            foreach (string dll in Directory.GetFiles(output, "*.dll").Where(f => !TestOnlyAssemblies.Any(Path.GetFileName(f).StartsWith)))
            {
                File.Copy(dll, Path.Combine(bin, Path.GetFileName(dll)));
            }

            _host = new ExampleHost(Root);
            using (var client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) })
            {
                // Retries requests for the logon page until one succeeds, with a limit of 60
                // passed to WaitUntil. Each attempt gives up after the client's 30-second timeout.
                _host.WaitUntil(() => client.GetAsync(new Uri(BaseUri, "auth/logon.aspx")).Result.Dispose(), 60);
            }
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
                // The folder is deleted even when stopping the host throws. An IOException, such
                // as one from files still in use, is ignored and leaves the folder behind.
                try { Directory.Delete(Root, true); } catch (IOException) { }
            }
        }
    }
}
