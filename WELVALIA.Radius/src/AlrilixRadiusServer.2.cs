/*
 * Declares the struct records the RADIUS server uses for packets, clients, queued EAP items and
 * PEAP sessions, plus three credential checks in RadAuthClass: an HTTP Digest response match, a
 * Windows logon test and an Active Directory group lookup. The checks share no state between them.
 * Each takes its inputs as arguments and returns a bool or an int. WAPProxy and Check_AD_Group
 * call the class's LogonUser, CloseHandle and LogWriter members. A hex parser and two string
 * property classes, Values and Vendors, complete the file.
 */
using System;
using System.Collections;
using System.Net;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using System.DirectoryServices;
using WELVALIA.Utilities.Network;
using WELVALIA.Services.Interfaces.ApiDTOs;

namespace WELVALIA.Radius
{
    public partial class AlrilixRadiusServer
    {
        /// <summary>
        /// Holds an ARC4 stream state. Because this is a struct, a copy shares the Box, Indices and
        /// Cipher arrays with its source, but replacing an array on the copy leaves the source
        /// unchanged.
        /// </summary>
        public struct ARC4Result
        {
            public int[] Box;
            public byte[] Indices;
            public byte[] Cipher;
        }

        public struct EAPQueItem
        {
            public byte[] item;
            public DateTime timestamp;
        }

        /// <summary>
        /// Keeps TLS key material, record sequence numbers and two ARC4 states next to the user's
        /// authorization limits. Assigning it copies every field, so changes to a copy's ints,
        /// dates and flags are lost unless the copy is stored back. Its arrays and the CheckItems
        /// table stay shared with the source.
        /// </summary>
        public struct PEAPSession
        {
            public int PEAPState;
            public byte[] csRandom;
            public byte[] scRandom;
            public byte[] MasterSecret;
            public byte[] client_write_MAC_secret;
            public byte[] server_write_MAC_secret;
            public byte[] client_write_key;
            public byte[] server_write_key;
            public byte[] HandshakeMessages;
            public byte[] SendMessages;
            public int ServerSequenceNumber;
            public int ClientSequenceNumber;
            public ARC4Result ARC4ServerState;
            public ARC4Result ARC4ClientState;
            public string MACType;
            public int MACSize;
            public Hashtable CheckItems;
            public string GroupID;
            public int UserSessionLimit;
            public int GroupSessionLimit;
            public DateTime ExpireDate;
            public DateTime FirstLogon;
            public long UserQuota;
            public bool NoQuota;
            public bool CheckQuota;
            public string keys;
            public int QuotaUnit;
            public int RemainedTime;
            public bool NoRemainedTime;
            public bool CheckRemainedTime;
            public bool CommitLoginTime;
            public int LogininTime;
            public int CheckLogininTime;
            public int GenerateMSMPPEKeys;
            public bool FailureAccept;
            public int TunnelTag;
            public string ExternalExecutable;
            public bool DefaultUserProfile;
            public int EAPType;
            public string ClientCertCheck;
            public string WAPDomain;
            public bool WindowsUser;
        }

        /// <summary>
        /// Pairs a client's shared secret bytes with a vendor number, an identifier and its
        /// RadiusClientSettings.
        /// </summary>
        public struct RADIUSClient
        {
            public byte[] Secret;
            public int Vendor;
            public string Identifier;
            public RadiusClientSettings RadiusClientSettings;
        }

        /// <summary>
        /// Pairs raw datagram bytes with the endpoint they were received from.
        /// </summary>
        public struct ReceivedPacket
        {
            public byte[] Packet;
            public IPEndPoint Endpoint;
        }

        public struct SSC
        {
            public byte[] certificate;
            public string keys;
        }

        /// <summary>
        /// The timestamp is stored as text, not DateTime, so it must be parsed before any time
        /// arithmetic.
        /// </summary>
        public struct SesChecker
        {
            public string timestamp;
            public int duration;
        }

