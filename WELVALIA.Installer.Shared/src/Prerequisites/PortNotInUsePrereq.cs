/*
 * Checks that a TCP or UDP port chosen for a service is free before setup uses it. Callers set the
 * port, and optionally the port the service currently uses and the other port checks it must not
 * collide with. ExecuteInternal then rejects collisions with those checks. It skips the OS checks
 * when the running service already owns the port, and otherwise consults the OS listener tables
 * and a PortListeningCheck probe. Subclasses bind the protocol and the Windows service name, and
 * may narrow what counts as the service owning the port.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using WELVALIA.Installer.Shared.Tasks;
using WELVALIA.Utilities;
using WELVALIA.Utilities.Network;
using NLog;

namespace WELVALIA.Installer.Shared.Prerequisites
{
    public abstract class PortNotInUsePrereq : PrerequisiteBase
    {
        private static readonly NLog.Logger Logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Also acts as the constructor's whitelist: ProtocolType.IPv4 stands for TCP here and
        /// selects the TCP listeners below, while Udp selects the UDP listeners.
        /// </summary>
        private static readonly Dictionary<ProtocolType, string> SupportedProtocolTypes = new Dictionary<ProtocolType, string> { { ProtocolType.IPv4, "TCP" }, { ProtocolType.Udp, "UDP" } };

        private readonly ProtocolType _type;
        private readonly string _serviceUsingThePort;
        /// <summary>
        /// Both ports stay 0 until SetPort and SetCurrentlyConfiguredPort are called, so Title
        /// reads "Port 0 availability" before SetPort.
        /// </summary>
        private int _port;
        private int _currentlyConfiguredPort;
        /// <summary>
        /// Other checks whose chosen port must differ from this one; SetConflictingPort only adds
        /// to this set, so a mutual check needs each side added to the other.
        /// </summary>
        private HashSet<PortNotInUsePrereq> _conflictingPorts = new HashSet<PortNotInUsePrereq>();

        protected PortNotInUsePrereq(ProtocolType type, string serviceUsingThePort)
        {
            // Rejecting unknown types here keeps the default branches of the switches below
            // unreachable.
            if (!SupportedProtocolTypes.ContainsKey(type)) throw new NotImplementedException(string.Format("Support for protocol {0} has not been implemented.", type));

            _type = type;
            _serviceUsingThePort = serviceUsingThePort;
        }

        public void SetCurrentlyConfiguredPort(int port)
        {
            _currentlyConfiguredPort = port;
        }

        public override string Title { get { return string.Format("Port {0} availability", _port); } }

        public void SetPort(int port)
        {
            _port = port;
        }

        protected int GetPort()
        {
            return _port;
        }

        public void SetConflictingPort(PortNotInUsePrereq port)
        {
            _conflictingPorts.Add(port);
        }

        protected override TaskBase.ResultWrapper ExecuteInternal()
        {
            // Compares against the other checks' ports as they are at run time; for example, API
            // and domain ports both set to 8080 fail here before any OS query.
            foreach(PortNotInUsePrereq otherPort in _conflictingPorts)
            {
                if(otherPort.GetPort() == GetPort())
                {
                    Logger.Trace("Port conflicts with another checked port: {0}", otherPort.Title);
                    return Failure(string.Format("{0} port {1} is already configured for another usage.", SupportedProtocolTypes[_type], _port));
                }
            }

            //if service is running and it's managed port
            bool serviceRunning = ServiceUtils.ServiceRunning(_serviceUsingThePort);
            Logger.Trace("service={0}, running={1}, port={2}, currentlyConfiguredPort={3}", _serviceUsingThePort, serviceRunning, GetPort(), _currentlyConfiguredPort);
            // A port held by the service's own running instance is expected: with the service
            // running and configured on 443, checking 443 may succeed here, while checking 444
            // goes on to the OS checks.
            if(serviceRunning && GetPort() == _currentlyConfiguredPort)
            {
                // If RunningServiceReallyUsesPort returns false, control falls through to the OS
                // checks below.
                Logger.Trace("Service is running.");

                //the service uses the port, skip usage check
                if(RunningServiceReallyUsesPort(GetPort()))
                {
                    Logger.Trace("Service is running and is using the port being configured, skipping checking of used ports.");
                    return Success;
                }
            }

            //grab properties
            var properties = IPGlobalProperties.GetIPGlobalProperties();
            // Only IPv4 (InterNetwork) listeners on the port are counted in the next step, so a
            // listener bound to an IPv6 address alone is not caught there.
            IPEndPoint[] ipe;

            switch (_type)
            {
                case ProtocolType.IPv4:
                    ipe = properties.GetActiveTcpListeners();
                    break;
                case ProtocolType.Udp:
                    ipe = properties.GetActiveUdpListeners();
                    break;
                default:
                    throw new NotImplementedException(string.Format("Support for protocol {0} has not been implemented.", _type));
            }

            //check OS
            if(ipe.Count(p => (p.AddressFamily == AddressFamily.InterNetwork) && p.Port == _port) > 0)
            {
                // A single matching IPv4 listener is enough to fail.
                return Failure(string.Format("{0} port {1} is already in use by another program.", SupportedProtocolTypes[_type], _port));
            }

            //check unsupported OS, see EIPE-42529
            switch (_type)
            {
                case ProtocolType.IPv4:
                    // A second, independent probe; its message names PortListeningCheck so the log
                    // shows which step rejected the port.
                    if (!PortListeningCheck.CheckTcpPortAvailability(_port))
                    {
                        return Failure(string.Format("{0} > {1} port {2} is already in use by another program.", nameof(PortListeningCheck), SupportedProtocolTypes[_type], _port));
                    }
                    break;
                case ProtocolType.Udp:
                    if (!PortListeningCheck.CheckUdpPortAvailability(_port))
                    {
                        return Failure(string.Format("{0} > {1} port {2} is already in use by another program.", nameof(PortListeningCheck), SupportedProtocolTypes[_type], _port));
                    }
                    break;
            }

            return Success;
        }

        /// <summary>
        /// The base answer assumes a running service owns its configured port; overrides may probe
        /// the process instead.
        /// </summary>
        protected virtual bool RunningServiceReallyUsesPort(int port)
        {
            return true;
        }
    }

    public class CorePortNotInUsePrereq : PortNotInUsePrereq
    {
        /// <summary>
        /// Protected, so only the subclasses below can be built; the API and domain checks both
        /// test the same TCP service name.
        /// </summary>
        protected CorePortNotInUsePrereq() : base(ProtocolType.IPv4, "ALRILIXCore") { }
    }

    public class CorePortNotInUsePrereq_Domain : CorePortNotInUsePrereq { }

    public class CorePortNotInUsePrereq_Api : CorePortNotInUsePrereq
    {
        protected override bool RunningServiceReallyUsesPort(int port)
        {
            // Returns true only if the Core Windows service process is found listening on some
            // HTTP endpoint; otherwise the port goes through the OS checks.
            return PortListeningCheck.ListensOnAnyHttp_ByProcessName("WELVALIA.Core.WindowsService");
        }
    }

    public class RadiusPortNotInUsePrereq : PortNotInUsePrereq
    {
        /// <summary>
        /// The RADIUS check tests UDP listeners.
        /// </summary>
        public RadiusPortNotInUsePrereq() : base(ProtocolType.Udp, "ALRILIXRadius") { }
    }
}
