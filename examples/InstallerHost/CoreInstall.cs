// The user's and the wizard's part of a fresh install of the Authentication Server with SQLite
// (Database integration mode). The wizard's window is WPF, which does not run here (InstallerModel
// holds a window and cannot be loaded), so this follows InstallerModel's install flow step by step
// and calls the same code it calls: SetInstallAction, OnRequestMoveNextFromIntegrationMode,
// OnRequestComponentSelection_Install, OnRequestProductConfig(+Validation),
// OnRequestWebAdminConfig(+Validation), RequestComponentChecks, StartInstall and the engine
// handlers (PlanMsiFeature, PlanComplete, ApplyComplete). The packages' work is the MSIs' part.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using WELVALIA.Installer.GarnoVex;
using WELVALIA.Installer.Shared;
using WELVALIA.Installer.Shared.Components;
using WELVALIA.Installer.Shared.Enums;
using WELVALIA.Installer.Shared.PostApply;
using WELVALIA.Installer.Shared.Prerequisites;
using WELVALIA.Installer.Shared.Tasks;
using WELVALIA.Installer.Shared.Utilities;
using WELVALIA.Services.Interfaces;
using WELVALIA.Services.Interfaces.StringEnums;

namespace InstallerHost
{
    [Serializable]
    public class CoreInstallReport
    {
        public string InitialPackageState;
        public List<string> StartupChecks = new List<string>();
        public List<string> ProductConfigErrors = new List<string>();
        public string WebAdminStatus;
        public List<string> WebAdminConfigErrors = new List<string>();
        public List<string> Prerequisites = new List<string>();
        public Dictionary<string, string> Variables = new Dictionary<string, string>();
        public List<string> PlannedFeatures = new List<string>();
        public int ApplyStatus = -1;
        public List<string> EngineMessages = new List<string>();
        public string InstallFolder;
        public string CoreConfigFile;
        public string WebAdminConfigFile;
        public string ComputerConfigFile;
        public List<string> PostInstallTasks = new List<string>();
        public string WebConfigFile;
        public string IisFilterTask;

        public override string ToString()
        {
            return string.Join(Environment.NewLine, new[]
            {
                "Detected product package: " + InitialPackageState,
                "Startup checks:", Lines(StartupChecks),
                "Product config errors: " + ProductConfigErrors.Count,
                "Web admin credentials: " + WebAdminStatus + ", errors: " + WebAdminConfigErrors.Count,
                "Prerequisites:", Lines(Prerequisites),
                "Planned features: " + string.Join(", ", PlannedFeatures),
                "Apply status: " + ApplyStatus,
                "Engine messages:", Lines(EngineMessages),
                "Core config: " + CoreConfigFile,
                "Web admin config: " + WebAdminConfigFile,
                "Computer config: " + ComputerConfigFile,
                "Post-install tasks: " + string.Join(", ", PostInstallTasks),
                "IIS filter: " + IisFilterTask + " -> " + WebConfigFile
            });
        }

        private static string Lines(IEnumerable<string> lines)
        {
            return string.Join(Environment.NewLine, lines.Select(l => "  " + l));
        }
    }

    public class CoreInstall : MarshalByRefObject
    {
        private const string ProductPackage = "Alrilix64Msi";
        private static readonly string[] ProductFeatures = { "Core_Service", "Reports_Elasticsearch", "Management_Tools", "Radius_Server", "Win_Credential_Provider", "Credential_Provider" };
        private const string AdminUser = "admin";
        private const string AdminPassword = "Example-Passw0rd";
        /// <summary>A port other than the default, so the product config has a change to write.</summary>
        public const string ApiPort = "8301";

        private readonly CoreInstallReport _report = new CoreInstallReport();
        private readonly List<string> _selected = new List<string> { "Core_Service" };
        private readonly List<string> _present = new List<string>();
        private readonly IntegrationMode _mode = IntegrationMode.Database;
        private string _installFolder;
        private string _dataFolder;
        private InstallableComponentFactory _components;

