/*
 * Checks IpParser as the whitelist filter uses it: ParseIP accepts only complete IPv4 or IPv6
 * addresses, and IPv6toIPv4_orOrig unwraps an IPv4-mapped IPv6 address.
 */
using System;
using WELVALIA.Utilities;
using Xunit;

namespace Security.Tests.Shared
{
    /// <summary>Client addresses as the core's whitelist filter reads them.</summary>
    public class IpParserTests
    {
        [Fact]
        public void Only_full_addresses_are_read_as_client_addresses()
        {
            Assert.Equal("10.1.2.3", IpParser.ParseIP("10.1.2.3").ToString());
            Assert.Equal("2001:db8::1", IpParser.ParseIP("2001:db8::1").ToString());
            // A shortened IPv4 form and an address carrying a zone index both throw
            // FormatException.
            Assert.Throws<FormatException>(() => IpParser.ParseIP("10.1"));
            Assert.Throws<FormatException>(() => IpParser.ParseIP("fe80::1%0"));
        }

        [Fact]
        public void An_IPv4_mapped_IPv6_address_is_matched_as_its_IPv4_address()
        {
            Assert.Equal("192.168.1.5", IpParser.IPv6toIPv4_orOrig("::ffff:192.168.1.5"));
            // An address that is not IPv4-mapped comes back unchanged.
            Assert.Equal("2001:db8::1", IpParser.IPv6toIPv4_orOrig("2001:db8::1"));
        }
    }
}
