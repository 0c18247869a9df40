using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using NLog;

namespace WELVALIA.Utilities.NET4
{
    /// <summary>
    /// Sets the proxy of the whole process: the default proxy of HTTP requests, and the proxy
    /// environment variables that gRPC channels read. The listed hosts are reached without the
    /// proxy.
    /// </summary>
    public static class GlobalProxy
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public class HostAndPort
        {
            public string host;
            public int port;
        }

        /// <summary>
        /// When not enabled, HTTP requests go back to the system proxy and gRPC to a direct
        /// connection. An empty user means no proxy authentication.
        /// </summary>
        public static void SetProxy(List<HostAndPort> bypassed, bool enabled, string server, int port, string user, string password)
        {
            if (!enabled || string.IsNullOrEmpty(server))
            {
                Logger.Trace("Proxy disabled");
                WebRequest.DefaultWebProxy = WebRequest.GetSystemWebProxy();
                Environment.SetEnvironmentVariable("grpc_proxy", null);
                Environment.SetEnvironmentVariable("no_grpc_proxy", null);
                return;
            }

            Logger.Trace("Proxy enabled: {0}:{1}, user: {2}, bypassed: {3}", server, port, user,
                string.Join(", ", bypassed.Select(hp => hp.host + ":" + hp.port)));

            var proxy = new WebProxy(server, port)
            {
                BypassList = bypassed.Select(hp => "^[a-z]+://" + Regex.Escape(hp.host) + "(:" + hp.port + ")?$").ToArray()
            };
            if (!string.IsNullOrEmpty(user))
            {
                proxy.Credentials = new NetworkCredential(user, password);
            }
            WebRequest.DefaultWebProxy = proxy;

            var userInfo = string.IsNullOrEmpty(user) ? "" : Uri.EscapeDataString(user) + ":" + Uri.EscapeDataString(password ?? "") + "@";
            Environment.SetEnvironmentVariable("grpc_proxy", "http://" + userInfo + server + ":" + port);
            Environment.SetEnvironmentVariable("no_grpc_proxy", bypassed.Count > 0 ? string.Join(",", bypassed.Select(hp => hp.host)) : null);
        }
    }
}
