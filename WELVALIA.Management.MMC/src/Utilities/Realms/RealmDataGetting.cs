/*
 * Looks up identifiers of the current Windows domain and computer, and translates domain names
 * between the DNS (FQDN) form and the flat NetBIOS form. Domain lookups go through
 * GetDomainIdInternal, which calls the native DsGetDcName through GetDomainInfoUsingDsGetDcName
 * and, for flat names, falls back to a WMI query of Win32_NTDomain. The current domain ID combines
 * that name-based result with the objectGuid read from the root directory entry. The computer ID
 * comes from the WinNT directory provider. Results are kept in static caches, each guarded by its
 * own lock, so a successful lookup runs once per process while a failed one is retried on the next
 * call.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.DirectoryServices;
using System.Linq;
using System.Management;
using System.Runtime.InteropServices;
using System.Security.Principal;

using NLog;

using WELVALIA.Utilities.Network;

namespace WELVALIA.Utilities.Realms
{
    public static class RealmDataGetting
    {
        #region DsGetDcNameI

        /// <summary>
        /// Native call that locates a domain controller. On success it allocates a result buffer
        /// that the caller must release with NetApiBufferFree.
        /// </summary>
        [DllImport("Netapi32.dll",
                  CharSet = CharSet.Unicode,
                  EntryPoint = "DsGetDcNameW",
                  CallingConvention = CallingConvention.StdCall)]
        private static extern int DsGetDcName
        (
            [In] string computerName,
            [In] string domainName,
            [In] IntPtr domainGuid,
            [In] string siteName,
            [In] DSGETDCNAME_FLAGS flags,
            out IntPtr domainControllerInfo
        );

        /// <summary>
        /// Releases the buffer DsGetDcName allocated. GetDomainInfoUsingDsGetDcName calls it in a
        /// finally block after the data has been copied out.
        /// </summary>
        [DllImport("Netapi32.dll",
                   EntryPoint = "NetApiBufferFree")]
        private static extern int NetApiBufferFree
        (
            [In] IntPtr buffer
        );

        /// <summary>
        /// Bit flags for DsGetDcName. This class only sets DS_IS_DNS_NAME or DS_IS_FLAT_NAME to
        /// describe the input, and DS_RETURN_DNS_NAME or DS_RETURN_FLAT_NAME to choose the form of
        /// DomainName in the result.
        /// </summary>
        [Flags]
        private enum DSGETDCNAME_FLAGS : uint
        {
            DS_FORCE_REDISCOVERY = 0x00000001,
            DS_DIRECTORY_SERVICE_REQUIRED = 0x00000010,
            DS_DIRECTORY_SERVICE_PREFERRED = 0x00000020,
            DS_GC_SERVER_REQUIRED = 0x00000040,
            DS_PDC_REQUIRED = 0x00000080,
            DS_BACKGROUND_ONLY = 0x00000100,
            DS_IP_REQUIRED = 0x00000200,
            DS_KDC_REQUIRED = 0x00000400,
            DS_TIMESERV_REQUIRED = 0x00000800,
            DS_WRITABLE_REQUIRED = 0x00001000,
            DS_GOOD_TIMESERV_PREFERRED = 0x00002000,
            DS_AVOID_SELF = 0x00004000,
            DS_ONLY_LDAP_NEEDED = 0x00008000,
            DS_IS_FLAT_NAME = 0x00010000,
            DS_IS_DNS_NAME = 0x00020000,
            DS_RETURN_DNS_NAME = 0x40000000,
            DS_RETURN_FLAT_NAME = 0x80000000
        }

        private const int ERROR_SUCCESS = 0;

        /// <summary>
        /// Managed mirror of the native result. The fields must keep this order and these types,
        /// because Marshal.PtrToStructure copies them by position; the Unicode strings match the W
        /// entry point.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private class DomainControllerInfo
        {
            public string DomainControllerName;
            public string DomainControllerAddress;
            public Int32 DomainControllerAddressType;
            public Guid DomainGuid;
            public string DomainName;
            public string DnsForestName;
            public Int32 Flags;
            public string DcSiteName;
            public string ClientSiteName;
        }

        #endregion

        #region Variables

        private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Null means not yet computed. It is set only after a successful lookup, and is read and
        /// written only under the matching lock object.
        /// </summary>
        private static string cached_CurrentDomainId;
        private static string cached_CurrentComputerId;
        private static Object lock_cached_CurrentDomainId = new Object();
        private static Object lock_cached_CurrentComputerId = new Object();

        /// <summary>
        /// Maps domain names to IDs, keyed by the exact string with the default case-sensitive
        /// comparer, so CORP and corp are looked up and stored separately. The dictionary itself
        /// serves as the lock.
        /// </summary>
        private static Dictionary<string, string> cached_DomainNameToId = new Dictionary<string, string>();

        #endregion

        #region Interface

        /// <summary>
        /// Returns the cached domain ID, computing it on the first call. The name-based ID wins
        /// when it is available. The directory-entry ID is used otherwise, and also serves as a
        /// cross-check.
        /// </summary>
        public static string GetCurrentDomainId()
        {
            lock ( lock_cached_CurrentDomainId )
            {
                if ( cached_CurrentDomainId == null )
                {
                    Logger.Trace("Getting current domain ID");

                    string idUsingName = null;
                    try
                    {
                        // A failure here is logged and swallowed so that the directory-entry
                        // result can still be used.
                        idUsingName = GetCurrentDomainId_UsingName();
                    }
                    catch ( Exception ex )
                    {
                        Logger.Error(ex, "Unable to get domain ID using name");
                    }
                    // Runs even when the name lookup succeeded, and is not wrapped in try. An
                    // exception from it propagates and leaves the cache null, so the next call
                    // retries both lookups.
                    string idUsingDirEntry = GetCurrentDomainId_UsingDirectoryEntry();

                    string id = null;
                    if (idUsingName != null)
                    {
                        // The directory path lowercases explicitly and Guid.ToString yields
                        // lowercase text, so a plain string compare reports only a real difference
                        // in value.
                        if (idUsingName != idUsingDirEntry)
                        {
                            Logger.Warn(
                                "Different domain ID obtained (using name: {0}, using directory entry: {1}). This can cause problems with synchronized realms.",
                                idUsingName,
                                idUsingDirEntry
                                );
                        }
                        Logger.Trace("Using domain ID obtained using name");
                        id = idUsingName;
                    }
                    else
                    {
                        Logger.Trace("Using domain ID obtained using directory entry");
                        id = idUsingDirEntry;
                    }

                    cached_CurrentDomainId = id;

                    Logger.Trace("Current domain ID: {0}", cached_CurrentDomainId);
                }
                return cached_CurrentDomainId;
            }
        }

        /// <summary>
        /// Takes the domain name from NetworkProperties and maps it to an ID through the shared
        /// per-name cache, so a later GetDomainId call with the same name reuses the result.
        /// </summary>
        private static string GetCurrentDomainId_UsingName()
        {
            Logger.Trace("Getting current domain ID using domain name");
            string domainName = NetworkProperties.DomainNameOrThrow;
            Logger.Trace("Domain name: {0}", domainName);
            string id = GetDomainIdInternal(domainName);
            Logger.Trace("Domain ID: {0}", id);
            return id;
        }

        /// <summary>
        /// Reads objectGuid from the directory entry that DomainHelper returns for (null, true),
        /// and formats it as a lowercase GUID string. new Guid throws unless the value holds
        /// exactly 16 bytes.
        /// </summary>
        private static string GetCurrentDomainId_UsingDirectoryEntry()
        {
            Logger.Trace("Getting current domain ID using directory entry");
            using (var rootDir = new DomainHelper().GetDirectoryEntry(null, true))
            {
                Logger.Trace("Got Directory Entry");
                var prop = rootDir.Properties["objectGuid"];
                Logger.Trace("Got Properties");
                byte[] value = (byte[])rootDir.Properties["objectGuid"][0];
                Logger.Trace("Got GUID");
                Guid guid = new Guid(value);
                Logger.Trace("Created GUID");
                string id = guid.ToString().ToLowerInvariant();
                Logger.Trace("Current domain ID: {0}", id);
                return id;
            }
        }

        public static string GetCurrentDomainName()
        {
            return NetworkProperties.DomainNameOrThrow;
        }

        /// <summary>
        /// Returns the account-domain SID taken from the local machine's WinNT directory entry. It
        /// is computed once under its lock and kept in uppercase.
        /// </summary>
        public static string GetCurrentComputerId()
        {
            lock ( lock_cached_CurrentComputerId )
            {
                if ( cached_CurrentComputerId == null )
                {
                    Logger.Trace("Getting current computer ID");
                    // The WinNT provider path names the local machine as a Computer object; its
                    // children are the objects listed under it.
                    using ( var dirEntry = new DirectoryEntry($@"WinNT://{ Environment.MachineName },Computer") )
                    {
                        Logger.Trace("Got Directory Entry");
                        // Uses only the first child object; First throws if the computer entry has
                        // no children.
                        var first = dirEntry.Children.Cast<DirectoryEntry>().First();
                        Logger.Trace("Got first");
                        var sid = first.InvokeGet("objectSID");
                        Logger.Trace("Got sid");

                        var securityIdentifier = new SecurityIdentifier((Byte[])sid, 0);
                        Logger.Trace("Created securityIdentifier: {0}", securityIdentifier);
                        // AccountDomainSid drops the trailing relative ID, e.g.
                        // S-1-5-21-A-B-C-1001 becomes S-1-5-21-A-B-C. It is null for a SID without
                        // an account domain, and ToString below then throws.
                        var domainSid = securityIdentifier.AccountDomainSid;
                        Logger.Trace("Created domainSid: {0}", domainSid);
                        cached_CurrentComputerId = domainSid.ToString().ToUpperInvariant();
                        Logger.Trace("Current computer ID: {0}", cached_CurrentComputerId);
                    }
                }
                return cached_CurrentComputerId;
            }
        }

        public static string GetCurrentComputerName()
        {
            return Environment.MachineName;
        }

        /// <summary>
        /// Public entry to the cached per-name lookup. The name may be an FQDN or a flat name;
        /// which path is taken depends on whether it contains a dot.
        /// </summary>
        public static string GetDomainId(string domainName)
        {
            return GetDomainIdInternal(domainName);
        }

        /// <summary>
        /// Tells DsGetDcName the input is a DNS name and asks for the flat name back. A failing
        /// native call surfaces as Win32Exception.
        /// </summary>
        public static string DomainNameTranslation_FqdnToNetbios(string fqdn)
        {
            // fqdn -> flatname
            return GetDomainInfoUsingDsGetDcName(fqdn, true, false).DomainName;
        }

        /// <summary>
        /// Tells DsGetDcName the input is a flat name and asks for the DNS name back. A failing
        /// native call surfaces as Win32Exception.
        /// </summary>
        public static string DomainNameTranslation_NetbiosToFqdn(string netbios)
        {
            // flatname -> fqdn
            return GetDomainInfoUsingDsGetDcName(netbios, false, true).DomainName;
        }

        public static bool IsFqdn(string domainName)
        {
            return IsFqdnInternal(domainName);
        }

        /// <summary>
        /// A name containing a dot is returned as given, with no lookup. For other names, a failed
        /// conversion is logged at trace level and the input comes back unchanged.
        /// </summary>
        public static string TryConvertToFqdnIfNeeded(string domainName)
        {
            // NOTE: don't throw, just return the original value on failure (e.g. domain not joined)

            if ( !IsFqdnInternal(domainName) )
            {
                // try to convert to fqdn

                try
                {
                    domainName = GetDomainInfoUsingDsGetDcName(domainName, false, true).DomainName;
                }
                catch ( Exception ex )
                {
                    // conversion failed, continue without conversion
                    Logger.Trace(ex, "Unable to convert domain name to FQDN: {0}", domainName);
                }
            }
            return domainName;
        }

        #endregion

        #region Implementation

        /// <summary>
        /// Looks up and caches the GUID for one domain name. A dotted name goes straight to
        /// DsGetDcName with no fallback, so its failures propagate. A flat name tries DsGetDcName
        /// first and then WMI. Nothing is cached when the lookup throws, because the exception
        /// leaves before Add.
        /// </summary>
        private static string GetDomainIdInternal(string domainName)
        {
            lock ( cached_DomainNameToId )
            {
                string domainGuid;
                if ( !cached_DomainNameToId.TryGetValue(domainName, out domainGuid) )
                {
                    Logger.Trace("Getting domain info: {0}", domainName);

                    if ( IsFqdnInternal(domainName) )
                    {
                        // Only the input-form flag is set here; the form of the returned name does
                        // not matter, since only DomainGuid is read.
                        domainGuid = GetDomainInfoUsingDsGetDcName(domainName, true).DomainGuid.ToString();
                    }
                    else
                    {
                        try
                        {
                            domainGuid = GetDomainInfoUsingDsGetDcName(domainName, false).DomainGuid.ToString();
                        }
                        catch ( Exception ex )
                        {
                            Logger.Trace(ex, "Unable to get domain ID from netbios name using DsGetDcName, trying previous approach (WMI)");

                            // fallback - in case DsGetDcName fails for some reason (firewall, not joined, no DC found, ...)
                            domainGuid = GetDomainGuidUsingWMI(domainName);
                        }
                    }
                    Logger.Trace("Retrieved info: {0} -> {1}", domainName, domainGuid);

                    // Add cannot meet a duplicate key, because the check and the insert happen
                    // under the same lock.
                    cached_DomainNameToId.Add(domainName, domainGuid);
                }
                return domainGuid;
            }
        }

        /// <summary>
        /// Treats any name containing a dot as an FQDN, e.g. corp.local gives true and CORP gives
        /// false. A null name throws.
        /// </summary>
        private static bool IsFqdnInternal(string domainName)
        {
            // FQDN must contain at least one dot
            bool result = domainName.Contains('.');
            Logger.Trace("Is FQDN: {0} = {1}", domainName, result);
            return result;
        }

        /// <summary>
        /// Queries Win32_NTDomain by flat domain name. One match yields its GUID. More than one
        /// throws with the count. Zero matches falls out of the using blocks to the final throw.
        /// </summary>
        private static string GetDomainGuidUsingWMI(string domainName)
        {
            Logger.Trace("Retrieving domain info using WMI: {0}", domainName);
            // WmiHelper quotes and escapes the domain name before it is placed into the WQL text.
            string query = $@"SELECT DomainGuid FROM Win32_NTDomain WHERE DomainName={WmiHelper.QuoteAndEscapeWmiParam(domainName)}";
            Logger.Trace("WMI query: {0}", query);

            using ( ManagementObjectSearcher searcher = new ManagementObjectSearcher(query) )
            {
                Logger.Trace("Got searcher");
                using ( ManagementObjectCollection coll = searcher.Get() )
                {
                    Logger.Trace("Got collection, count={0}", coll.Count);
                    // The foreach only fetches the single object; the return inside it ends the
                    // loop at the first item.
                    if ( coll.Count == 1 )
                    {
                        foreach ( var obj in coll )
                        {
                            Logger.Trace("Got object");

                            // strange format: {GUIDSTRING}
                            string idStr = (string)obj["DomainGuid"];
                            idStr = idStr.ToLowerInvariant();
                            if ( !idStr.StartsWith("{") ) throw new Exception("Invalid GUID: " + idStr);
                            if ( !idStr.EndsWith("}") ) throw new Exception("Invalid GUID: " + idStr);
                            // Strips the surrounding braces once both have been checked, e.g.
                            // {ab-cd} becomes ab-cd.
                            idStr = idStr.Substring(1, idStr.Length - 2);

                            // A value of just the two braces leaves an empty string, which is
                            // rejected.
                            if ( String.IsNullOrEmpty(idStr) )
                                throw new Exception("Invalid GUID");

                            return idStr;
                        }
                    }
                    else if ( coll.Count > 1 )
                    {
                        string msg = $@"Unexpected objects count for domain: {domainName} - {coll.Count}";
                        Logger.Error(msg);

                        throw new Exception(msg);
                    }
                }
            }

            {
                string msg = $@"Unable to get domain info using WMI for domain: {domainName}";
                Logger.Error(msg);
                throw new Exception(msg);
            }
        }

        /// <summary>
        /// Calls DsGetDcName for the local computer with no domain GUID or site name, building the
        /// flags from the two optional arguments. The native result is copied into a managed
        /// DomainControllerInfo. A non-zero return code becomes a Win32Exception carrying that
        /// code.
        /// </summary>
        static DomainControllerInfo GetDomainInfoUsingDsGetDcName(string domainName, bool? domainNameIsFqdn, bool? getFqdn = null)
        {
            Logger.Trace("Retrieving domain info using DsGetDcName: {0}, domainNameIsFqdn: {1}, getFqdn: {2}", domainName, domainNameIsFqdn, getFqdn);

            DSGETDCNAME_FLAGS flags = 0;
            // A null argument adds no flag for that side, so DsGetDcName decides how to read the
            // input or format the output.
            if ( domainNameIsFqdn != null ) flags |= domainNameIsFqdn.Value == true ? DSGETDCNAME_FLAGS.DS_IS_DNS_NAME : DSGETDCNAME_FLAGS.DS_IS_FLAT_NAME;
            if ( getFqdn != null ) flags |= getFqdn.Value == true ? DSGETDCNAME_FLAGS.DS_RETURN_DNS_NAME : DSGETDCNAME_FLAGS.DS_RETURN_FLAT_NAME;

            IntPtr domainInfoPtr;
            int result = DsGetDcName(null, domainName, IntPtr.Zero, null, flags, out domainInfoPtr);

            try
            {
                if ( result != ERROR_SUCCESS )
                {
                    string msg = $@"Unable to get domain info using DsGetDcName for domain: {domainName}, result: {result}";
                    throw new Win32Exception(result);
                }
                else
                {
                    var dinfo = new DomainControllerInfo();
                    // PtrToStructure copies the strings into managed memory, so the object stays
                    // valid after the buffer is freed in finally.
                    Marshal.PtrToStructure(domainInfoPtr, dinfo);
                    return dinfo;
                }
            }
            finally
            {
                // Runs after the return value is computed and also on the error path. The zero
                // check skips the free when no buffer was returned.
                if ( domainInfoPtr != IntPtr.Zero )
                    NetApiBufferFree(domainInfoPtr);
            }
        }
        #endregion
    }
}