        public CoreInstallReport Run(string scratchDir)
        {
            _installFolder = Path.Combine(scratchDir, "Program Files", "SOLVEREN Secure Authentication");
            _dataFolder = Path.Combine(scratchDir, "ProgramData", "SOLVEREN Secure Authentication");
            _report.InstallFolder = _installFolder;
            _report.CoreConfigFile = Path.Combine(_installFolder, ProductConfig.featureToConfig["Core_Service"]);
            _report.WebAdminConfigFile = Path.Combine(_dataFolder, "WEB_ADMIN.config");
            _report.ComputerConfigFile = Path.Combine(_dataFolder, "ALRILIX.config");

            var engine = new StandInEngine(Packages(), new Dictionary<string, string> { { "WixBundleVersion", "1.0.0.0" } });
            var command = BurnHost.CreateCommand(LaunchAction.Install, Display.Full);
            var ba = (BootstrapperApplication)new BootstrapperApplicationFactory().Create(engine, ref command);
            engine.Attach(ba);

            // InstallerModel's constructor: the engine events the wizard handles.
            ba.DetectPackageComplete += (s, e) => { if (e.PackageId == ProductPackage) _report.InitialPackageState = e.State.ToString(); };
            ba.PlanMsiFeature += (s, e) => { if (e.PackageId == ProductPackage) e.State = _selected.Contains(e.FeatureId) ? FeatureState.Local : FeatureState.Absent; };
            ba.PlanComplete += (s, e) => { if (e.Status == 0) ba.Engine.Apply(IntPtr.Zero); };
            ba.ApplyComplete += (s, e) => OnApplyComplete(e);

            ba.Engine.Detect();
            if (_report.InitialPackageState != PackageState.Absent.ToString())
            {
                throw new InvalidOperationException("Expected a machine without the product.");
            }

            // Deployment type: Standalone (Database), then the startup checks.
            _components = new InstallableComponentFactory(_mode);
            var prerequisiteSets = new NonADPrerequisiteSetFactory();
            RunStartupChecks(prerequisiteSets);

            // Components: Authentication Server; it needs no invitation, so on to the product config.
            var productConfig = ProductConfigBootstrapper.PrepareConfigForGui(_selected, _present, _installFolder, InstallationModes.Install, new Dictionary<ConfigEntry, string>(), _mode);
            productConfig[ProductConfig.entry_DbType] = "sqlite";
            productConfig[ProductConfig.entry_Core_Port_Api] = ApiPort;
            _report.ProductConfigErrors.AddRange(ProductConfigBootstrapper.ValidateConfigForGui(productConfig, _selected).Select(v => v.Key.EntryName + ": " + v.Value));

            var webAdminStatus = WebAdminNeededCheck.WebAdminNeeded(_mode, InstallationModes.Install, productConfig[ProductConfig.entry_DbType], productConfig[ProductConfig.entry_DbConnectionString], false);
            _report.WebAdminStatus = webAdminStatus.ToString();
            var webAdminConfig = WebAdminConfigBootstrapper.PrepareConfigForGui(_selected, InstallationModes.Install, new Dictionary<ConfigEntry, string>(), webAdminStatus);
            webAdminConfig[WebAdminConfig.entry_WebConsole_User] = AdminUser;
            webAdminConfig[WebAdminConfig.entry_WebConsole_Password] = AdminPassword;
            webAdminConfig[WebAdminConfig.entry_WebConsole_Password_Confirm] = AdminPassword;
            _report.WebAdminConfigErrors.AddRange(WebAdminConfigBootstrapper.ValidateConfigForGui(webAdminConfig, _selected, webAdminStatus).Select(v => v.Key.EntryName + ": " + v.Value));

            var computerConfig = new Dictionary<ConfigEntry, string> { { ComputerConfig.entry_Integration_Mode, _mode.GetStringValue() } };

            // RequestComponentChecks: the checks learn the entered values, then the selection's set runs.
            ProductConfigBootstrapper.ConfigurePrereqs(productConfig, _present, _installFolder, InstallationModes.Install, _mode);
            WebAdminConfigBootstrapper.ConfigurePrereqs(webAdminConfig, _installFolder, InstallationModes.Install);
            ComputerConfigBootstrapper.ConfigurePrereqs(computerConfig, _report.ComputerConfigFile);
            var prerequisites = _selected.SelectMany(f => ComponentUtil.FeaturesToComponents(_components, new List<string> { f }))
                .SelectMany(c => c.Prerequisites).Distinct().ToList();
            foreach (var extra in prerequisiteSets.extraPrereqs(_selected, false, ComputerConfigBootstrapper.GetIntegrationConfigNeeded(_selected, _present, _mode), false)
                .Concat(prerequisiteSets.extraPrereqs_change(false)))
            {
                if (!prerequisites.Contains(extra)) prerequisites.Add(extra);
            }
            foreach (var prerequisite in prerequisites)
            {
                prerequisite.Reset();
                prerequisite.Execute();
                _report.Prerequisites.Add(Describe(prerequisite));
            }

            // StartInstall: the engine variables the packages read, then Plan (PlanComplete applies).
            foreach (var v in ProductConfigBootstrapper.PrepareVariablesForMsi(productConfig, _selected, _present, InstallationModes.Install, _mode)
                .Concat(WebAdminConfigBootstrapper.PrepareVariablesForMsi(webAdminConfig, _selected, InstallationModes.Install))
                .Concat(ComputerConfigBootstrapper.PrepareVariablesForMsi(computerConfig)))
            {
                ba.Engine.StringVariables[v.Key] = string.IsNullOrEmpty(v.Value) ? v.Value : ba.Engine.EscapeString(v.Value);
                _report.Variables[v.Key] = v.Value;
            }
            ba.Engine.StringVariables["BOOTSTRAPPER_USED"] = "1";
            ba.Engine.StringVariables["PREREQUISITES_VERIFIED"] = "1";
            ba.Engine.StringVariables["ALRILIX_INTEGRATION_CONFIG_NEEDED"] = ComputerConfigBootstrapper.PrepareIntegrationConfigNeededForMsi(_selected, _present, _mode) ? "1" : "0";
            ba.Engine.Plan(LaunchAction.Install);

            _report.EngineMessages.AddRange(engine.Messages);
            RunIisFilterTask(Path.Combine(scratchDir, "wwwroot"));
            return _report;
        }

