// Burn's managed host part: like Burn's mbahost it makes an application domain whose config
// names the bootstrapper application's assembly (the wix.bootstrapper/host section BootstrapperCore
// reads), and has BootstrapperCore's BootstrapperApplicationFactory create the application there
// over the stand-in engine.
using System;
using System.IO;
using System.Reflection;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace InstallerHost
{
    public static class BurnHost
    {
        private const string HostConfig = @"<?xml version=""1.0"" encoding=""utf-8"" ?>
<configuration>
  <configSections>
    <sectionGroup name=""wix.bootstrapper"" type=""Microsoft.Tools.WindowsInstallerXml.Bootstrapper.BootstrapperSectionGroup, BootstrapperCore"">
      <section name=""host"" type=""Microsoft.Tools.WindowsInstallerXml.Bootstrapper.HostSection, BootstrapperCore"" />
    </sectionGroup>
  </configSections>
  <wix.bootstrapper>
    <host assemblyName=""WELVALIA.Installer"" />
  </wix.bootstrapper>
</configuration>";

        /// <summary>
        /// Runs the fresh install of the core with SQLite in its own application domain, with every
        /// file it writes under the scratch folder, and returns what happened.
        /// </summary>
        public static CoreInstallReport InstallCore(string scratchDir)
        {
            Directory.CreateDirectory(scratchDir);
            var configFile = Path.Combine(scratchDir, "BootstrapperCore.config");
            File.WriteAllText(configFile, HostConfig);
            var setup = new AppDomainSetup
            {
                ApplicationBase = AppDomain.CurrentDomain.BaseDirectory,
                ConfigurationFile = configFile
            };
            var domain = AppDomain.CreateDomain("Burn", null, setup);
            try
            {
                var install = (CoreInstall)domain.CreateInstanceAndUnwrap(typeof(CoreInstall).Assembly.FullName, typeof(CoreInstall).FullName);
                return install.Run(scratchDir);
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }

        /// <summary>
        /// What Burn hands the factory: the command line's action and display (the struct's
        /// fields are filled as the native engine fills them).
        /// </summary>
        internal static Command CreateCommand(LaunchAction action, Display display)
        {
            object command = new Command();
            typeof(Command).GetField("action", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(command, action);
            typeof(Command).GetField("display", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(command, display);
            typeof(Command).GetField("wzCommandLine", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(command, "");
            return (Command)command;
        }
    }
}
