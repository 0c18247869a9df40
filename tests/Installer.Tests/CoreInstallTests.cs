using System;
using System.IO;
using System.Linq;
using InstallerHost;
using WELVALIA.Utilities;
using Xunit;

namespace Installer.Tests
{
    /// <summary>
    /// The example's fresh install of the Authentication Server with SQLite, run once on the
    /// stand-in engine (Burn's part) in a scratch folder.
    /// </summary>
    public sealed class InstalledCore : IDisposable
    {
        public readonly Scratch Scratch = new Scratch();
        public readonly CoreInstallReport Report;

        public InstalledCore()
        {
            Report = BurnHost.InstallCore(Scratch.Dir);
        }

        public void Dispose()
        {
            Scratch.Dispose();
        }
    }

    public class CoreInstallTests : IClassFixture<InstalledCore>
    {
        private readonly CoreInstallReport _report;

        public CoreInstallTests(InstalledCore installed)
        {
            _report = installed.Report;
        }

        [Fact]
        public void Startup_checks_run_with_the_core_detection_first_on_a_machine_without_the_product()
        {
            Assert.Equal("Absent", _report.InitialPackageState);
            Assert.StartsWith("Installation environment: Success", _report.StartupChecks[0]);
            Assert.Contains(_report.StartupChecks, c => c.StartsWith("Installable components (Web applications)"));
        }

        [Fact]
        public void The_config_pages_validate_and_become_the_engine_variables_the_packages_read()
        {
            Assert.Empty(_report.ProductConfigErrors);
            Assert.Equal("Needed", _report.WebAdminStatus);
            Assert.Empty(_report.WebAdminConfigErrors);
            Assert.Equal(CoreInstall.ApiPort, _report.Variables["ALRILIX_CONFIG_CORE_PORT_API"]);
            Assert.Equal("sqlite", _report.Variables["ALRILIX_CONFIG_DB_TYPE"]);
            Assert.Equal("admin", _report.Variables["ALRILIX_WEBADMIN_CONFIG_WEB_CONSOLE_USER"]);
            Assert.Equal("2", _report.Variables["ALRILIX_COMPUTER_CONFIG_INTEGRATION_MODE"]);
        }

        [Fact]
        public void The_core_selection_in_database_mode_evaluates_its_prerequisite_set()
        {
            var titles = _report.Prerequisites.Select(p => p.Substring(0, p.LastIndexOf(':'))).ToList();
            Assert.Equal(new[]
            {
                "Existing Authentication Servers compatibility", "The .Net Framework Version 4.5 Full",
                "The .Net Framework Version 4.7.2 Full", "Valid computer name", "Port " + CoreInstall.ApiPort + " availability",
                "Authentication Server computer IP address", "Database connection", "System connectivity"
            }, titles);
            Assert.Contains("Database connection: Success", _report.Prerequisites);
            // The framework check reads the Windows registry, which is not here.
            Assert.Contains(_report.Prerequisites, p => p.StartsWith("The .Net Framework Version 4.5 Full: Failure"));
        }

        [Fact]
        public void Apply_writes_the_changed_port_into_the_core_config_and_creates_the_web_admin_config()
        {
            Assert.Equal(new[] { "Core_Service" }, _report.PlannedFeatures);
            Assert.Equal(CoreInstall.ApiPort, new AppConfig(_report.CoreConfigFile, readOnly: true).GetOrNull("AlrilixAuthApiServicePort"));
            Assert.NotNull(new AppConfig(_report.WebAdminConfigFile, readOnly: true).GetOrNull("WebConsoleUser"));
            Assert.Equal(0, _report.ApplyStatus);
        }

        [Fact]
        public void The_iis_filter_task_registers_the_module_in_the_web_config()
        {
            Assert.EndsWith("Success", _report.IisFilterTask);
            var webConfig = File.ReadAllText(_report.WebConfigFile);
            Assert.Contains("<add name=\"WELVALIA.IISFilter.TwoFactorModule\" type=\"WELVALIA.IISFilter.TwoFactorModule\" />", webConfig);
            Assert.Contains("WELVALIA.IISFilter, Version=", webConfig);
            Assert.Contains("<sessionState mode=\"InProc\" />", webConfig);
        }
    }
}
