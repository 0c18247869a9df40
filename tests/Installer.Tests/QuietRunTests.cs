using System.Linq;
using InstallerHost;
using Xunit;

namespace Installer.Tests
{
    /// <summary>
    /// The bootstrapper application as Burn runs it for a quiet command line: the wizard's model
    /// without its window, over the example host's stand-in engine.
    /// </summary>
    public class QuietRunTests
    {
        [Fact]
        public void A_quiet_uninstall_plans_every_package_absent_applies_and_quits_with_success()
        {
            var run = BurnHost.Run(new[] { "-quiet", "-uninstall" });

            Assert.Null(run.Failure);
            Assert.Equal(new[] { "Absent", "Absent" }, run.PlannedPackages.Values.ToArray());
            Assert.Equal(0, run.ApplyStatus);
            Assert.Equal(0, run.ExitCode);
        }

        [Fact]
        public void A_quiet_install_plans_applies_and_quits_with_success()
        {
            var run = BurnHost.Run(new[] { "-quiet" });

            Assert.Null(run.Failure);
            Assert.Equal(new[] { "Present", "Present" }, run.PlannedPackages.Values.ToArray());
            Assert.Equal(0, run.ApplyStatus);
            Assert.Equal(0, run.ExitCode);
        }
    }
}
