/*
 * Runs installer prerequisites and IIS filter tasks against scratch directories and checks the
 * files they leave. The port test links two prerequisites before running one of them. The filter
 * tests enable and disable the filter on a web.config and compare the result with the original
 * text, with the repository's example site, or with what the ASP.NET configuration system reads
 * back. Every task runs through Execute and is judged by its Outcome.
 */
using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Web.Configuration;
using System.Xml.Linq;
using WELVALIA.Installer.Shared.PostApply;
using WELVALIA.Installer.Shared.Prerequisites;
using WELVALIA.Installer.Shared.Tasks;
using WELVALIA.Installer.Shared.Utilities;
using Xunit;

namespace Installer.Tests
{
    public class PrerequisiteAndPostApplyTests
    {
        /// <summary>
        /// CallerFilePath fills in this source file's path at compile time, which lets the tests
        /// find the repository from where they were built.
        /// </summary>
        private static string SourceFile([System.Runtime.CompilerServices.CallerFilePath] string path = null)
        {
            return path;
        }

        [Fact]
        public void The_two_core_ports_may_not_be_the_same()
        {
            var api = PrerequisiteFactory.Get<CorePortNotInUsePrereq_Api>();
            var domain = PrerequisiteFactory.Get<CorePortNotInUsePrereq_Domain>();
            api.SetPort(8555);
            domain.SetPort(8555);
            // The domain prerequisite compares its port with the API one only through this link.
            domain.SetConflictingPort(api);

            domain.Reset();
            domain.Execute();

            // Both ports are 8555, so the domain check fails with the conflict message.
            Assert.Equal(TaskOutcome.Failure, domain.Outcome);
            Assert.Contains("already configured for another usage", domain.AllMessages);
        }

        [Fact]
        public void Enabling_then_disabling_the_iis_filter_leaves_the_web_config_as_it_was()
        {
            using (var scratch = new Scratch())
            {
                // The original turns session state off; enabling sets it to InProc, and disabling
                // must bring Off back.
                var original = "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<configuration>\n  <system.web>\n    <sessionState mode=\"Off\" />\n  </system.web>\n</configuration>\n";
                var webConfig = scratch.File("web.config", original);
                // Integrated pipeline with assets served by an HTTP handler, which puts the
                // handler entry under system.webServer.
                var regInfo = new WebAppRegistrationInfo(scratch.Dir, ConfigureIisFilterTask.Pipeline.Integrated, ConfigureIisFilterTask.AssetServer.HttpHandler, null, null, true, true);

                var enable = new ConfigureIisFilterTask("App", regInfo, ConfigureIisFilterTask.Action.Enable);
                enable.Execute();
                var enabled = File.ReadAllText(webConfig);
                Assert.Equal(TaskOutcome.Success, enable.Outcome);
                Assert.Contains("<system.webServer>", enabled);
                Assert.Contains("name=\"AlrilixAssetsHandler\"", enabled);
                Assert.Contains("mode=\"InProc\"", enabled);
                // Enabling also writes internal content pages into the web root; disabling removes
                // them again.
                Assert.NotEmpty(Directory.GetFiles(scratch.Dir, "__alrilixInternalContent*.aspx"));

                var disable = new ConfigureIisFilterTask("App", regInfo, ConfigureIisFilterTask.Action.Disable);
                disable.Execute();
                var disabled = File.ReadAllText(webConfig);
                Assert.Equal(TaskOutcome.Success, disable.Outcome);
                Assert.DoesNotContain("WELVALIA.IISFilter", disabled);
                Assert.DoesNotContain("AlrilixAssetsHandler", disabled);
                Assert.Contains("mode=\"Off\"", disabled);
                Assert.Empty(Directory.GetFiles(scratch.Dir, "__alrilixInternalContent*.aspx"));
            }
        }

