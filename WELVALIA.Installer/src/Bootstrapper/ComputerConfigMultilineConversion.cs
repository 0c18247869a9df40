/*
 * Parses the pasted invitation text line by line into one list per key, then validates the lists.
 * It maps the code and the servers into ComputerConfig entries. Errors and unknown-key warnings
 * are collected for the UI instead of being thrown, and any error leaves ComputerConfig null. The
 * first two certificate thumbprints are then looked up in the local machine stores, and each one
 * not found is returned for the user to accept.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using WELVALIA.Installer.Shared;

namespace WELVALIA.Installer.Bootstrapper
{
    /// <summary>
    /// Reads the invitation pasted into the wizard: one "key=value" per line with the keys code
    /// (the invitation), server (Authentication Server addresses, in order: primary, secondary,
    /// then any others) and certificate (the thumbprint of each server's certificate, in the same
    /// order). A thumbprint this computer does not trust yet is handed back for the user to accept.
    /// </summary>
    public static class ComputerConfigMultilineConversion
    {
        public class Result
        {
            /// <summary>
            /// Stays null whenever Ui_Errors has entries, so callers must check the errors first.
            /// </summary>
            public Dictionary<ConfigEntry, string> ComputerConfig;
            public List<string> Ui_Errors = new List<string>();
            public List<string> Ui_Warnings = new List<string>();
            /// <summary>
            /// Holds the first thumbprint (the primary server's) when it is in neither store,
            /// otherwise null.
            /// </summary>
            public string UntrustedHash;
            /// <summary>
            /// Same as UntrustedHash, but for the second thumbprint.
            /// </summary>
            public string UntrustedHash_Ext;
        }

        public static Result Convert(string multilineInvitation)
        {
            var result = new Result();
            var codes = new List<string>();
            var servers = new List<string>();
            var certificates = new List<string>();

            // Null input is treated as empty text, which fails the code and server checks.
            // Splitting on '\n' alone still handles CRLF text, because Trim removes the trailing
            // '\r'.
            foreach (var rawLine in (multilineInvitation ?? "").Split('\n'))
            {
                var line = rawLine.Trim();
                if (line.Length == 0)
                {
                    continue;
                }
                // Only the first '=' splits the line, so values may contain '=': "code=ab=c" gives
                // key "code" and value "ab=c".
                int separator = line.IndexOf('=');
                if (separator < 0)
                {
                    result.Ui_Errors.Add(String.Format("Invalid line (expected key=value): {0}", line));
                    continue;
                }
                // Keys are case-insensitive ("Server" matches "server"), and repeated keys
                // accumulate in the order they appear.
                var key = line.Substring(0, separator).Trim().ToLowerInvariant();
                var value = line.Substring(separator + 1).Trim();
                switch (key)
                {
                    case "code": codes.Add(value); break;
                    case "server": servers.Add(value); break;
                    // Thumbprints are normalised before the store lookup: "ab cd 12" becomes
                    // "ABCD12".
                    case "certificate": certificates.Add(value.Replace(" ", "").ToUpperInvariant()); break;
                    default: result.Ui_Warnings.Add(String.Format("Unknown line ignored: {0}", line)); break;
                }
            }

            // Empty values are dropped here, so a bare "server=" line neither satisfies the
            // one-server minimum nor shifts the primary/secondary order.
            servers = servers.Where(s => s.Length > 0).ToList();
            certificates = certificates.Where(c => c.Length > 0).ToList();
            // Two code lines are an error even if their values are identical.
            if (codes.Count != 1 || codes[0].Length == 0)
            {
                result.Ui_Errors.Add("The invitation must contain exactly one non-empty code.");
            }
            if (servers.Count == 0)
            {
                result.Ui_Errors.Add("The invitation must contain at least one server.");
            }
            if (result.Ui_Errors.Count > 0)
            {
                return result;
            }

            // With servers a, b, c, d this gives primary "a", secondary "b" and other "c,d". With
            // a single server, secondary and other are empty strings.
            result.ComputerConfig = new Dictionary<ConfigEntry, string>
            {
                { Shared.ComputerConfig.entry_Authentication_Server_Access, codes[0] },
                { Shared.ComputerConfig.entry_Authentication_Server_Address_Primary, servers[0] },
                { Shared.ComputerConfig.entry_Authentication_Server_Address_Secondary, servers.Count > 1 ? servers[1] : "" },
                { Shared.ComputerConfig.entry_Authentication_Server_Address_Other, String.Join(",", servers.Skip(2)) },
            };
            // Only the first two thumbprints are checked; any further certificate lines are parsed
            // but ignored.
            result.UntrustedHash = certificates.Count > 0 && !IsTrusted(certificates[0]) ? certificates[0] : null;
            result.UntrustedHash_Ext = certificates.Count > 1 && !IsTrusted(certificates[1]) ? certificates[1] : null;
            return result;
        }

        /// <summary>
        /// Trusted when the certificate is in the computer's Trusted People or Trusted Root store.
        /// </summary>
        private static bool IsTrusted(string thumbprint)
        {
            foreach (var storeName in new[] { StoreName.TrustedPeople, StoreName.Root })
            {
                var store = new X509Store(storeName, StoreLocation.LocalMachine);
                try
                {
                    store.Open(OpenFlags.ReadOnly);
                    // Passing validOnly false means expired or otherwise invalid certificates also
                    // match, so being present in the store is enough.
                    if (store.Certificates.Find(X509FindType.FindByThumbprint, thumbprint, false).Count > 0)
                    {
                        return true;
                    }
                }
                finally
                {
                    // Close runs even when Open throws or when a match returns early from inside
                    // the try.
                    store.Close();
                }
            }
            return false;
        }
    }
}
