/*
 * Parses an IP whitelist from text into entries kept in input order with their source text, and
 * tests an address against those entries. ParseFrom splits the text on line breaks, semicolons and
 * commas and drops blanks. Each piece becomes a subnet entry if it has a slash, a range entry if
 * it has a dash, and otherwise a one-address range. Any parse failure becomes a WelvaliaException
 * that names the piece. Matches first turns an IPv4-mapped IPv6 address into plain IPv4, then
 * returns the first entry that contains it. Both entry kinds compare raw address bytes and never
 * match another address family.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using WELVALIA.Services.Interfaces.Exceptions;

namespace WELVALIA.Utilities.Whitelist {

    /// <summary>
    /// An IP whitelist parsed from text. Entries are delimited by newline, ';' or ','; each is an
    /// IPv4 or IPv6 address, a subnet (10.2.1.0/24) or a range (10.1.1.20-10.1.1.90).
    /// </summary>
    public class Whitelist {

        /// <summary>
        /// A list of pairs rather than a dictionary keeps input order and duplicates, so Matches
        /// reports the first fitting entry as it appears in the text.
        /// </summary>
        private readonly List<KeyValuePair<string, WhitelistEntry>> entries = new List<KeyValuePair<string, WhitelistEntry>>();

        /// <summary>
        /// Adds the entries of the list; an invalid entry throws WelvaliaException naming it.
        /// </summary>
        public void ParseFrom(string list) {
            // Null input parses as empty; calling ParseFrom again appends to the existing entries
            // rather than replacing them.
            var texts = (list ?? "").Split(new[] { '\r', '\n', ';', ',' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(t => t.Trim())
                .Where(t => t != "");
            foreach (var text in texts) {
                WhitelistEntry entry;
                try {
                    entry = ParseEntry(text);
                } catch (WelvaliaException) {
                    throw;
                } catch (Exception ex) {
                    throw new WelvaliaException(string.Format("invalid entry '{0}': {1}", text, ex.Message));
                }
                entries.Add(new KeyValuePair<string, WhitelistEntry>(text, entry));
            }
        }

        /// <summary>
        /// An IPv4-mapped IPv6 address is checked as IPv4. matchedEntry is the text of the first
        /// matching entry, or null.
        /// </summary>
        public bool Matches(IPAddress ip, out string matchedEntry) {
            // Going through the string form lets IpParser return the IPv4 form of a mapped
            // address, so an IPv4 entry can match a client seen over an IPv6 socket.
            var address = IPAddress.Parse(IpParser.IPv6toIPv4_orOrig(ip.ToString()));
            foreach (var entry in entries) {
                if (entry.Value.Matches(address)) {
                    matchedEntry = entry.Key;
                    return true;
                }
            }
            matchedEntry = null;
            return false;
        }

        private static WhitelistEntry ParseEntry(string text) {
            // The slash is checked before the dash, so the prefix form wins when a text holds
            // both.
            int slash = text.IndexOf('/');
            if (slash != -1) {
                var network = IpParser.ParseIP(text.Substring(0, slash).Trim());
                int bits = int.Parse(text.Substring(slash + 1).Trim());
                // The prefix may be 0 to 32 for IPv4 and 0 to 128 for IPv6; a prefix of 0 matches
                // every address of that family.
                if (bits < 0 || bits > network.GetAddressBytes().Length * 8)
                    throw new WelvaliaException(string.Format("invalid entry '{0}': prefix length out of range", text));
                return new SubnetEntry(network, bits);
            }
            int dash = text.IndexOf('-');
            if (dash != -1) {
                var first = IpParser.ParseIP(text.Substring(0, dash).Trim());
                var last = IpParser.ParseIP(text.Substring(dash + 1).Trim());
                if (first.AddressFamily != last.AddressFamily)
                    throw new WelvaliaException(string.Format("invalid entry '{0}': mixed address families", text));
                // Bytes compare as big-endian numbers, so a start whose last byte is 90 and an end
                // whose last byte is 20, with all earlier bytes equal, is rejected.
                if (Compare(first.GetAddressBytes(), last.GetAddressBytes()) > 0)
                    throw new WelvaliaException(string.Format("invalid entry '{0}': range start after end", text));
                return new RangeEntry(first, last);
            }
            // A single address becomes a range from itself to itself.
            return new RangeEntry(IpParser.ParseIP(text), IpParser.ParseIP(text));
        }

        /// <summary>
        /// Compares from the most significant byte, which orders equal-length addresses
        /// numerically.
        /// </summary>
        private static int Compare(byte[] a, byte[] b) {
            for (int i = 0; i < a.Length; ++i) {
                if (a[i] != b[i])
                    return a[i].CompareTo(b[i]);
            }
            return 0;
        }

        private class RangeEntry : WhitelistEntry {
            private readonly IPAddress first;
            private readonly IPAddress last;

            public RangeEntry(IPAddress first, IPAddress last) {
                this.first = first;
                this.last = last;
            }

            public bool Matches(IPAddress ip) {
                // The family check comes first, so Compare only ever sees arrays of the same
                // length.
                if (ip.AddressFamily != first.AddressFamily)
                    return false;
                var bytes = ip.GetAddressBytes();
                // Both ends of the range are inclusive.
                return Compare(first.GetAddressBytes(), bytes) <= 0 && Compare(bytes, last.GetAddressBytes()) <= 0;
            }
        }

        private class SubnetEntry : WhitelistEntry {
            private readonly byte[] network;
            private readonly int bits;
            private readonly AddressFamily family;

            public SubnetEntry(IPAddress network, int bits) {
                // The network address is stored as given, host bits included; those bits are never
                // compared, because only the first bits bits are checked.
                this.network = network.GetAddressBytes();
                this.bits = bits;
                this.family = network.AddressFamily;
            }

            public bool Matches(IPAddress ip) {
                if (ip.AddressFamily != family)
                    return false;
                var bytes = ip.GetAddressBytes();
                // Compares bit by bit from the top bit of each byte: with bits = 20, the first two
                // bytes must equal the network's, and so must the top four bits of the third byte
                // (masks 0x80 down to 0x10); later bits are ignored.
                for (int i = 0; i < bits; ++i) {
                    int mask = 1 << (7 - (i % 8));
                    if ((bytes[i / 8] & mask) != (network[i / 8] & mask))
                        return false;
                }
                return true;
            }
        }
    }
}