        public partial class RadAuthClass
        {
            /// <summary>
            /// Checks an HTTP Digest response. HA1 hashes username:realm:password and HA2 hashes
            /// method:uri. The expected response hashes HA1, the nonce and HA2, adding nc, cnonce
            /// and qop when a qop key exists. Absent keys read as null and join as empty text. The
            /// final compare is binary and case-sensitive, so Generatehash's text must match the
            /// client's response exactly, letter case included.
            /// </summary>
            private static bool MatchDigest(Hashtable AuthHeader, string password)
            {
                bool MatchDigestRet = default(bool);
                string HA1Hex = Generatehash(Conversions.ToString(AuthHeader[("username")] + ":" + AuthHeader["realm"] + ":" + password), true);
                string HA2Hex = Generatehash(Conversions.ToString(AuthHeader[("method")] + ":" + AuthHeader["uri"]), true);
                // Only the presence of a qop key picks the longer form, and its value is not
                // checked. With qop the hashed text is HA1:nonce:nc:cnonce:qop:HA2; without it,
                // HA1:nonce:HA2.
                if (AuthHeader.ContainsKey("qop"))
                {
                    if (Operators.ConditionalCompareObjectEqual(Generatehash(Conversions.ToString(HA1Hex + ":" + AuthHeader["nonce"] + ":" + AuthHeader["nc"] + ":" + AuthHeader["cnonce"] + ":" + AuthHeader["qop"] + ":" + HA2Hex), true), AuthHeader["response"], false))
                    {
                        MatchDigestRet = true;
                    }
                    else
                    {
                        MatchDigestRet = false;
                    }
                }
                else if (Operators.ConditionalCompareObjectEqual(Generatehash(Conversions.ToString(HA1Hex + ":" + AuthHeader["nonce"] + ":" + HA2Hex), true), AuthHeader["response"], false))
                {
                    MatchDigestRet = true;
                }
                else
                {
                    MatchDigestRet = false;
                }

                return MatchDigestRet;
            }

            /// <summary>
            /// Tries a Windows logon and returns LogonUser's int result unchanged. Any exception
            /// thrown during the attempt yields 0.
            /// </summary>
            private int WAPProxy(string Username, string Password, string Domain)
            {
                int WAPProxyRet = default(int);
                System.IntPtr handle = new System.IntPtr(0);
                try
                {
                    // CompareString treats null as empty, so a null or empty domain falls back to
                    // the local machine name.
                    if (Operators.CompareString(Domain, "", false) == 0)
                    {
                        Domain = Environment.MachineName;
                    }

                    handle = IntPtr.Zero;
                    WAPProxyRet = LogonUser(ref Username, ref Domain, ref Password, Convert.ToInt32(2), Convert.ToInt32(0), ref handle);
                    // Only the result is used, so the token handle is closed at once and not kept.
                    if (handle != IntPtr.Zero)
                    {
                        CloseHandle(handle);
                    }
                }
                catch (Exception ex)
                {
                    ProjectData.SetProjectError(ex);
                    WAPProxyRet = 0;
                    ProjectData.ClearProjectError();
                }

                return WAPProxyRet;
            }

            private bool Check_AD_Group(string grouptoCheck, string domain, string ADlogin, string ADpassword)
            {
                bool Check_AD_GroupRet = default(bool);
                string path = "LDAP://" + domain;
                grouptoCheck = grouptoCheck.ToLowerInvariant();
                DirectoryEntry directoryEntry;
                // If any of domain, login or password is empty, it returns false without
                // contacting the directory.
                if (Operators.CompareString(domain, "", false) != 0 && Operators.CompareString(ADlogin, "", false) != 0 && Operators.CompareString(ADpassword, "", false) != 0)
                {
                    directoryEntry = new DirectoryEntry(path, domain + "\\" + ADlogin, ADpassword);
                }
                else
                {
                    Check_AD_GroupRet = false;
                    return Check_AD_GroupRet;
                }

                // The login passes through EscapeLdapSearchFilter before it enters the filter, and
                // only MemberOf is loaded.
                var srch = new DirectorySearcher(directoryEntry)
                {
                    Filter = "sAMAccountName=" + DomainHelper.EscapeLdapSearchFilter(ADlogin),
                    PropertiesToLoad = { "MemberOf" }
                };
                var res = srch.FindOne();
                // If FindOne finds no entry, res is null and this line throws.
                var loopTo = Conversions.ToInteger(res.Properties["memberOf"].Count - 1);
                for (int i = loopTo; i >= 0; i += -1)
                {
                    string tempstr = Conversions.ToString(res.Properties["MemberOf"][i]);
                    // Keeps the first component of the DN, so "CN=VPN Users,OU=Groups,DC=corp"
                    // becomes "vpn users". A DN with no comma makes IndexOf return -1, and
                    // Substring then throws.
                    tempstr = tempstr.Substring(0, tempstr.IndexOf(",", 0)).Replace("CN=", "").ToLowerInvariant().Trim();

                    // grouptoCheck was lowered but not trimmed, so spaces around it prevent a
                    // match.
                    if (Operators.CompareString(grouptoCheck, tempstr, false) == 0)
                    {
                        Check_AD_GroupRet = true;
                        return Check_AD_GroupRet;
                    }
                }

                // The failure is logged only when DebugLogging is on, and the password is never
                // written.
                if (AlrilixRadiusServer.DebugLogging)
                {
                    LogWriter(writer, Conversions.ToString(DateAndTime.Now) + " - Active Directory group (" + grouptoCheck + ") membership validation failed for user : " + ADlogin + "\r\n");
                }

                Check_AD_GroupRet = false;
                return Check_AD_GroupRet;
            }

