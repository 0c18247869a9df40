using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using Xunit;

namespace ADFSAdapter.Tests
{
    public class AdfsHostTests
    {
        /// <summary>
        /// The example host loads the adapter by its registered type name and signs a user in; with
        /// the core unreachable the adapter reports the failure through AD FS's error path (OnError),
        /// and the page offers no OTP field.
        /// </summary>
        [Fact]
        public void SignInWithCoreUnreachableShowsTheErrorForm()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();

            string host = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "AdfsHost.exe");
            using (var process = Process.Start(new ProcessStartInfo("mono", $"\"{host}\" {port}") { UseShellExecute = false, RedirectStandardOutput = true }))
            using (var client = new HttpClient { Timeout = TimeSpan.FromSeconds(60) })
            {
                try
                {
                    Assert.StartsWith("AD FS host listening", process.StandardOutput.ReadLine());
                    string page = client.GetStringAsync($"http://localhost:{port}/?user=EXAMPLE%5Calice").Result;

                    Assert.Contains("<div id=\"error\" class=\"error\">An internal server error has occurred. Please try again.</div>", page);
                    Assert.DoesNotContain("name=\"otp\"", page);
                }
                finally
                {
                    process.Kill();
                    process.WaitForExit(10000);
                }
            }
        }
    }
}
