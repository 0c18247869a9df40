/*
 * Builds and tears down the whole environment for the identity provider tests as one collection
 * fixture. It starts the core against scratch program data, copies the example site and the run's
 * non-test assemblies into a scratch site folder, points its config at the core, creates its
 * certificate and hosts it. It then waits until the site has registered with the core, sets the
 * connector's site URL, and saves one configuration that links an upstream identity provider with
 * two service providers, one given field by field and one through a metadata file. Finally the
 * test parties are built from the site's published metadata. Parallel test runs are off, since all
 * tests share the fixed core port.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Runtime.CompilerServices;
using System.Text;
using Newtonsoft.Json.Linq;
using Tests.Shared;
using WELVALIA.Core.WindowsService;
using WELVALIA.Utilities;
using WELVALIA.Utilities.Logging;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace IdentityProvider.Tests
{
    /// <summary>
    /// The core on localhost (app.config) with its program data in a scratch folder, and the
    /// identity provider's example site served by the example host on a free port, with its own
    /// certificate store; one configuration ("main") is saved in the core for the test parties.
    /// </summary>
    public sealed class IdentityProviderSite : IDisposable
    {
        public const string Collection = "Identity provider site";
        public const string ConfigurationPath = "main";
        private const string CoreAddress = "http://localhost:18122/";
        /// <summary>
        /// File-name prefixes of the test runner's own assemblies; output files that start with any
        /// of them are kept out of the site's bin folder.
        /// </summary>
        private static readonly string[] TestOnlyAssemblies = { "xunit", "Microsoft.TestPlatform", "Microsoft.VisualStudio", "testhost", "IdentityProvider.Tests" };

        private readonly WelvaliaCoreService _core = new WelvaliaCoreService();
        private ExampleHost _host;
        private string _scratch;

        public Uri BaseUri => _host.BaseUri;
        /// <summary>
        /// The site address without a trailing slash, as saved in the connector's SiteUrl setting.
        /// </summary>
        public string SiteUrl => BaseUri.OriginalString.TrimEnd('/');
        public UpstreamIdentityProvider Upstream { get; private set; }
        public TestServiceProvider ServiceProvider { get; private set; }
        /// <summary>A second service provider, configured from its metadata, which lists no logout service.</summary>
        public TestServiceProvider MetadataServiceProvider { get; private set; }
        public const string MetadataServiceProviderIssuer = "http://localhost/test-sp-metadata";

        public IdentityProviderSite()
        {
            try
            {
                Start();
            }
            catch
            {
                // xunit disposes no fixture whose constructor failed: stop the host and the core here.
                Dispose();
                throw;
            }
        }

        private void Start()
        {
            // A GUID-named folder under temp keeps program data, site files and the certificate
            // store apart from every other run; Dispose deletes it.
            _scratch = Path.Combine(Path.GetTempPath(), "idp-tests-" + Guid.NewGuid().ToString("N"));
            ScratchCore.UseScratchProgramDataAt(Path.Combine(_scratch, "programdata"));
            WelvaliaLoggingConfiguration.ConfigureServiceLogging("IdentityProviderTests", false);
            ScratchCore.WriteWebAdminConfig("admin", "Adm1n-Passw0rd");
            _core.Start();

            string output = AppDomain.CurrentDomain.BaseDirectory;
            // The repository root is two levels above this source file's path, so the example site
            // is found wherever the tests are run from.
            string repo = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(SourceFile()), "..", ".."));
            string root = Path.Combine(_scratch, "site");
            string site = Path.Combine(repo, "examples", "IdentityProviderSite");
            Directory.CreateDirectory(Path.Combine(root, "bin"));
            foreach (string file in Directory.GetFiles(site))
                File.Copy(file, Path.Combine(root, Path.GetFileName(file)));
            // Only .dll and .compiled files are copied from the test output into the site's bin
            // folder, minus the runner's assemblies.
            foreach (string file in Directory.GetFiles(output).Where(f => f.EndsWith(".dll") || f.EndsWith(".compiled")).Where(f => !TestOnlyAssemblies.Any(Path.GetFileName(f).StartsWith)))
                File.Copy(file, Path.Combine(root, "bin", Path.GetFileName(file)));
            string webConfig = Path.Combine(root, "web.config");
            // Swaps the site's core address localhost:8002 for the authority of CoreAddress,
            // localhost:18122, so the site talks to the core started above.
            File.WriteAllText(webConfig, File.ReadAllText(webConfig).Replace("localhost:8002", new Uri(CoreAddress).Authority));

            // The site's certificate goes into a certificate store of its own (Mono keeps the
            // user's store under XDG_CONFIG_HOME).
            string configHome = Path.Combine(_scratch, "config");
            // The certificate script runs under bash with the scratch config folder as
            // XDG_CONFIG_HOME; Run fails setup if the script exits nonzero.
            Run("bash", $"\"{Path.Combine(root, "make-certificate.sh")}\" \"{root}\"", configHome);

            // The host gets the same XDG_CONFIG_HOME, so the site reads the certificate from the
            // store the script wrote to.
            _host = new ExampleHost(root, new Dictionary<string, string> { ["XDG_CONFIG_HOME"] = configHome });

            // The first request starts the application; the metadata address of a configuration
            // not yet saved registers the identity provider with the core.
            using (var browser = new Browser(BaseUri))
            {
                // Retries fetching the metadata until it succeeds, with a limit of 90 passed to
                // WaitUntil; this first request is also what starts the application.
                _host.WaitUntil(() => browser.GetText(ConfigurationPath + "/metadata/ToServiceProviders"), 90);
            }

            Upstream = new UpstreamIdentityProvider(Certificates.Create("upstream-idp", _scratch));
            // Single() requires exactly one registered connector; with none or several, setup
            // throws and the constructor's catch disposes the fixture.
            var component = ((JArray)Manage("GetComponentSettings", new { componentType = "identity_provider_connector" })).Single();
            string componentKey = (string)component["Info"]["Key"];
            Manage("SetComponentSettings", new { componentType = "identity_provider_connector", components = new[] { new { Info = new { Key = componentKey }, Settings = new { SiteUrl = SiteUrl } } } });
            string spMetadata = Path.Combine(_scratch, "sp-metadata.xml");
            // A minimal metadata file for the second service provider: one POST assertion consumer
            // service and no logout service.
            File.WriteAllText(spMetadata, "<EntityDescriptor xmlns=\"urn:oasis:names:tc:SAML:2.0:metadata\" entityID=\"" + MetadataServiceProviderIssuer + "\">"
                + "<SPSSODescriptor protocolSupportEnumeration=\"urn:oasis:names:tc:SAML:2.0:protocol\">"
                + "<AssertionConsumerService Binding=\"urn:oasis:names:tc:SAML:2.0:bindings:HTTP-POST\" Location=\"" + TestServiceProvider.AssertionConsumerService + "\" index=\"0\"/>"
                + "</SPSSODescriptor></EntityDescriptor>");
            // The upstream and the first service provider (ConfigurationType 1) are given field by
            // field, while the second (ConfigurationType 0) is read from the metadata file through
            // its file URI; the first provider's single rule copies ClaimTypesCopied.From to
            // ClaimTypesCopied.To.
            Manage("CreateIdentityProviderConfiguration", new
            {
                componentKey,
                configuration = new
                {
                    Name = "Main",
                    Path = ConfigurationPath,
                    Enabled = true,
                    AllowNon2FaUsers = true,
                    RealmMode = 0,
                    OriginalIdentityProvider = new
                    {
                        ConfigurationType = 1,
                        SingleSignOnDestination = UpstreamIdentityProvider.SingleSignOnDestination,
                        SingleLogoutDestination = UpstreamIdentityProvider.SingleLogoutDestination,
                        SignatureValidationCertificate = Certificates.ToPem(Upstream.Certificate),
                    },
                    ServiceProviders = new object[]
                    {
                        new
                        {
                            DisplayName = "Test SP",
                            ConfigurationType = 1,
                            Issuer = TestServiceProvider.Issuer,
                            SingleSignOnDestination = TestServiceProvider.AssertionConsumerService,
                            SingleLogoutResponseDestination = TestServiceProvider.SingleLogoutService,
                            ClaimsTranslationRules = new[] { new { RuleType = 2, RuleParams = new[] { ClaimTypesCopied.From, ClaimTypesCopied.To } } },
                        },
                        new
                        {
                            DisplayName = "Metadata SP",
                            ConfigurationType = 0,
                            MetadataUrl = new Uri(spMetadata).AbsoluteUri,
                            ClaimsTranslationRules = new object[0],
                        }
                    },
                }
            });
            using (var browser = new Browser(BaseUri))
            {
                // Both test service providers read the same service-provider metadata and differ
                // only in issuer; the upstream is made to trust the proxy through the metadata
                // meant for identity providers.
                ServiceProvider = new TestServiceProvider(browser.GetText(ConfigurationPath + "/metadata/ToServiceProviders"));
                MetadataServiceProvider = new TestServiceProvider(browser.GetText(ConfigurationPath + "/metadata/ToServiceProviders"), MetadataServiceProviderIssuer);
                Upstream.TrustProxy(browser.GetText(ConfigurationPath + "/metadata/ToIdentityProvider"));
            }
        }

        /// <summary>
        /// The copy rule of the test service provider: the e-mail claim, copied to a name claim.
        /// </summary>
        public static class ClaimTypesCopied
        {
            public const string From = "http://schemas.xmlsoap.org/ws/2005/05/identity/claims/emailaddress";
            public const string To = "http://schemas.xmlsoap.org/ws/2005/05/identity/claims/name";
        }

        public Browser CreateBrowser()
        {
            return new Browser(BaseUri);
        }

        /// <summary>
        /// A management call (JSON over HTTP, as the web console makes it).
        /// </summary>
        public static JToken Manage(string method, object request)
        {
            using (var client = new WebClient())
            {
                client.Headers[HttpRequestHeader.ContentType] = "application/json";
                // Serializes the request object to JSON and posts it to manage/v2/ plus the method
                // name; WebClient throws on an error status, so a failing call fails the test, and
                // an empty answer gives null instead of a parse error.
                string answer = client.UploadString(CoreAddress + "manage/v2/" + method, JObject.FromObject(request).ToString());
                return answer.Length == 0 ? null : JToken.Parse(answer);
            }
        }

        public void Dispose()
        {
            try
            {
                // The host is disposed first; the finally block still stops the core and removes
                // the scratch folder if disposing the host throws, and an IOException while
                // deleting is ignored so that cleanup does not fail the run.
                _host?.Dispose();
            }
            finally
            {
                _core.Stop();
                try { Directory.Delete(_scratch, true); } catch (IOException) { }
            }
        }

        /// <summary>
        /// CallerFilePath supplies the caller's source path at build time, so a call with no
        /// argument returns this file's path.
        /// </summary>
        private static string SourceFile([CallerFilePath] string path = null)
        {
            return path;
        }

        internal static void Run(string program, string arguments, string configHome)
        {
            var start = new ProcessStartInfo(program, arguments) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
            start.EnvironmentVariables["XDG_CONFIG_HOME"] = configHome;
            using (var process = Process.Start(start))
            {
                string error = process.StandardError.ReadToEnd();
                process.StandardOutput.ReadToEnd();
                // Standard error is read in full for the failure message; the process must exit
                // within 60000 ms with code 0, or the assertion names the command and its error
                // text.
                Assert.True(process.WaitForExit(60000) && process.ExitCode == 0, program + " " + arguments + ": " + error);
            }
        }
    }

    /// <summary>
    /// Ties the fixture to the collection name, so every test class in that collection shares one
    /// site and core, created once and disposed after the last test.
    /// </summary>
    [CollectionDefinition(IdentityProviderSite.Collection)]
    public class IdentityProviderSiteCollection : ICollectionFixture<IdentityProviderSite>
    {
    }
}
