/*
 * Scans every network interface for unicast addresses whose prefix or suffix origin marks them as
 * automatically assigned, and turns any hits into a single warning. The check never fails: a
 * problem found, or an exception, only produces a warning, and a clean scan returns success. The
 * abstract base class below supplies the shared title and a CoreInstalled flag for the tasks that
 * detect an existing Core.
 */
using System;
using System.Collections.Generic;
using System.Net.NetworkInformation;
using WELVALIA.Installer.Shared.Tasks;
using NLog;

namespace WELVALIA.Installer.Shared.Prerequisites
{
    /// <summary>
    /// Check that auto-assigned IP address (using e.g. DHCP) exists; by default, installer then informs user that IP address used to communicate to core
    /// must be static and if not, core communication will not work
    /// </summary>
    public class CoreIpAddressPrereq : PrerequisiteBase
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public override string Title
        {
            get { return "Authentication Server computer IP address"; }
        }

        protected override TaskBase.ResultWrapper ExecuteInternal()
        {
            var dhcpInterfaceInfo = new List<string>();
            // Other counts as auto-assigned along with Dhcp and RouterAdvertisement, so an address
            // of unknown origin is also reported.
            var autoAssignedPrefixOriginTypes = new List<PrefixOrigin> { PrefixOrigin.Other, PrefixOrigin.Dhcp, PrefixOrigin.RouterAdvertisement };
            var autoAssignedSuffixOriginTypes = new List<SuffixOrigin> { SuffixOrigin.Other, SuffixOrigin.OriginDhcp, SuffixOrigin.Random };
            bool checkFailed = false;

            try
            {
                Logger.Trace("Checking core IP address");
                var nics = NetworkInterface.GetAllNetworkInterfaces();
                foreach (NetworkInterface netInterface in nics)
                {
                    Logger.Trace("Checking network interface: {0}", netInterface.Name);
                    IPInterfaceProperties ipProperties = netInterface.GetIPProperties();
                    foreach (UnicastIPAddressInformation addrInfo in ipProperties.UnicastAddresses)
                    {
                        Logger.Trace("Checking IP: {0}, {1}, {2}", addrInfo.Address, addrInfo.PrefixOrigin, addrInfo.SuffixOrigin);
                        // One matching origin is enough. For example, an address with a Dhcp
                        // prefix and a manual suffix is still listed, as "Name - address".
                        if (autoAssignedPrefixOriginTypes.Contains(addrInfo.PrefixOrigin) || autoAssignedSuffixOriginTypes.Contains(addrInfo.SuffixOrigin))
                        {
                            dhcpInterfaceInfo.Add(string.Format("{0} - {1}", netInterface.Name, addrInfo.Address));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Entries collected before the exception are kept, so the warning can list some
                // addresses and also report the error.
                Logger.Error(ex, "Error while checking core IP address.");
                checkFailed = true;
            }

            if (dhcpInterfaceInfo.Count > 0 || checkFailed)
            {
                var warningMessage = new List<string>();

                if (dhcpInterfaceInfo.Count > 0)
                {
                    warningMessage.Add(
                        "This computer has some automatically assigned IP addresses. Make sure that the following IP addresses do not change after they are used to refer to this Authentication Server e.g. in the component invitation:");
                    warningMessage.AddRange(dhcpInterfaceInfo);
                }
                if (checkFailed)
                {
                    warningMessage.Add("An error occurred while checking computer IP addresses.");
                }

                // The heading, each address and the error note each go on their own line.
                return TaskBase.Warning(string.Join("\n", warningMessage));
            }
            else
            {
                return TaskBase.Success;
            }
        }
    }

    /// <summary>
    /// CoreInstalled is a get-only property that is never assigned here, so it returns false unless
    /// a subclass overrides it.
    /// </summary>
    public abstract class DetectCoreAndAddMorePrereqsPrereqBase : PrerequisiteBase
    {
        public override string Title
        {
            get { return "Installation environment"; }
        }

        public virtual bool CoreInstalled
        {
            // No setter or initializer, so the default false stays for the whole lifetime of the
            // object.
            get;
        }
    }
}
