/*
 * Probes local networking state. One check asks whether a named process owns an HTTP.sys request
 * queue, found by parsing netsh output. The others ask whether a TCP or UDP port on all IPv4
 * interfaces can currently be bound. The HTTP check runs netsh once, keeps only lines indented by
 * exactly eight spaces, pulls a process ID from each and compares that process's name with the one
 * requested. The port checks bind a throwaway listener or client and release it at once, treating
 * only an address-in-use error as unavailable.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Management;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text.RegularExpressions;

namespace WELVALIA.Utilities.Network
{
    public static class PortListeningCheck
    {
        private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Matches the first run of digits in a string; used to pull a PID out of a request queue
        /// entry.
        /// </summary>
        private static readonly Regex numberRegex = new Regex(@"\d+");

        /// <summary>
        /// As the ALRILIX Proxy cannot just say "yes I am listening at HTTP or HTTPS with this URI: {0}",
        /// I use windows (netsh) and other features to check it.
        /// </summary>
        public static bool ListensOnAnyHttp_ByProcessName(string processName)
        {
            Logger.Trace("Checking if listens on any HTTP: {0}", processName);

            // A non-zero exit code throws instead of returning false, so callers can tell a failed
            // netsh call from a process that is not listening.
            var out1 = ExternalCommandExecution.Run("netsh", "http show servicestate view=requestq");
            if (out1.ExitCode != 0)
            {
                Logger.Warn("Invalid exit code: {0}", out1.ExitCode);
                throw new Exception("Invalid exit code: " + out1.ExitCode);
            }

            // Read all output irrespectively of whether we will read it all (because it may get blocked in case the output is too large and not fully read)
            var lines = out1.StandardOutput.Split('\n');
            foreach (var line in lines)
            {
                // Counts leading spaces only: a tab or any other character stops the count. Lines
                // with more or fewer than eight are skipped, which selects one indentation level
                // of the netsh listing.
                var spaces = 0;
                foreach (var ch in line)
                {
                    if (ch != ' ') break;
                    spaces += 1;
                }
                if (spaces != 8) continue;

                Logger.Trace("Checking entry: {0}", line.Trim());

                var pid = ExtractPidFromNetshEntry_orNull(line.Trim());
                if (pid.HasValue)
                {
                    Logger.Trace("Probably PID: {0}", pid.Value);
                    Process process = null;
                    try
                    {
                        // GetProcessById throws when no process has that ID, for example when it
                        // exited after netsh ran; such entries are skipped.
                        process = Process.GetProcessById(pid.Value);
                    }
                    catch (Exception)
                    {
                        // Ignore
                    }

                    if (process != null)
                    {
                        Logger.Trace("Process found: {0}", process.ProcessName);
                        // Exact, case-sensitive comparison with Process.ProcessName, which carries
                        // no .exe suffix; the first match returns true without reading the
                        // remaining lines.
                        if (process.ProcessName == processName)
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Returns the whole entry as a PID when it is purely numeric, e.g. "488" gives 488.
        /// </summary>
        private static int? ExtractPidFromNetshEntry_orNull(string entry)
        {
            int val;
            if (int.TryParse(entry, out val))
            {
                return val;
            }

            /*
             * For example: '<1>NginX(488,PID=488)' from line '    Request queue name: \LOGONSERVER\NginX(488,PID=488)'
             */
            if (entry.Contains(","))
            {
                // Otherwise takes the first digit run before the first comma: for
                // "Queue(488,PID=488)" the part before the comma is "Queue(488", giving 488. An
                // entry with no comma, or with no digits before it, gives null.
                var s2 = entry.Split(',');
                var m = numberRegex.Match(s2[0]);
                if (m.Success)
                {
                    return int.Parse(m.Value);
                }
            }

            return null;
        }

        /// <summary>
        /// Only checks if the port is available on IPv4 interfaces.
        /// </summary>
        /// <param name="port"></param>
        /// <returns></returns>
        public static bool CheckTcpPortAvailability(ushort port)
        {
            try
            {
                Logger.Trace($"Checking {ProtocolType.IPv4} port {port} for availability with TcpListener");
                var socket = new TcpListener(IPAddress.Parse("0.0.0.0"), port);
                socket.Start();
                socket.Server.Close();
                socket.Stop();
                Logger.Trace($"{ProtocolType.IPv4} port {port} is available");
            }
            catch (SocketException ex)
            {
                // Only AddressAlreadyInUse gives false; any other socket error is logged and the
                // method falls through to return true, while exceptions other than SocketException
                // propagate.
                if (ex.SocketErrorCode == SocketError.AddressAlreadyInUse)
                {
                    Logger.Error(
                        $"{nameof(CheckTcpPortAvailability)}> {ProtocolType.IPv4} port {port} is already in use by another program.");
                    return false;
                }

                Logger.Error(ex, "Unexpected error occurred in CheckTcpPortAvailability ");
            }

            return true;
        }

        /// <summary>
        /// Only checks if the port is available on IPv4 interfaces.
        /// </summary>
        /// <param name="port"></param>
        /// <returns></returns>
        public static bool CheckTcpPortAvailability(int port) => CheckTcpPortAvailability((ushort) port);

        /// <summary>
        /// The UdpClient constructor binds the endpoint, so an occupied port fails there; the same
        /// error handling as the TCP check applies.
        /// </summary>
        public static bool CheckUdpPortAvailability(ushort port)
        {
            try
            {
                Logger.Trace($"Checking {ProtocolType.Udp} port {port} for availability with UdpClient");
                var socket = new UdpClient(new IPEndPoint(IPAddress.Parse("0.0.0.0"), port));
                socket.Close();
                Logger.Trace($"{ProtocolType.Udp} port {port} is available");
            }
            catch (SocketException ex)
            {
                if (ex.SocketErrorCode == SocketError.AddressAlreadyInUse)
                {
                    Logger.Error(
                        $"{nameof(CheckUdpPortAvailability)}> {ProtocolType.Udp} port {port} is already in use by another program.");
                    return false;
                }

                Logger.Error(ex, "Unexpected error occurred in CheckUdpPortAvailability ");
            }

            return true;
        }

        /// <summary>
        /// The cast to ushort keeps only the low 16 bits in the default unchecked context, so 65537
        /// is checked as port 1 and -1 as port 65535.
        /// </summary>
        public static bool CheckUdpPortAvailability(int port) => CheckUdpPortAvailability((ushort)port);
    }
}
