/*
 * Drives the snap-in through the example host, which writes what it shows to a StringWriter, and
 * asserts on that text; the core collection fixture supplies the running core. xUnit builds a new
 * instance for each test, so each test starts with an empty writer and its own host. The RADIUS
 * and API credential tests also read the core's state back through Connector.Instance.
 */
using System.IO;
using System.Linq;
using MmcHost;
using WELVALIA.Management.MMC;
using WELVALIA.Services.Connector;
using Xunit;

namespace Mmc.Tests
{
    /// <summary>
    /// The snap-in's jobs through the example host, against the core the tests start.
    /// </summary>
    [Collection("core")]
    public class SnapInTests
    {
        private readonly StringWriter _output = new StringWriter();
        private readonly Host _host;

        public SnapInTests()
        {
            _host = new Host(_output);
        }

        [Fact]
        public void WalksTheTreeShowingTheCoresHealthAndSubscription()
        {
            var snapIn = _host.Start();
            _host.Walk(snapIn.RootNode);

            var text = _output.ToString();
            // The whole output is the failure message.
            Assert.True(snapIn.State == ManagementSnapIn.States.Running, text);
            Assert.Contains("server LOCALHOST: Active, localhost:18162, version 1.0.0", text);
            Assert.Contains("subscription: SOLVEREN Secure Authentication has not been activated.", text);
            Assert.Contains("- Basic Settings", text);
            Assert.Contains("- API Credentials", text);
        }

        [Fact]
        public void AddsEditsAndDeletesARadiusClient()
        {
            var snapIn = _host.Start();
            // Registers the radius component in the core before the RADIUS node is refreshed and
            // its clients are worked on.
            ComponentRegistrationHelper.RegisterComponent("radius", null, false, null);
            snapIn.ScopeNodeMap[WELVALIA.Services.Shared.Statistics.Mmc.MmcTabs.Radius].HostRefresh();

            _host.RadiusClients(snapIn);

            var text = _output.ToString();
            Assert.Matches(@"after adding one:\s+\| New Client \|", text);
            Assert.Matches(@"after editing it:\s+\| vpn \| 192.0.2.10\s", text);
            // \s*$ allows only whitespace after the heading, so the list must be empty at the end
            // of the output.
            Assert.Matches(@"after deleting it:\s*$", text);
            // The key of the single radius component is the server whose client list must now be
            // empty.
            var server = Connector.Instance.ApiService_Management.GetComponentSettings("radius").Single().Info.Key;
            Assert.Empty(Connector.Instance.ApiService_Management.GetRadiusClients(server));
        }

        [Fact]
        public void AddsNamesAndListsApiCredentials()
        {
            var snapIn = _host.Start();
            _host.ApiCredentials(snapIn);

            Assert.Contains("[dialog] Warning: Password for this new account is visible only once.", _output.ToString());
            var set = Connector.Instance.ApiService_Management.GetApiCredentials().Single(c => c.Name == "MMC set");
            // The row must show the core's username for the set named MMC set.
            Assert.Contains($"| MMC set | {set.ApiUsername}", _output.ToString());
        }

        [Fact]
        public void ImportsHardTokensFromAPskcFile()
        {
            // {0} becomes both the serial and the key id; both tokens share the same HOTP secret,
            // 6 decimal digits and counter 0.
            const string token = "<KeyPackage><DeviceInfo><SerialNo>{0}</SerialNo></DeviceInfo>" +
                "<Key Id=\"{0}\" Algorithm=\"urn:ietf:params:xml:ns:keyprov:pskc:hotp\"><AlgorithmParameters><ResponseFormat Length=\"6\" Encoding=\"DECIMAL\"/></AlgorithmParameters>" +
                "<Data><Secret><PlainValue>MTIzNDU2Nzg5MDEyMzQ1Njc4OTA=</PlainValue></Secret><Counter><PlainValue>0</PlainValue></Counter></Data></Key></KeyPackage>";
            var pskc = Path.GetTempFileName();
            File.WriteAllText(pskc, "<?xml version=\"1.0\" encoding=\"UTF-8\"?><KeyContainer Version=\"1.0\" xmlns=\"urn:ietf:params:xml:ns:keyprov:pskc\">" +
                string.Format(token, "MMC-1") + string.Format(token, "MMC-2") + "</KeyContainer>");
            var snapIn = _host.Start();

            _host.ImportHardTokens(snapIn, pskc, "");

            var text = _output.ToString();
            // The MMC-2 row must be on the line after the MMC-1 row.
            Assert.Matches(@"after importing .*:\s+\| MMC-1 \|[^\n]*\n\s+\| MMC-2 \|", text);
            File.Delete(pskc);
        }

        [Fact]
        public void OpensTheComputersWindow()
        {
            var snapIn = _host.Start();
            _host.OpenComputers(snapIn);

            Assert.Contains("window open: Computer list", _output.ToString());
        }
    }
}
