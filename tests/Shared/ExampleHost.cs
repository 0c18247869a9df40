using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;

namespace Tests.Shared
{
    /// <summary>
    /// The example ASP.NET host (examples/AspNetHost, built beside the tests) serving a site folder
    /// on a free port of localhost; killed when disposed. Compiled into the test projects that
    /// serve a site (Compile Include).
    /// </summary>
    public sealed class ExampleHost : IDisposable
    {
        private readonly Process _process;

        public int Port { get; }
        public Uri BaseUri => new Uri($"http://localhost:{Port}/");

        public ExampleHost(string root, IDictionary<string, string> environment = null)
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            var start = new ProcessStartInfo("mono", $"\"{Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "AspNetHost.exe")}\" --root \"{root}\" --port {Port}")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            foreach (var variable in environment ?? new Dictionary<string, string>())
                start.EnvironmentVariables[variable.Key] = variable.Value;
            _process = Process.Start(start);
            _process.OutputDataReceived += (s, e) => { };
            _process.ErrorDataReceived += (s, e) => { };
            _process.BeginOutputReadLine();
            _process.BeginErrorReadLine();
        }

        /// <summary>
        /// Repeats the request until it doesn't throw (the first request starts the application),
        /// the host has exited or the time is up; then the last failure is thrown.
        /// </summary>
        public void WaitUntil(Action request, int seconds)
        {
            DateTime until = DateTime.UtcNow.AddSeconds(seconds);
            while (true)
            {
                try
                {
                    request();
                    return;
                }
                catch (Exception) when (DateTime.UtcNow < until && !_process.HasExited)
                {
                    Thread.Sleep(500);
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
            if (!_process.HasExited) _process.Kill();
            _process.WaitForExit(10000);
        }
    }
}