            /// <summary>
            /// Reads hex text two characters at a time, starting at index 2. The first two
            /// characters, such as a "0x" prefix, are skipped unchecked.
            /// </summary>
            public static byte[] StringToByteArray(string hex)
            {
                int length = hex.Length;
                // The array holds length/2 bytes. For an even length that is one more than the
                // pairs after the prefix, so the last slot stays 0. "0x0A1B2C" (8 characters)
                // gives 0x0A, 0x1B, 0x2C, 0x00.
                var arr = new byte[Convert.ToInt32(length / 2 - 1) + 1];
                var loopTo = Convert.ToInt32(length - 1);
                for (int i = 2; i <= loopTo; i += 2)
                {
                    try
                    {
                        // The pair starting at i goes to slot i/2 - 1, so i = 2 fills slot 0.
                        arr[Convert.ToInt32(i / 2 - 1)] = Convert.ToByte(hex.Substring(i, 2), 16);
                    }
                    catch (Exception ex)
                    {
                        ProjectData.SetProjectError(ex);
                        // A pair that is not hex, or a lone last character, becomes 0 instead of
                        // aborting the parse.
                        arr[Convert.ToInt32(i / 2 - 1)] = 0;
                        ProjectData.ClearProjectError();
                    }
                }

                return arr;
            }
        }
    }

    /// <summary>
    /// Holds an attribute row as three strings. Nothing is validated, and unset properties stay
    /// null.
    /// </summary>
    public class Values
    {
        private string att;
        private string val;
        private string valID;

        public Values()
        {
        }

        public string ValueID
        {
            get
            {
                string ValueIDRet = valID;
                return ValueIDRet;
            }

            set
            {
                valID = value;
            }
        }

        public string Attribute
        {
            get
            {
                string AttributeRet = att;
                return AttributeRet;
            }

            set
            {
                att = value;
            }
        }

        public string Value
        {
            get
            {
                string ValueRet = val;
                return ValueRet;
            }

            set
            {
                val = value;
            }
        }
    }

    /// <summary>
    /// Holds a vendor row with a string ID, key and name. Nothing is validated, and unset strings
    /// stay null.
    /// </summary>
    public class Vendors
    {
        private string venID;
        private string venKey;
        private string venName;
        private int en;

        public Vendors()
        {
        }

        public string VendorID
        {
            get
            {
                string VendorIDRet = venID;
                return VendorIDRet;
            }

            set
            {
                venID = value;
            }
        }

        public string VendorKey
        {
            get
            {
                string VendorKeyRet = venKey;
                return VendorKeyRet;
            }

            set
            {
                venKey = value;
            }
        }

        public string VendorName
        {
            get
            {
                string VendorNameRet = venName;
                return VendorNameRet;
            }

            set
            {
                venName = value;
            }
        }

        /// <summary>
        /// Enabled is an int rather than a bool, so callers decide which values mean on.
        /// </summary>
        public int Enabled
        {
            get
            {
                int EnabledRet = en;
                return EnabledRet;
            }

            set
            {
                en = value;
            }
        }
    }
}
