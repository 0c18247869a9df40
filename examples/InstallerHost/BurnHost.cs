// Burn's managed host part: like Burn's mbahost it makes an application domain whose config
// names the bootstrapper application's assembly (the wix.bootstrapper/host section BootstrapperCore
// reads), has BootstrapperCore's BootstrapperApplicationFactory create the application there over
// the stand-in engine with the command line's action and display, and starts it as Burn does
// (OnStartup runs the application; OnShutdown follows).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace InstallerHost
{
    /// <summary>What Burn saw of one run of the bootstrapper application.</summary>
    [Serializable]
    public class BurnRun
    {
        public int? ExitCode;
        public string Failure;
        public int? ApplyStatus;
        public Dictionary<string, string> PlannedPackages = new Dictionary<string, string>();
        public List<string> EngineMessages = new List<string>();

        public override string ToString()
        {
            return string.Join(Environment.NewLine, new[]
            {
                "Exit code: " + (ExitCode.HasValue ? ExitCode.ToString() : "none (Quit was not called)"),
                "Failure: " + (Failure ?? "none"),
                "Planned packages: " + string.Join(", ", PlannedPackages.Select(p => p.Key + "=" + p.Value)),
                "Apply status: " + (ApplyStatus.HasValue ? ApplyStatus.ToString() : "not applied"),
                "Engine log:"
            }.Concat(EngineMessages.Select(m => "  " + m)));
        }
    }

    public class BurnHost : MarshalByRefObject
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

        /// <summary>The bundle's chain: the framework, then the product MSI with its features.</summary>
        private static List<StandInPackage> Bundle()
        {
            return new List<StandInPackage>
            {
                new StandInPackage { Id = "NetFx45Web" },
                new StandInPackage
                {
                    Id = "Alrilix64Msi",
                    Features = { "Core_Service", "Reports_Elasticsearch", "Management_Tools", "Radius_Server", "Win_Credential_Provider", "Credential_Provider" }
                }
            };
        }

        /// <summary>
        /// Runs the bootstrapper application for Burn's command line (-quiet, with -uninstall or
        /// without for install) in its own application domain. Only a quiet run: the wizard's window
        /// is WPF, which does not run here.
        /// </summary>
        public static BurnRun Run(string[] commandLine)
        {
            var configFile = Path.Combine(Path.GetTempPath(), "BootstrapperCore-" + Guid.NewGuid().ToString("N") + ".config");
            File.WriteAllText(configFile, HostConfig);
            var setup = new AppDomainSetup
            {
                ApplicationBase = AppDomain.CurrentDomain.BaseDirectory,
                ConfigurationFile = configFile
            };
            var domain = AppDomain.CreateDomain("Burn", null, setup);
            try
            {
                var host = (BurnHost)domain.CreateInstanceAndUnwrap(typeof(BurnHost).Assembly.FullName, typeof(BurnHost).FullName);
                return host.RunInDomain(commandLine);
            }
            finally
            {
                AppDomain.Unload(domain);
                File.Delete(configFile);
            }
        }

        public BurnRun RunInDomain(string[] commandLine)
        {
            var command = CreateCommand(commandLine);
            var run = new BurnRun();
            var engine = new StandInEngine(Bundle(), new Dictionary<string, string> { { "WixBundleVersion", "1.0.0.0" } });
            var ba = (IBootstrapperApplication)new BootstrapperApplicationFactory().Create(engine, ref command);
            engine.Attach(ba);
            ba.OnStartup();
            if (!engine.WaitForQuit(TimeSpan.FromMinutes(2)))
            {
                run.Failure = "The application did not quit.";
            }
            ba.OnShutdown();
            run.ExitCode = engine.ExitCode;
            run.ApplyStatus = engine.ApplyStatus;
            foreach (var planned in engine.PlannedPackages)
            {
                run.PlannedPackages[planned.Key] = planned.Value.ToString();
            }
            run.EngineMessages.AddRange(engine.Messages);
            return run;
        }

        /// <summary>
        /// What Burn hands the factory: the command line's action and display (the struct's
        /// fields are filled as the native engine fills them).
        /// </summary>
        private static Command CreateCommand(string[] commandLine)
        {
            var action = LaunchAction.Install;
            var display = Display.Full;
            foreach (var arg in commandLine.Select(a => a.TrimStart('-', '/').ToLowerInvariant()))
            {
                switch (arg)
                {
                    case "uninstall": action = LaunchAction.Uninstall; break;
                    case "q": case "quiet": case "s": case "silent": display = Display.None; break;
                    default: throw new ArgumentException("Unknown switch: " + arg);
                }
            }
            if (display != Display.None)
            {
                throw new ArgumentException("The wizard's window is WPF, which does not run here: give -quiet.");
            }
            object command = new Command();
            typeof(Command).GetField("action", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(command, action);
            typeof(Command).GetField("display", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(command, display);
            typeof(Command).GetField("wzCommandLine", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(command, "");
            return (Command)command;
        }
    }
}
