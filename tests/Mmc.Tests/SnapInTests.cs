using System.IO;
using MmcHost;
using WELVALIA.Management.MMC;
using Xunit;

namespace Mmc.Tests
{
    [Collection("core")]
    public class SnapInTests
    {
        [Fact]
        public void WalksTheTreeAgainstTheCore()
        {
            var output = new StringWriter();
            var host = new Host(output);
            var snapIn = host.Start();
            host.Walk(snapIn.RootNode);
            snapIn.HostShutdown();

            var text = output.ToString();
            Assert.True(snapIn.State == ManagementSnapIn.States.Running, text);
            Assert.Contains("- Basic Settings", text);
            Assert.Contains("subscription: SOLVEREN Secure Authentication has not been activated.", text);
        }
    }
}
