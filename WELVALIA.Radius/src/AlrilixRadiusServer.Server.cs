using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using NLog;
using WELVALIA.Constants;
using WELVALIA.Services.Connector;
using WELVALIA.Services.Connector.ConnectionConfig;
using WELVALIA.Services.Interfaces.ApiDTOs;
using WELVALIA.Utilities;

namespace WELVALIA.Radius
{
    /// <summary>
    /// The RADIUS server: registers as the "radius" component with the Authentication Server, which
    /// answers with the RADIUS clients, listens for UDP packets on RadiusListenIp:RadiusListenPort and
    /// hands each one to a RadAuthClass on the thread pool.
    /// </summary>
    public partial class AlrilixRadiusServer
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Trace of the request processing; LogWriter writes to it when DebugLogging is on.
        /// </summary>
        internal static readonly Logger writer = LogManager.GetLogger("WELVALIA.Radius.Trace");

        public static bool DebugLogging
        {
            get { return writer.IsDebugEnabled; }
        }

        /// <summary>
        /// The registration is repeated at this period, so clients added or changed on the
        /// Authentication Server reach the running server.
        /// </summary>
        private static readonly TimeSpan ClientsRefreshPeriod = TimeSpan.FromMinutes(1);

        private static readonly object clientsLock = new object();
        private static Dictionary<IPAddress, RADIUSClient> clients = new Dictionary<IPAddress, RADIUSClient>();
        private static long? clientsVersion;
        private static Socket socket;

        private Thread listenerThread;
        private Timer refreshTimer;
        private volatile bool stopping;

        public void OnStart(string[] args)
        {
            Connector.SetDefaultConfig(ConfigCreator.CreateForAuthComponents(DefaultComponentTypes.RADIUS, CompatibilityConstants.RADIUS));

            var listenIp = IPAddress.Parse(BindingConfig.RadiusListenIp);
            var listenSocket = new Socket(listenIp.AddressFamily, SocketType.Dgram, ProtocolType.Udp);
            // "::" listens on IPv4 too.
            if (listenIp.AddressFamily == AddressFamily.InterNetworkV6)
            {
                listenSocket.DualMode = true;
            }
            listenSocket.Bind(new IPEndPoint(listenIp, BindingConfig.RadiusListenPort));
            socket = listenSocket;
            Logger.Info("RADIUS server listening on {0}", listenSocket.LocalEndPoint);

            stopping = false;
            listenerThread = new Thread(() => Listen(listenSocket)) { IsBackground = true, Name = "RADIUS listener" };
            listenerThread.Start();

            refreshTimer = new Timer(RefreshClients);
            refreshTimer.Change(TimeSpan.Zero, Timeout.InfiniteTimeSpan);
        }

        public void OnStop()
        {
            stopping = true;
            refreshTimer?.Dispose();
            socket?.Close();
            listenerThread?.Join(TimeSpan.FromSeconds(5));
            Logger.Info("RADIUS server stopped");
        }

        private void Listen(Socket listenSocket)
        {
            var buffer = new byte[4096];
            while (!stopping)
            {
                EndPoint remote = new IPEndPoint(listenSocket.AddressFamily == AddressFamily.InterNetworkV6 ? IPAddress.IPv6Any : IPAddress.Any, 0);
                int length;
                try
                {
                    length = listenSocket.ReceiveFrom(buffer, ref remote);
                }
                catch (Exception e) when (e is SocketException || e is ObjectDisposedException)
                {
                    // Closing the socket in OnStop ends the wait; other errors (such as an ICMP
                    // port-unreachable for an earlier reply) only skip to the next packet.
                    if (!stopping)
                    {
                        Logger.Debug(e, "Receiving a RADIUS packet failed");
                    }
                    continue;
                }

                var packet = new ReceivedPacket { Packet = buffer.Take(length).ToArray(), Endpoint = (IPEndPoint)remote };
                ThreadPool.QueueUserWorkItem(_ => new RadAuthClass(packet).ProcessPacket());
            }
        }

        /// <summary>
        /// Registers the component; a registration without clients means nothing changed since
        /// clientsVersion, and a failure keeps the clients already loaded.
        /// </summary>
        private void RefreshClients(object state)
        {
            try
            {
                var registration = ComponentRegistrationHelper.RegisterComponent(DefaultComponentTypes.RADIUS, null, true, clientsVersion);
                if (registration?.RadiusClients != null)
                {
                    LoadClients(registration.RadiusClients);
                    clientsVersion = registration.Version;
                }
            }
            catch (Exception e)
            {
                Logger.Warn(e, "Unable to load the RADIUS clients from the Authentication Server");
            }

            try
            {
                if (!stopping)
                {
                    refreshTimer.Change(ClientsRefreshPeriod, Timeout.InfiniteTimeSpan);
                }
            }
            catch (ObjectDisposedException)
            {
            }
        }

        /// <summary>
        /// Replaces the RADIUS clients, keyed by their IP address.
        /// </summary>
        public static void LoadClients(IEnumerable<RadiusClientSettings> settings)
        {
            var loaded = new Dictionary<IPAddress, RADIUSClient>();
            foreach (var client in settings)
            {
                IPAddress ip;
                if (!IPAddress.TryParse(client.ClientIp, out ip))
                {
                    Logger.Warn("Ignoring RADIUS client {0}: invalid IP address {1}", client.ClientName, client.ClientIp);
                    continue;
                }
                loaded[ip] = new RADIUSClient { Secret = Encoding.UTF8.GetBytes(client.SharedSecret ?? ""), Identifier = client.ClientName, RadiusClientSettings = client };
            }

            lock (clientsLock)
            {
                clients = loaded;
            }
            Logger.Info("Loaded {0} RADIUS client(s)", loaded.Count);
        }

        private static RADIUSClient? FindClient(IPAddress address)
        {
            if (address.IsIPv4MappedToIPv6)
            {
                address = address.MapToIPv4();
            }
            lock (clientsLock)
            {
                RADIUSClient client;
                return clients.TryGetValue(address, out client) ? client : (RADIUSClient?)null;
            }
        }

        private static void Send(byte[] packet, IPEndPoint endpoint)
        {
            socket.SendTo(packet, endpoint);
        }

        public static void LogWriter(Logger target, string text)
        {
            target.Debug(text.TrimEnd());
        }

        /// <summary>
        /// MD5 of the UTF-8 text as hex digits, lower case when asked (as HTTP Digest uses it).
        /// </summary>
        public static string Generatehash(string text, bool lowerCase)
        {
            string hex = HashHelper.GetChecksum(text).Replace("-", "");
            return lowerCase ? hex.ToLowerInvariant() : hex;
        }
    }
}
