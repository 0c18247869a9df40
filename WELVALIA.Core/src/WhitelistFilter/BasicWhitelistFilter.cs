using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using WELVALIA.Services.Interfaces.ApiDTOs;
using WELVALIA.Core.SettingsAccess;
using WELVALIA.Core.Storage;
using WELVALIA.Utilities;
using WELVALIA.Utilities.Whitelist;
using NLog;

namespace WELVALIA.Core.WhitelistFilter
{
    /// <summary>
    /// Basic Whitelist Filter, that performs whitelisting based on the value of the specific settings keys.
    /// </summary>
    public class BasicWhitelistFilter : IWhitelistFilter
    {
        /// <summary>
        /// static instance of Logger
        /// </summary>
        private static readonly NLog.Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// private reference to storage provider
        /// </summary>
        private readonly IStorageProvider _storageProvider;

        /// <summary>
        /// Character used to separate IPs when more than one IP address is given to the filter (Currently only rdp).
        /// </summary>
        private readonly char ipSeparator = ';';

        /// <summary>
        /// Creates stateless instance of BasicWhitelistFilter.
        /// </summary>
        /// <param name="provider">Storage provider.</param>
        public BasicWhitelistFilter(IStorageProvider provider)
        {
            _storageProvider = provider;
        }


        /// <summary>
        /// Checks whether the given IP address is whitelisted for given component type.
        /// </summary>
        /// <param name="ip">IP address of the client to be checked, IPv4 and IPv6 formats are supported. Multiple IPs separated with ';' are allowed for RDP client component.</param>
        /// <param name="componentType">Component Type type (e.g. "ssh")</param>
        public bool IsInWhitelist(string ip, string componentType)
        {
            // A missing component type is denied before the repository lookup.
            if (componentType == null)
                return false;


            // Single throws unless exactly one component type has this key, so an unknown type
            // ends in an exception rather than false.
            var ct = ComponentTypesRepository.Get().Single(t => t.Key == componentType);
            if (!ct.SupportsWhitelist) //this component type is never whitelisted
                return false; 

            if (ip == null) //no user IP address provided (client without static IP?)
            {
                Logger.Trace("No IP provided. Proceeding as if the user is not whitelisted.");
                return false;
            }

            string whitelist = null;
            //set up names of string setting fields we want to read
            List<string> allSettingNames = new List<string>()
            {
                "WhitelistEnabled",
                "WhitelistIpList",
                "PerComponentTypeWhitelistEnabled"
            };

            //get a list of specific settings by names
            CoreSettingsAccess coreAccess = new CoreSettingsAccess(_storageProvider.Get().settingsProvider, null);
            var allSettings = coreAccess.GetSpecificSettings(allSettingNames, true);
            var componentTypeSettings = new ComponentTypeSettingsAccess(_storageProvider.Get().settingsProvider).GetComponentTypeSettings(componentType);

            //composite the whitelist using the settings values
            if (allSettings.WhitelistEnabled == true)
            {
                Logger.Trace("Global whitelist is enabled");
                if (componentTypeSettings.WhitelistEnabled == true)
                {
                    Logger.Trace("Global whitelist is enabled for this component type");
                    whitelist = Append(whitelist, allSettings.WhitelistIpList);
                }
            }

            if (allSettings.PerComponentTypeWhitelistEnabled == true)
            {
                Logger.Trace("Whitelist per component type is enabled");
                if (componentTypeSettings.PerComponentTypeWhitelistEnabled == true)
                {
                    Logger.Trace("Whitelist per component type is enabled for this component type");
                    whitelist = Append(whitelist, componentTypeSettings.PerComponentTypeWhitelistIpList);
                }
            }


            // This is also reached when a list is enabled but empty, because Append skips empty
            // parts.
            if (whitelist == null) //no whitelist provided = user is not whitelisted
            {
                Logger.Trace("No whitelist provided. Proceeding as if the user is not whitelisted.");
                return false;
            }


            Logger.Trace("Whitelist: {0}", whitelist);
            //parse user IP address
            List<IPAddress> addr;
            // Only "rdp" accepts a ';' separated list. For any other type the whole string is
            // parsed as one address, so a list there fails to parse and is denied.
            try
            {
                // support multiple IP address in front of WSRDP,
                // combined to form one IP:  http://stackoverflow.com/questions/35112951/what-is-httpcontext-current-request-userhostaddress-for-when-there-are-two
                addr = ParseUserIps(ip, componentType == "rdp");
            }
            catch (FormatException)
            {
                Logger.Error("Unable to parse IPs: '{0}'. Proceeding as if the user is not whitelisted.", ip);
                return false;
            }

            //parse the whitelist
            Whitelist wl;
            // Any exception while parsing the list denies access instead of propagating.
            try {
                wl = new Whitelist();
                wl.ParseFrom(whitelist);
            }
            catch (Exception e)
            {
                Logger.Error("Unable to parse whitelist. Proceeding as if the user is not whitelisted. Parsing error: {0}", e.Message);
                return false;
            }

            //check each user IP against the whitelist
            string matched;
            // Every address must match. One unmatched address denies the whole request, even if
            // the others match. The list always has at least one entry.
            foreach (var a in addr)
            {
                if (!wl.Matches(a, out matched))
                    return false;
                
                Logger.Trace("IP '{0}' is whitelisted by entry '{1}'.", a, matched);
            }

            Logger.Trace("User with IP(s) '{0}' is whitelisted.", ip);
            return true;
        }

        private List<string> ipStrToList(string ipOrList, bool listAllowed)
        {
            var hosts = new List<string>();
            if (listAllowed)
            {
                foreach (var ip in ipOrList.Split(ipSeparator))
                    hosts.Add(ip.Trim());
            }
            else
                hosts.Add(ipOrList);

            return hosts;
        }

        private List<IPAddress> ParseUserIps(string ipOrList, bool listAllowed)
        {
            var hosts = ipStrToList(ipOrList, listAllowed);

            //try to parse each string that represents IP address and conver it into IPAddress
            var addresses = new List<IPAddress>();
            foreach (var host in hosts)
            {
                IPAddress addr = null;
                try
                {
                    addr = IpParser.ParseIP(host);
                }
                catch (FormatException ie)
                {
                    Logger.Error("Unable to parse IP '{0}'. Parsing error: {1}", host, ie.Message);
                    // The exception is rethrown so the caller denies the whole request. This logs
                    // the host that failed, while the caller logs the full input.
                    throw;
                }
                addresses.Add(addr);
            }
            return addresses;
        }

        public bool IsOneIp(string ipOrList)
        {
            var hosts = ipStrToList(ipOrList, true);

            if (hosts.Count == 1) //try get an IP address from string
            {
                try
                {
                    IpParser.ParseIP(hosts[0]);
                    return true;
                }
                catch (FormatException) {} //not an IP address
            }
            return false;
        }


        /// <summary>
        /// Appends two strings, if both are not empty. Returns the non-empty one if only one of them is not empty.
        /// </summary>
        private static string Append(string orig, string part)
        {
            if (string.IsNullOrEmpty(part))
                return orig;
            if (string.IsNullOrEmpty(orig))
                return part;

            return orig + "\n" + part;
        }
    }
}