        /// <summary>
        /// OnRequestComponentSelection_Install: the core detection first (it may add checks), then
        /// the initial checks and the installable-component checks.
        /// </summary>
        private void RunStartupChecks(IPrerequisiteSetFactory prerequisiteSets)
        {
            var discovered = new List<ITask>();
            var checks = new List<ITask> { prerequisiteSets.detectCorePrereq(discovered) };
            checks.AddRange(prerequisiteSets.initialPrereqs());
            checks.Add(new InstallableComponentChecker(_components.AllWebApps, "Web applications"));
            checks.Add(new InstallableComponentChecker(new[] { _components.CredentialProvider }, "Credential provider"));
            checks.Add(new InstallableComponentChecker(_components.AllADFS, "AD FS"));
            for (int i = 0; i < checks.Count; i++)
            {
                checks[i].Reset();
                checks[i].Execute();
                _report.StartupChecks.Add(Describe(checks[i]));
                if (i == 0)
                {
                    checks.InsertRange(1, discovered.Where(d => !checks.Contains(d)));
                }
            }
        }

        private List<StandInPackage> Packages()
        {
            return new List<StandInPackage>
            {
                new StandInPackage { Id = "NetFx45Web" },
                // The product MSI lays down the installed features' files, among them the services' configs.
                new StandInPackage
                {
                    Id = ProductPackage, Features = ProductFeatures.ToList(),
                    Execute = (engine, features) =>
                    {
                        Directory.CreateDirectory(_installFolder);
                        Directory.CreateDirectory(_dataFolder);
                        foreach (var feature in features.Where(f => f.Value == FeatureState.Local && ProductConfig.featureToConfig.ContainsKey(f.Key)))
                        {
                            File.WriteAllText(Path.Combine(_installFolder, ProductConfig.featureToConfig[feature.Key]), "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<configuration />\n");
                        }
                    }
                },
                // The config MSIs' custom actions: their properties (the bundle variables) into the product.
                new StandInPackage
                {
                    Id = "ProductConfigBootstrapper",
                    Execute = (engine, features) => ProductConfigBootstrapper.ApplyConfigToProduct(
                        FromProperties(engine, ProductConfig.entriesForFeatures(_selected, _present, InstallationModes.Install, _mode)),
                        _selected, _present, _installFolder, InstallationModes.Install, _mode, Environment.UserName, _mode)
                },
                new StandInPackage
                {
                    Id = "WebAdminConfigBootstrapper",
                    Execute = (engine, features) => WebAdminConfigBootstrapper.ApplyConfigToProduct(
                        FromProperties(engine, WebAdminConfig.entriesForFeatures(_selected, InstallationModes.Install)),
                        _selected, _present, _report.WebAdminConfigFile, InstallationModes.Install, _mode, Environment.UserName)
                },
                new StandInPackage
                {
                    Id = "ComputerConfigBootstrapper",
                    Execute = (engine, features) => ComputerConfigBootstrapper.ApplyConfigToComputer(
                        FromProperties(engine, ComputerConfig.entries), _report.ComputerConfigFile, _selected.Contains("Core_Service"), _mode, Environment.UserName)
                }
            };
        }

