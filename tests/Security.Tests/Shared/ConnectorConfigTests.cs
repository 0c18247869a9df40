/*
 * Checks how a component locates the core. ConfigCreator builds the radius component's connection
 * config from app.config, and ConstDnsHelper turns configured host:port strings into server
 * records without a DNS lookup.
 */
using System.Linq;
using WELVALIA.Services.Connector.ConnectionConfig;
using WELVALIA.Services.Interfaces;
using WELVALIA.Utilities.Network.Dns;
using Xunit;

namespace Security.Tests.Shared
{
    /// <summary>How a component finds the core: its connection config from the settings (app.config here).</summary>
    public class ConnectorConfigTests
    {
        [Fact]
        public void The_SRV_override_and_access_override_replace_DNS_and_the_computer_config()
        {
            var config = ConfigCreator.CreateForAuthComponents("radius", 10);

            Assert.Equal(IntegrationMode.Database, config.IntegrationMode);
            Assert.False(config.UseDnsForAddress);
            // The address comes from the app.config override, not from a DNS lookup, since
            // UseDnsForAddress is false.
            Assert.Equal(new[] { "core.example.test:8001" }, config.AuthenticationServerAddresses.ToArray());
            Assert.Equal("api-access", config.AuthenticationServerAccess);
            Assert.Equal(Config.Service.AUTHENTICATION, config.PreferredService);
        }

        [Fact]
        public void Configured_addresses_become_server_records_and_malformed_ones_are_skipped()
        {
            var records = new ConstDnsHelper(new[] { "core.example.test:8001", "[::1]:8002", "no-port" }.ToList())
                .Lookup("_alrilix._tcp", useSiteRecords: true);

            // "[::1]:8002" loses its brackets and gives target ::1, while "no-port" has no port
            // and yields no record, leaving two of the three entries.
            Assert.Equal(new[] { "core.example.test:8001", "::1:8002" }, records.Select(r => r.Target + ":" + r.Port).ToArray());
        }
    }
}
