using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Aduc.Tests
{
    /// <summary>
    /// What ADUC's machine has and this one lacks: an X display for the WinForms pages (an Xvfb of
    /// the tests' own when none is set), the example domain's directory (slapd serving
    /// examples/AducHost/ldap on a free localhost port) and its domain controller locator
    /// (the Netapi32 stand-in, told the domain through NETAPI32_DOMAINS).
    /// </summary>
    public sealed class Domain : IDisposable
    {
        public const string DomainGuid = "3f2504e0-4f89-11d3-9a0c-0305e82c3301";
        private readonly Process _slapd;
        private Process _xvfb;
        private readonly int _port;

        public Domain()
        {
            if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("DISPLAY")))
            {
                // Xvfb picks a free display and writes its number when it is ready.
                _xvfb = Process.Start(new ProcessStartInfo("Xvfb", "-displayfd 1 -nolisten tcp") { UseShellExecute = false, RedirectStandardOutput = true });
                Environment.SetEnvironmentVariable("DISPLAY", ":" + _xvfb.StandardOutput.ReadLine());
            }
            Environment.SetEnvironmentVariable("NETAPI32_DOMAINS", "EXAMPLE=example.com=" + DomainGuid);

            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            _port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            var data = Path.Combine(Path.GetTempPath(), "aduc-tests-" + Guid.NewGuid().ToString("N"));
            var start = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ldap", "start.sh");
            _slapd = Process.Start(new ProcessStartInfo("sh", $"\"{start}\" \"{data}\" {_port}") { UseShellExecute = false });
            AppDomain.CurrentDomain.DomainUnload += (sender, e) => Dispose();
            for (var i = 0; i < 100 && !Answers(); i++)
                Thread.Sleep(100);
        }

        /// <summary>
        /// The LDAP path ADUC hands over for a user of the example domain.
        /// </summary>
        public string UserPath(string cn)
        {
            return $"LDAP://localhost:{_port}/CN={cn},CN=Users,DC=example,DC=com";
        }

        public string RootPath => $"LDAP://localhost:{_port}";

        public void Dispose()
        {
            foreach (var process in new[] { _slapd, _xvfb })
            {
                if (process != null && !process.HasExited)
                    process.Kill();
            }
        }

        private bool Answers()
        {
            try
            {
                using (new TcpClient("localhost", _port))
                    return true;
            }
            catch (SocketException)
            {
                return false;
            }
        }
    }

    /// <summary>
    /// The tests share the extension's static connection settings and the core, so they run one
    /// at a time.
    /// </summary>
    [CollectionDefinition("aduc")]
    public class AducCollection : ICollectionFixture<Domain>, ICollectionFixture<Core>
    {
    }
}