        private static Dictionary<ConfigEntry, string> FromProperties(StandInEngine engine, IEnumerable<ConfigEntry> entries)
        {
            return entries.ToDictionary(e => e, e => engine.Property(e.SessionKey));
        }

        /// <summary>
        /// BootstrapAppOnApplyComplete: on success the installed components' post-install tasks run.
        /// </summary>
        private void OnApplyComplete(ApplyCompleteEventArgs e)
        {
            _report.ApplyStatus = e.Status;
            _report.PlannedFeatures.AddRange(_selected);
            if (e.Status < 0)
            {
                return;
            }
            foreach (var task in ComponentUtil.FeaturesToComponents(_components, _selected)
                         .OfType<IPostInstallComponent>()
                         .SelectMany(component => component.GetPostInstallTasks(false)))
            {
                task.Execute();
                _report.PostInstallTasks.Add(Describe(task));
            }
        }

        /// <summary>
        /// The IIS filter's post-install step for a classic-pipeline web application whose pages the
        /// filter serves through its virtual path provider, with session enabling.
        /// </summary>
        private void RunIisFilterTask(string webRoot)
        {
            Directory.CreateDirectory(webRoot);
            _report.WebConfigFile = Path.Combine(webRoot, "web.config");
            File.WriteAllText(_report.WebConfigFile,
                "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<configuration>\n  <system.web>\n    <sessionState mode=\"Off\" />\n  </system.web>\n</configuration>\n");
            var task = new ConfigureIisFilterTask("Example web application",
                new WebAppRegistrationInfo(webRoot, ConfigureIisFilterTask.Pipeline.Classic, ConfigureIisFilterTask.AssetServer.VirtualPathProvider, null, null, false, true),
                ConfigureIisFilterTask.Action.Enable);
            task.Execute();
            _report.IisFilterTask = Describe(task);
        }

        private static string Describe(ITask task)
        {
            return string.Format("{0}: {1}{2}", task.Title, task.Outcome, string.IsNullOrEmpty(task.AllMessages) ? "" : " (" + task.AllMessages.Replace("\n", " ") + ")");
        }
    }
}