        [Fact]
        public void The_iis_filter_task_fails_without_touching_anything_when_the_web_root_has_no_web_config()
        {
            using (var scratch = new Scratch())
            {
                var regInfo = new WebAppRegistrationInfo(scratch.Dir, ConfigureIisFilterTask.Pipeline.Classic, ConfigureIisFilterTask.AssetServer.VirtualPathProvider, null, null, false, false);
                var task = new ConfigureIisFilterTask("App", regInfo, ConfigureIisFilterTask.Action.Enable);

                task.Execute();

                Assert.Equal(TaskOutcome.Failure, task.Outcome);
                // Without a web.config the task fails and leaves the web root empty, with no pages
                // written.
                Assert.Empty(Directory.GetFiles(scratch.Dir));
            }
        }

        [Fact]
        public void The_iis_filter_example_site_carries_the_entries_the_installer_writes()
        {
            // Two levels up from this file's folder is the repository root that holds the
            // examples.
            var repo = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(SourceFile()), "..", ".."));
            using (var scratch = new Scratch())
            {
                var siteConfig = Path.Combine(repo, "examples", "IISFilterSite", "web.config");
                var webConfig = Path.Combine(scratch.Dir, "web.config");
                File.Copy(siteConfig, webConfig);
                var regInfo = new WebAppRegistrationInfo(scratch.Dir, ConfigureIisFilterTask.Pipeline.Classic, ConfigureIisFilterTask.AssetServer.VirtualPathProvider, null, null, false, true);

                // The site without the filter (uninstall), then the installer's post-install step.
                new ConfigureIisFilterTask("Site", regInfo, ConfigureIisFilterTask.Action.Disable).Execute();
                // Stripping the filter from the copy first means enabling has to write every entry
                // itself.
                Assert.DoesNotContain("WELVALIA.IISFilter", File.ReadAllText(webConfig));
                var enable = new ConfigureIisFilterTask("Site", regInfo, ConfigureIisFilterTask.Action.Enable);
                enable.Execute();
                Assert.Equal(TaskOutcome.Success, enable.Outcome);

                Func<string, string[]> filterEntries = path => XDocument.Load(path).Descendants("add")
                    .Select(a => ((string)a.Attribute("name") ?? "") + "|" + ((string)a.Attribute("type") ?? "") + "|" + ((string)a.Attribute("assembly") ?? "").Split(',')[0])
                    .OrderBy(e => e).ToArray();
                Assert.Equal(filterEntries(siteConfig), filterEntries(webConfig));
                // There must be exactly one sessionState element, and its mode must be InProc.
                Assert.Equal("InProc", (string)XDocument.Load(webConfig).Descendants("sessionState").Single().Attribute("mode"));
            }
        }

        [Fact]
        public void The_assets_handler_written_for_the_classic_pipeline_is_one_asp_net_accepts()
        {
            using (var scratch = new Scratch())
            {
                var webConfig = scratch.File("web.config", "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<configuration>\n  <system.web>\n  </system.web>\n</configuration>\n");
                var regInfo = new WebAppRegistrationInfo(scratch.Dir, ConfigureIisFilterTask.Pipeline.Classic, ConfigureIisFilterTask.AssetServer.HttpHandler, null, null, false, false);

                var enable = new ConfigureIisFilterTask("App", regInfo, ConfigureIisFilterTask.Action.Enable);
                enable.Execute();
                Assert.Equal(TaskOutcome.Success, enable.Outcome);

                // Opening the file through the configuration system parses httpHandlers with
                // ASP.NET's own section handler, so an entry it cannot read fails here.
                var config = ConfigurationManager.OpenMappedExeConfiguration(new ExeConfigurationFileMap { ExeConfigFilename = webConfig }, ConfigurationUserLevel.None);
                var handlers = (HttpHandlersSection)config.GetSection("system.web/httpHandlers");
                // The factory must be the first handler in the section.
                Assert.Equal("WELVALIA.IISFilter.Assets.AlrilixHttpHandlerFactory", handlers.Handlers[0].Type);

                var disable = new ConfigureIisFilterTask("App", regInfo, ConfigureIisFilterTask.Action.Disable);
                disable.Execute();
                Assert.DoesNotContain("AlrilixHttpHandlerFactory", File.ReadAllText(webConfig));
            }
        }
    }
}
