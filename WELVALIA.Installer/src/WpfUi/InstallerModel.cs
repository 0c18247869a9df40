using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Threading;
using Microsoft.Deployment.WindowsInstaller;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using Microsoft.Win32;
using NLog;
using WELVALIA.Installer.Bootstrapper;
using WELVALIA.Installer.Shared;
using WELVALIA.Installer.Shared.Config;
using WELVALIA.Installer.Shared.Components;
using WELVALIA.Installer.Shared.Enums;
using WELVALIA.Installer.Shared.Postrequisites;
using WELVALIA.Installer.Shared.Prerequisites;
using WELVALIA.Installer.Shared.Tasks;
using WELVALIA.Installer.Shared.Utilities;
using WELVALIA.Installer.WpfUi.Helpers;
using WELVALIA.Installer.WpfUi.ViewModels;
using WELVALIA.Utilities;
using WELVALIA.Utilities.Network;
using WELVALIA.Services.Interfaces;
using WELVALIA.Services.Interfaces.StringEnums;
using WELVALIA.Constants;
using WELVALIA.Installer.Config;
using ServicesInterfaces = WELVALIA.Services.Interfaces;

namespace WELVALIA.Installer.WpfUi
{
    public class InstallerModel
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Package ids as they appear in engine events. The .NET package is only handled in
        /// PlanPackageBegin. Run picks one of the two MSI ids by OS bitness as _actualPackageId,
        /// and most handlers ignore events for any other package.
        /// </summary>
        private const string PackageIdNetFx = "NetFx45Web";
        private const string PackageId32 = "Alrilix32Msi";
        private const string PackageId64 = "Alrilix64Msi";
        /// <summary>
        /// Strips the "Action h:m:s: Name " prefix from ActionStart messages. For example, "Action
        /// 12:34:56: InstallFiles. Copying new files" becomes "Copying new files", and the handler
        /// then shows it as "Copying new files...".
        /// </summary>
        private static readonly Regex CleanupActionMessagesRegex =
            new Regex(@"^Action \d+:\d+:\d+: [^ ]* ", RegexOptions.Compiled);
        private readonly BootstrapperApplication _bootstrapApp;
        /// <summary>
        /// Only Run creates this, and only in UI mode, so in silent mode it stays null and any path
        /// that reads it must be guarded by _noUiMode.
        /// </summary>
        private ViewModels.MainWindowVM ViewModel;
        private MainWindow _mainWindow;

        /// <summary>
        /// Parent window handle passed to Engine.Apply. It stays IntPtr.Zero in silent mode because
        /// no window is created.
        /// </summary>
        private IntPtr _mainWindowHandle = IntPtr.Zero;
        /// <summary>
        /// Integration (computer) configuration taken from the config file or from a validated
        /// multiline invitation. A non-empty dictionary also tells the back-navigation handlers
        /// that the integration config page was part of a Database-mode install, and
        /// GetAllComputerConfig merges it into what is sent to the engine.
        /// </summary>
        private Dictionary<ConfigEntry, string> _computerConfig = new Dictionary<ConfigEntry, string>();

        /// <summary>
        /// Request state of the product MSI, recorded in PlanPackageBegin and read by
        /// SetFeatureState for each PlanMsiFeature event, so the package-level plan must arrive
        /// before feature-level planning.
        /// </summary>
        private RequestState _packageRequestState;
        private readonly DomainHelper _domainHelper;
        private readonly LogFileManager _logFileManager;
        private readonly PrereqUtils _prereqUtils;
        /// <summary>
        /// Set in Run before Detect is started. Detect, plan and progress handlers compare event
        /// package ids against it to ignore every package except the product MSI for this OS
        /// bitness.
        /// </summary>
        private string _actualPackageId;
        /// <summary>
        /// Added to each per-package progress percentage. StartInstall sets it to 30 and
        /// StartCleanup to 50, and ApplyComplete adds 100. With ProgressMax 160, an install runs
        /// from 30 to 130 and a cleanup from 50 to 150.
        /// </summary>
        private int _progressOffset;
        /// <summary>
        /// Version of the related installed product reported during detection. GetInstallationMode,
        /// UpgradeKnownIssueMayHaveOccurred and the complete-uninstall check read it.
        /// </summary>
        private Version _upgradedVersion;
        /// <summary>
        /// Set when a major upgrade of an older installed version is detected.
        /// DetectPackageComplete then chooses the upgrade flow whatever the command line action
        /// was.
        /// </summary>
        private bool _upgradeMode;
        /// <summary>
        /// True when DetectBegin reports an installed bundle or any related bundle is found. Change
        /// and Repair are refused when it is false, meaning the product is present without a
        /// bundle.
        /// </summary>
        private bool _bundleDetected;
        /// <summary>
        /// True for Embedded or None display. The constructor then attaches no detect, progress or
        /// UI handlers, and Run detects and plans without a window.
        /// </summary>
        private bool _noUiMode;
        /// <summary>
        /// Features detected as installed locally, from both DetectMsiFeature and the related
        /// package's product query. Entries are added only once, and the accessors hand out copies.
        /// </summary>
        private List<string> _featuresCurrentlyPresent;
        /// <summary>
        /// True only after the user picks Change; Repair and Uninstall reset it. ApplyComplete
        /// reads it to decide whether configuration must be applied directly.
        /// </summary>
        private bool _isChange;
        private IntegrationMode _integrationMode;
        private InstallableComponentFactory _installableComponentFactory;
        private IPrerequisiteSetFactory _prerequisiteSetFactory;
        private BackgroundPrerequisitesCheck _backgroundPrerequisitesCheck;
        // If this installation will change (i.e. install) core certificate in Trusted People.
        private string _trustedCertHash;
        /// <summary>
        /// Secondary certificate hash from the invitation's external connection. It is set
        /// alongside _trustedCertHash and sent as TRUSTED_CERT_HASH_SECONDARY.
        /// </summary>
        private string _trustedCertHash_Ext;

        /// <summary>
        /// Each assignment rebuilds the component factory and the matching prerequisite set factory
        /// and pushes the mode to the component selection page. The factories stay null until the
        /// first assignment, so one of the flows must set IntegrationMode before any component or
        /// prerequisite lookup. The setter touches ViewModel, so it only works in UI mode.
        /// </summary>
        private IntegrationMode IntegrationMode
        {
            get
            {
                return _integrationMode;
            }

            set
            {
                _integrationMode = value;
                // A new factory means new component instances. FromInstallableComponent compares
                // components by reference, so components obtained from an earlier factory would no
                // longer map to feature names.
                _installableComponentFactory = new InstallableComponentFactory(_integrationMode);
                ViewModel.ComponentSelectionControl.IntegrationMode = _integrationMode;

                switch (_integrationMode)
                {
                    case ServicesInterfaces.IntegrationMode.ActiveDirectory:
                        _prerequisiteSetFactory = new ADPrerequisiteSetFactory(_installableComponentFactory, _domainHelper, false);
                        break;
                    case ServicesInterfaces.IntegrationMode.Database:
                        _prerequisiteSetFactory = new NonADPrerequisiteSetFactory();
                        break;
                    // Only ActiveDirectory and Database are accepted; any other value is logged
                    // and throws, leaving the factory already rebuilt but the prerequisite factory
                    // unchanged.
                    default:
                        string msg = string.Format("Unknown integration mode {0}", _integrationMode);
                        Logger.Error(msg);
                        throw new InvalidOperationException(msg);
                }
            }
        }

        private InstallableComponentFactory InstallableComponentFactory
        {
            get
            {
                return _installableComponentFactory;
            }
        }

        private IPrerequisiteSetFactory PrerequisiteSetFactory
        {
            get
            {
                return _prerequisiteSetFactory;
            }
        }

        /// <summary>
        /// Stores the engine wrapper, creates the helpers and subscribes to engine events. Detect,
        /// plan-feature, apply and progress handlers are attached only in UI mode, while
        /// PlanComplete and Shutdown are always attached because the silent path also plans and
        /// applies.
        /// </summary>
        public InstallerModel(BootstrapperApplication bootstrapApp)
        {
            _bootstrapApp = bootstrapApp;

            _logFileManager = new LogFileManager();
            _domainHelper = new DomainHelper();
            _prereqUtils = new PrereqUtils();

            _upgradedVersion = null;
            _upgradeMode = false;
            _bundleDetected = false;

            Logger.Trace("Display: {0}, action: {1}", _bootstrapApp.Command.Display, _bootstrapApp.Command.Action);
            // Uses the non-short-circuit | on two booleans, which gives the same result as ||.
            _noUiMode = _bootstrapApp.Command.Display == Display.Embedded | _bootstrapApp.Command.Display == Display.None;

            _featuresCurrentlyPresent = new List<string>();

            if (!_noUiMode)
            {
                _bootstrapApp.DetectBegin += BootstrapAppOnDetectBegin;
                _bootstrapApp.DetectMsiFeature += BootstrapAppOnDetectMsiFeature;
                _bootstrapApp.DetectPackageComplete += BootstrapAppOnDetectPackageComplete;
                _bootstrapApp.DetectRelatedMsiPackage += BootstrapAppOnDetectRelatedMsiPackage;
                _bootstrapApp.DetectRelatedBundle += BootstrapAppOnDetectRelatedBundle;
                _bootstrapApp.PlanMsiFeature += BootstrapAppOnPlanMsiFeature;
                _bootstrapApp.PlanPackageBegin += BootstrapAppOnPlanPackageBegin;
                _bootstrapApp.ApplyBegin += BootstrapAppOnApplyBegin;
                _bootstrapApp.ApplyComplete += BootstrapAppOnApplyComplete;
                _bootstrapApp.ExecuteMsiMessage += BootstrapAppOnExecuteMsiMessage;
                _bootstrapApp.ExecuteProgress += BootstrapAppOnExecuteProgress;
                _bootstrapApp.ResolveSource += BootstrapAppOnResolveSource;
            }

            _bootstrapApp.PlanComplete += BootstrapAppOnPlanComplete;
            _bootstrapApp.Shutdown += BootstrapAppOnShutdown;
        }

        /// <summary>
        /// When the cached local payload is missing but a download source is known, this tells the
        /// engine to download it. Otherwise the engine's default result is left unchanged.
        /// </summary>
        private void BootstrapAppOnResolveSource(object sender, ResolveSourceEventArgs e)
        {
            if (!File.Exists(e.LocalSource) && !string.IsNullOrEmpty(e.DownloadSource))
            {
                Logger.Trace("Resolve source again: {0}", e.DownloadSource);
                e.Result = Result.Download;
            }
        }

        /// <summary>
        /// Moves the wizard to the Executing page as soon as the engine starts applying.
        /// </summary>
        private void BootstrapAppOnApplyBegin(object sender, ApplyBeginEventArgs applyBeginEventArgs)
        {
            Logger.Trace("ApplyBegin, Result: {0}", applyBeginEventArgs.Result);
            ViewModel.State = States.Executing;
        }

        /// <summary>
        /// Only progress of the product MSI is shown. The value is the package percentage shifted
        /// by _progressOffset, so 40% during an install started at offset 30 shows 70 out of
        /// ProgressMax 160.
        /// </summary>
        private void BootstrapAppOnExecuteProgress(object sender, ExecuteProgressEventArgs args)
        {
            if (!args.PackageId.Equals(_actualPackageId))
            {
                return;
            }

            OnUiThread(() =>
                           {
                               ViewModel.InstallExecutingControl.Progress = _progressOffset + args.ProgressPercentage;
                           });
        }

        /// <summary>
        /// Only ActionStart messages produce status text. Every other message type is logged and
        /// leaves message null, so the UI is not touched.
        /// </summary>
        private void BootstrapAppOnExecuteMsiMessage(object sender, ExecuteMsiMessageEventArgs args)
        {
            Logger.Trace("MSI Message: {0}: {1}", args.MessageType, args.Message);
            string message = null;
            if (args.MessageType == Microsoft.Tools.WindowsInstallerXml.Bootstrapper.InstallMessage.ActionStart)
            {
                message = CleanupActionMessagesRegex.Replace(args.Message, string.Empty).Trim();

                // A message that is empty after the prefix is stripped gets no ellipsis and is
                // then skipped by the null-or-empty check below.
                if (message.Length > 0)
                {
                    message += "...";
                }
            }

            if (!string.IsNullOrEmpty(message))
            {
                OnUiThread(() =>
                               {
                                   ViewModel.InstallExecutingControl.StatusText = message;
                               });
            }
        }

        /// <summary>
        /// Reads the database type and connection string from the product config page; TryGetValue
        /// leaves them null when absent. It then delegates the decision, together with the
        /// integration and installation modes and the repair flag, to WebAdminNeededCheck.
        /// </summary>
        private WebConsoleAdminCredentialsStatus WebAdminNeeded()
        {
            IntegrationMode integrationMode = this.IntegrationMode;
            InstallationModes installationMode = GetInstallationMode();

            string currentDbType = null;
            string currentDbConnStr = null;
            Dictionary<ConfigEntry, string> productEntries = this.ViewModel.ProductConfigControl.GetConfig();
            productEntries.TryGetValue(ProductConfig.entry_DbType, out currentDbType);
            productEntries.TryGetValue(ProductConfig.entry_DbConnectionString, out currentDbConnStr);

            return WebAdminNeededCheck.WebAdminNeeded(
                integrationMode,
                installationMode,
                currentDbType,
                currentDbConnStr,
                Repairing);
        }

        /// <summary>
        /// Delegates to ElasticsearchConfigNeededCheck with the installation mode and copies of the
        /// selected and currently present feature lists.
        /// </summary>
        private ElasticsearchConfigStatus ElasticsearchConfigNeeded()
        {
            InstallationModes installationMode = GetInstallationMode();

            List<string> selectedFeatures = GetSelectedFeatures();
            List<string> featuresCurrentlyPresent = GetFeaturesCurrentlyPresent();

            return ElasticsearchConfigNeededCheck.ElasticsearchConfigNeeded(
                installationMode,
                selectedFeatures,
                featuresCurrentlyPresent);
        }

        /// <summary>
        /// Any version below 2.7.0 counts as Upgrade26OrSooner. For example, 2.6.x gives Upgrade26OrSooner
        /// and 2.7.0 gives Upgrade27OrLater. Upgrading is checked first, so it wins over the other actions.
        /// </summary>
        private InstallationModes GetInstallationMode()
        {
            // Repairing has no branch of its own, so a repair falls through to Install.
            if (Upgrading)
            {
                if (_upgradedVersion < new Version(2, 7, 0))
                {
                    return InstallationModes.Upgrade26OrSooner;
                }
                else
                {
                    return InstallationModes.Upgrade27OrLater;
                }
            }
            else if (Changing)
            {
                return InstallationModes.Modify;
            }
            else if (Uninstalling)
            {
                return InstallationModes.Uninstall;
            }
            else
            {
                return InstallationModes.Install;
            }
        }

        /// <summary>
        /// Builds the full computer config sent to the engine. A fresh install takes the
        /// integration mode page's values; other actions send only the current mode. Next come the
        /// integration entries, from _computerConfig when installing or when it was already filled,
        /// otherwise from the config file. Union removes only pairs equal in both key and value, so
        /// a key in both sources with different values would make ToDictionary throw; this is why
        /// GetEntriesFromComputerConfig drops the integration mode key.
        /// </summary>
        private Dictionary<ConfigEntry, string> GetAllComputerConfig()
        {
            var installConfig = Installing
                ? this.ViewModel.IntegrationModeControl.GetConfig()
                : new Dictionary<ConfigEntry, string>
                {
                    { ComputerConfig.entry_Integration_Mode, IntegrationMode.GetStringValue() }
                };

            Dictionary<ConfigEntry, string> entriesFromCfgFile;
            if (Installing || _computerConfig.Count > 0)
            {
                entriesFromCfgFile = _computerConfig;
            }
            else
            {
                entriesFromCfgFile = GetEntriesFromComputerConfig();
            }

            return installConfig.Union(entriesFromCfgFile).ToDictionary(k => k.Key, v => v.Value);
        }

        /// <summary>
        /// Was ALRILIX a version before kernel parameters dependency fix introduced in 3.0.69.
        /// </summary>
        private bool UpgradeKnownIssueMayHaveOccurred()
        {
            // Returns false unless upgrading from a version below 3.0.69.0. In that case the
            // answer is whether kernel32 exports GetTempPath2W, and a failed check counts as true.
            if (!Upgrading || _upgradedVersion >= new Version(3, 0, 69, 0))
            {
                return false;
            }

            try
            {
                return SystemAPIChecker.CheckAPI("kernel32.dll", "GetTempPath2W");
            }
            catch (Exception ex)
            {
                Logger.Warn(ex, "Unable to check GetTempPath2 Kernel32 API presence. Assuming true.");
                return true;
            }
        }

        /// <summary>
        /// Handles the end of apply. On a successful Change where the component selection is
        /// unchanged, no config MSI ran, so product, web admin, computer and Elasticsearch config
        /// are applied directly. After that it copies logs, reports errors or a restart, runs the
        /// components' post-install tasks and the Elasticsearch postrequisites and moves to the
        /// completion page.
        /// </summary>
        private void BootstrapAppOnApplyComplete(object sender, ApplyCompleteEventArgs args)
        {
            // Each direct configuration step records its own failure flag instead of throwing, so
            // one failing step does not stop the others; any set flag sends the run to the error
            // page below.
            bool productConfigErrorDetected = false;
            bool webAdminConfigErrorDetected = false;
            bool computerConfigErrorDetected = false;
            bool elasticsearchConfigErrorDetected = false;
            // Direct configuration is attempted only when apply succeeded (status 0); a failed
            // apply skips it and goes straight to error reporting.
            if (args.Status == 0)
            {
                // With Change and an unchanged component selection, the config MSIs did not run,
                // so the product, web admin, computer and Elasticsearch settings are applied here
                // from the wizard pages.
                if (_isChange && this.ViewModel.ComponentSelectionControl.SelectedSameAsInitial())
                {
                    Logger.Trace("MSI did not run (no component selection was changed) - handling product and computer config directly");

                    // The selection equals the initial one in this branch, so it matches the
                    // currently present features.
                    List<string> selectedFeatures = GetSelectedFeatures();

                    // Do directly through C# what ProductConfigBootstrapper.msi would have done.
                    try
                    {
                        ProductConfigBootstrapper.ApplyConfigToProduct(
                            this.ViewModel.ProductConfigControl.GetConfig(),
                            selectedFeatures,
                            _featuresCurrentlyPresent,
                            GetInstallFolder(),
                            GetInstallationMode(),
                            IntegrationMode,
                            System.Security.Principal.WindowsIdentity.GetCurrent().Name,
                            this.IntegrationMode);
                    }
                    catch (Exception ex)
                    {
                        Logger.Error(ex, "Error while directly handling product config (because MSI did not run).");
                        productConfigErrorDetected = true;
                    }

                    // Do directly through C# what WebAdminConfigBootstrapper.msi would have done.
                    try
                    {
                        WebAdminConfigBootstrapper.ApplyConfigToProduct(
                            this.ViewModel.WebAdminConfigControl.GetConfig(),
                            selectedFeatures,
                            _featuresCurrentlyPresent,
                            WELVALIAConstants.WebAdminConfigFile,
                            GetInstallationMode(),
                            IntegrationMode,
                            System.Security.Principal.WindowsIdentity.GetCurrent().Name);
                    }
                    catch (Exception ex)
                    {
                        Logger.Error(ex, "Error while directly handling webadmin config (because MSI did not run).");
                        webAdminConfigErrorDetected = true;
                    }

                    // Do directly through C# what ComputerConfigBootstrapper.msi would have done.
                    try
                    {
                        ComputerConfigBootstrapper.ApplyConfigToComputer(
                            GetAllComputerConfig(),
                            WELVALIAConstants.ComputerConfigFile,
                            GetFeaturesCurrentlyPresent().Contains("Core_Service"),
                            IntegrationMode,
                            System.Security.Principal.WindowsIdentity.GetCurrent().Name);
                    }
                    catch (Exception ex)
                    {
                        Logger.Error(ex, "Error while directly handling computer config (because MSI did not run).");
                        computerConfigErrorDetected = true;
                    }

                    // Manually run install command for Elasticsearch if there was no change related to Core
                    elasticsearchConfigErrorDetected = !UpdateElasticsearchSettings(selectedFeatures);
                }
                else if (_isChange)
                {
                    // Manually run install command for Elasticsearch if there was no change related to Core
                    var selectedFeatures = GetSelectedFeatures();
                    // Change with a changed selection: the config MSIs ran, but Elasticsearch
                    // settings still go through the direct path.
                    elasticsearchConfigErrorDetected = !UpdateElasticsearchSettings(selectedFeatures);
                }
            }

            Logger.Trace("ApplyComplete, Restart: {0}, Result: {1}, Status: {2}", args.Restart, args.Result, args.Status);

            // Logs are copied to the logs directory unless the product's logging is being removed;
            // see PreserveLogs.
            if (PreserveLogs)
            {
                LogsCopying.CopyAlrilixInstallationLogsToLogsDirectory();
            }

            // Moves the progress base past the finished package, for example from 30 to 130.
            _progressOffset += 100;

            // On any failure this shows the error page and returns, so the restart handling,
            // post-install tasks and Elasticsearch postrequisites below run only after a
            // successful apply.
            if (args.Status < 0 | productConfigErrorDetected | webAdminConfigErrorDetected | computerConfigErrorDetected | elasticsearchConfigErrorDetected)
            {
                // If system is locked, there may be only one instance of setup running using RunOnce Windows functionality.
                DisplayInstallationError(args.Status == unchecked((int)0x8007015E), UpgradeKnownIssueMayHaveOccurred());
                return;
            }

            // RestartInitiated shuts the dispatcher down, RestartRequired only marks the
            // completion page, and no restart needs nothing.
            switch (args.Restart)
            {
                case ApplyRestart.RestartInitiated:
                    QuitInstaller();
                    break;
                case ApplyRestart.RestartRequired:
                    ViewModel.InstallCompleteControl.RebootRequired = true;
                    break;
                case ApplyRestart.None:
                    break;
            }

            // Post-install tasks of the installed web app and AD FS components register the IIS
            // filter and the AD FS adapter; they run once the packages are in place, so only after
            // an install, change, repair or upgrade (not after an uninstall or a cancelled install's
            // cleanup).
            if (Installing || Changing || Repairing || Upgrading)
            {
                // A repair keeps the installed features, so it uses the detected list; the other
                // actions use the wizard selection, which is what is installed after apply.
                var installedFeatures = Repairing ? GetFeaturesCurrentlyPresent() : GetSelectedFeatures();
                // Only components implementing IPostInstallComponent contribute tasks. Tasks run
                // one after another on this thread, and their outcome is only logged, so a failed
                // task does not change the completion page.
                foreach (var task in ComponentUtil.FeaturesToComponents(InstallableComponentFactory, installedFeatures)
                             .OfType<IPostInstallComponent>()
                             .SelectMany(component => component.GetPostInstallTasks(false)))
                {
                    task.Execute();
                    Logger.Trace("Post-install task '{0}': {1} {2}", task.Title, task.Outcome, task.AllMessages);
                }
            }

            // Reads the Elasticsearch values left in the computer config file. The info
            // postrequisite runs only when all three are non-blank, and external access counts as
            // on only for the exact value "1".
            if (!Uninstalling)
            {
                AppConfig action = new AppConfig(WELVALIAConstants.ComputerConfigFile, true);
                string existingHashToTrust = action.GetOrNull("ElasticsearchCertificateHash");
                string existingElasticsearchUser = action.GetOrNull("ElasticsearchUserName");
                string existingElasticsearchExternalAccess = action.GetOrNull("ElasticsearchExternalAccess");

                if (!string.IsNullOrWhiteSpace(existingHashToTrust) &&
                    !string.IsNullOrWhiteSpace(existingElasticsearchUser) &&
                    !string.IsNullOrWhiteSpace(existingElasticsearchExternalAccess))
                {
                    var elasticsearchPostreq = PostrequisiteFactory.Get<ElasticsearchInfoPostreq>();
                    elasticsearchPostreq.IntegrationMode = IntegrationMode;
                    elasticsearchPostreq.SetElasticsearchCertificateHash(existingHashToTrust);
                    elasticsearchPostreq.SetElasticsearchUserName(existingElasticsearchUser);
                    elasticsearchPostreq.ElasticsearchExternalAccess = existingElasticsearchExternalAccess == "1";
                    elasticsearchPostreq.Execute();
                }
            }

            // Elasticsearch config was deleted by the user. We don't allow automatic despite the fact the repair mode state with Elasticsearch deserves further discussion.
            // If repair mode detects that Elasticsearch feature was installed & there is no original config, it shows a warning
            if (
                Repairing
                && GetFeaturesCurrentlyPresent().Contains("Reports_Elasticsearch")
                && !File.Exists(Path.Combine(Path.Combine(GetInstallFolder(), "elasticsearch"), "config\\elasticsearch_original.yml"))
                )
            {
                Logger.Error("Elasticsearch config files were deleted. This state cannot be automatically repaired. You need to reinstall Elasticsearch component manually.");
                var elasticsearchRepairPostreq = PostrequisiteFactory.Get<ElasticsearchRepairPostreq>();
                // Replaces the completion page's postrequisites, so any collection set earlier by
                // StartInstall is dropped in favour of the repair warning.
                this.ViewModel.InstallCompleteControl.Postrequisites = new ObservableCollection<PrerequisiteVM>
                {
                    new PrerequisiteVM(elasticsearchRepairPostreq)
                };
                elasticsearchRepairPostreq.Execute();
            }

            // Runs synchronously on the UI thread because this handler may be called from the
            // engine's thread.
            OnUiThread(() =>
                           {
                               ViewModel.InstallCompleteControl.CanExportLogs = _logFileManager.CanExportLogFiles;
                               ViewModel.State = States.ExecuteComplete;
                           });
        }

        /// <summary>
        /// Applies the Elasticsearch page config only when a non-blank user name was entered, and
        /// then marks a reboot as required. It returns true when there is nothing to do and false
        /// only when the update throws.
        /// </summary>
        private bool UpdateElasticsearchSettings(List<string> selectedFeatures)
        {
            try
            {
                var esConfig = this.ViewModel.ElasticsearchConfigControl.GetConfig();
                string userName;
                if (esConfig.TryGetValue(ElasticsearchConfig.entry_Elasticsearch_User_Name, out userName) && !string.IsNullOrWhiteSpace(userName))
                    // Do directly through C# what ElasticsearchConfigBootstrapper.msi would have done.
                {
                    ElasticsearchConfigBootstrapper.UpdateElasticsearchAndApplyConfigToProduct(
                        esConfig,
                        selectedFeatures,
                        _featuresCurrentlyPresent,
                        WELVALIAConstants.ComputerConfigFile,
                        GetInstallationMode(),
                        IntegrationMode,
                        System.Security.Principal.WindowsIdentity.GetCurrent().Name,
                        Path.Combine(GetInstallFolder(), "elasticsearch"));
                    ViewModel.InstallCompleteControl.RebootRequired = true;
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Error while directly handling Elasticsearch config (because MSI did not run).");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Blanks the five one-time Elasticsearch values in the given config and saves it. After
        /// this, the three-value check in ApplyComplete finds blanks and skips the info
        /// postrequisite.
        /// </summary>
        public static void DeleteElasticsearchOneTimeValues(AppConfig appConfig)
        {
            appConfig.Set("ElasticsearchAddress", string.Empty);
            appConfig.Set("ElasticsearchUserPassword", string.Empty);
            appConfig.Set("ElasticsearchCertificateHash", string.Empty);
            appConfig.Set("ElasticsearchUserName", string.Empty);
            appConfig.Set("ElasticsearchExternalAccess", string.Empty);
            appConfig.Save();
        }

        /// <summary>
        /// Sets the optional reboot-not-done and known-upgrade-issue notes, marks the run as
        /// failed, enables log export if possible and opens the completion page. The flags are only
        /// ever set to true here, never cleared.
        /// </summary>
        private void DisplayInstallationError(bool rebootNotDone = false, bool upgradeKnownIssueMayHaveOccurred = false)
        {
            if (rebootNotDone)
            {
                ViewModel.InstallCompleteControl.PrevRebootNotDone = true;
            }

            if (upgradeKnownIssueMayHaveOccurred)
            {
                ViewModel.InstallCompleteControl.UpgradeKnownIssueMayHaveOccurred = true;
            }

            ViewModel.InstallCompleteControl.InstallationFailed = true;
            ViewModel.InstallCompleteControl.CanExportLogs = _logFileManager.CanExportLogFiles;
            ViewModel.State = States.ExecuteComplete;
        }

        /// <summary>
        /// Plan success starts Apply with the main window as parent (IntPtr.Zero when silent). A
        /// plan failure shows the error page in UI mode and does nothing in silent mode.
        /// </summary>
        private void BootstrapAppOnPlanComplete(object sender, PlanCompleteEventArgs args)
        {
            Logger.Trace("PlanComplete, Status: {0}", args.Status);

            if (args.Status == 0)
            {
                this._bootstrapApp.Engine.Apply(_mainWindowHandle);
            }
            else
            {
                if (!_noUiMode)
                {
                    DisplayInstallationError();
                }
            }
        }

        /// <summary>
        /// In UI mode logs are copied once more at engine shutdown under the same PreserveLogs rule
        /// as after apply.
        /// </summary>
        private void BootstrapAppOnShutdown(object sender, ShutdownEventArgs args)
        {
            Logger.Trace("Shutdown, Result: {0}", args.Result);

            if (!_noUiMode && PreserveLogs)
            {
                LogsCopying.CopyAlrilixInstallationLogsToLogsDirectory();
            }
        }

        /// <summary>
        /// This and the following action properties all read the executing page's InstallerAction,
        /// so they need ViewModel and are only valid in UI mode.
        /// </summary>
        private bool Installing
        {
            get
            {
                return ViewModel.InstallExecutingControl.InstallerAction == InstallExecutingControlVM.Action.Installing;
            }
        }

        private bool Changing
        {
            get
            {
                return ViewModel.InstallExecutingControl.InstallerAction == InstallExecutingControlVM.Action.Changing;
            }
        }

        private bool Repairing
        {
            get
            {
                return ViewModel.InstallExecutingControl.InstallerAction == InstallExecutingControlVM.Action.Repairing;
            }
        }

        private bool Uninstalling
        {
            get
            {
                return ViewModel.InstallExecutingControl.InstallerAction == InstallExecutingControlVM.Action.Uninstalling;
            }
        }

        /// <summary>
        /// Distinguishes an uninstall chosen from the Modify flow from one launched as an
        /// uninstall. Back and next navigation return to mode selection only in the first case.
        /// </summary>
        private bool UninstallingViaModify
        {
            get
            {
                return Uninstalling & ViewModel.UiFlowMode == InstallerFlowMode.Modify;
            }
        }

        private bool Upgrading
        {
            get
            {
                return ViewModel.InstallExecutingControl.InstallerAction == InstallExecutingControlVM.Action.Upgrading;
            }
        }

        /// <summary>
        /// The user's choice on the additional config page to also clean Authentication Server
        /// data; sent as AUTHENTICATION_SERVER_CLEAN_DATA.
        /// </summary>
        private bool UninstallingCoreCompletely
        {
            get { return ViewModel.AdditionalConfigControl.Complete_Uninstall; }
        }

        // Whether MSI sets BootstrapperUsed to 1
        private bool PreserveLogs
        {
            // Outside an uninstall this is always true. During an uninstall every present feature
            // counts as being removed, so it is true only when Core_Service is installed and
            // complete removal was not chosen.
            get { return !Uninstalling || (UninstallingFeature("Core_Service") && !UninstallingCoreCompletely); }
        }

        /// <summary>
        /// Builds the full list of features being uninstalled each time and checks it for one name.
        /// </summary>
        private bool UninstallingFeature(string feature)
        {
            var featuresBeingUninstalled = GetFeaturesBeingUninstalled();
            return featuresBeingUninstalled.Contains(feature);
        }

        /// <summary>
        /// True only during Change when the feature flips state. For example, Core_Service present
        /// but unselected gives true, present and selected gives false, and any call outside Change
        /// gives false.
        /// </summary>
        private bool ChangingFeature(string feature)
        {
            var selectedFeatures = GetSelectedFeatures();
            int iFeatureCurrentlyPresent = _featuresCurrentlyPresent.IndexOf(feature);
            bool present = iFeatureCurrentlyPresent != -1;
            bool notPresent = iFeatureCurrentlyPresent == -1;
            int iSelected = selectedFeatures.IndexOf(feature);
            bool selected = iSelected != -1;
            bool notSelected = iSelected == -1;

            if (Changing && present && notSelected)
            {
                return true;
            }

            if (Changing && notPresent && selected)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Starts the install flow at the license page. The page list fixes which steps the wizard
        /// shows for a new install, including deployment type and startup checks.
        /// </summary>
        private void SetInstallAction(object sender, EventArgs eventArgs)
        {
            Logger.Trace("Setting install action");
            ViewModel.UiFlowMode = InstallerFlowMode.Install;
            ViewModel.InstallExecutingControl.InstallerAction = InstallExecutingControlVM.Action.Installing;
            ViewModel.InstallCompleteControl.Mode = "Installation";
            ViewModel.State = States.DisplayLicense;
            ViewModel.StateList = new ObservableCollection<MainWindowVM.StateListItem>()
            {
                new MainWindowVM.StateListItem(States.DisplayLicense, "Review Terms of Use"),
                new MainWindowVM.StateListItem(States.IntegrationMode, "Deployment Type"),
                new MainWindowVM.StateListItem(States.StartupChecks, "Perform startup checks"),
                new MainWindowVM.StateListItem(States.SelectComponents, "Select components"),
                new MainWindowVM.StateListItem(States.IntegrationConfig, "Authentication Server access"),
                new MainWindowVM.StateListItem(States.ProductConfig, "Advanced configuration"),
                new MainWindowVM.StateListItem(States.WebAdminConfig, "Web Admin configuration"),
                new MainWindowVM.StateListItem(States.ElasticsearchConfig, "Reporting Engine configuration"),
                new MainWindowVM.StateListItem(States.ComponentChecks, "Check prerequisites"),
                new MainWindowVM.StateListItem(States.Executing, "Install"),
                new MainWindowVM.StateListItem(States.ExecuteComplete, "Complete"),
            };
        }

        /// <summary>
        /// Upgrade skips component selection and integration setup. The integration mode is read
        /// from the existing computer config so the factories match the installed product.
        /// </summary>
        private void SetUpgradeAction(object sender, EventArgs eventArgs)
        {
            Logger.Trace("Setting upgrade action");
            ViewModel.UiFlowMode = InstallerFlowMode.Upgrade;
            ViewModel.InstallExecutingControl.InstallerAction = InstallExecutingControlVM.Action.Upgrading;
            ViewModel.InstallCompleteControl.Mode = "Upgrade";
            ViewModel.State = States.DisplayLicense;
            ViewModel.StateList = new ObservableCollection<MainWindowVM.StateListItem>()
            {
                new MainWindowVM.StateListItem(States.DisplayLicense, "Review Terms of Use"),
                new MainWindowVM.StateListItem(States.ProductConfig, "Advanced configuration"),
                new MainWindowVM.StateListItem(States.WebAdminConfig, "Web Admin configuration"),
                new MainWindowVM.StateListItem(States.ComponentChecks, "Check prerequisites"),
                new MainWindowVM.StateListItem(States.Executing, "Upgrade"),
                new MainWindowVM.StateListItem(States.ExecuteComplete, "Complete"),
            };
            GetInegrationModeFromComputerConfig(true);
        }

        /// <summary>
        /// Uninstall sets no page itself. It reads the integration mode first because
        /// RequestComponentChecks uses the factories and then chooses the next page.
        /// </summary>
        private void SetUninstallAction(object sender, EventArgs eventArgs)
        {
            Logger.Trace("Setting uninstall action");
            ViewModel.UiFlowMode = InstallerFlowMode.Uninstall;
            ViewModel.InstallExecutingControl.InstallerAction = InstallExecutingControlVM.Action.Uninstalling;
            ViewModel.InstallCompleteControl.Mode = "Uninstallation";

            ViewModel.StateList = new ObservableCollection<MainWindowVM.StateListItem>()
            {
                new MainWindowVM.StateListItem(States.ComponentChecks, "Check prerequisites"),
                new MainWindowVM.StateListItem(States.AdditionalConfig, "Additional configuration"),
                new MainWindowVM.StateListItem(States.CanUninstall, "Confirm removal"),
                new MainWindowVM.StateListItem(States.Executing, "Uninstall"),
                new MainWindowVM.StateListItem(States.ExecuteComplete, "Complete"),
            };
            GetInegrationModeFromComputerConfig(false);

            RequestComponentChecks(sender, eventArgs);
        }

        /// <summary>
        /// Any failure, whether a missing file, a missing key or an unparseable value, falls back
        /// to ActiveDirectory. Assigning the property rebuilds the factories in either case.
        /// </summary>
        private void GetInegrationModeFromComputerConfig(bool fallbackToADMode)
        {
            try
            {
                var entries = ComputerConfig.GetConfigForComputer(WELVALIAConstants.ComputerConfigFile);
                IntegrationMode = entries[ComputerConfig.entry_Integration_Mode].GetEnumFromStringValue<IntegrationMode>();
            }
            catch (Exception)
            {
                IntegrationMode = ServicesInterfaces.IntegrationMode.ActiveDirectory;
            }
        }

        /// <summary>
        /// Returns the stored computer config without the integration mode entry, so it can be
        /// merged with a dictionary that already carries that key.
        /// </summary>
        private Dictionary<ConfigEntry, string> GetEntriesFromComputerConfig()
        {
            return ComputerConfig.GetConfigForComputer(WELVALIAConstants.ComputerConfigFile)
                .Where(e => e.Key != ComputerConfig.entry_Integration_Mode)
                .ToDictionary(k => k.Key, v => v.Value);
        }

        /// <summary>
        /// Opens the change/repair/remove mode selection page and reads the integration mode from
        /// the installed config.
        /// </summary>
        private void SetInstallModeAction(object sender, EventArgs eventArgs)
        {
            Logger.Trace("Setting change/repair/remove action");
            ViewModel.UiFlowMode = InstallerFlowMode.Modify;
            ViewModel.InstallCompleteControl.Mode = "Change/Repair/Remove";
            ViewModel.State = States.InstallModeSelection;
            ViewModel.StateList = new ObservableCollection<MainWindowVM.StateListItem>()
            {
                new MainWindowVM.StateListItem(States.InstallModeSelection, "Select installation mode"),
                new MainWindowVM.StateListItem(States.SelectComponents, "Select components"),
                new MainWindowVM.StateListItem(States.ProductConfig, "Advanced configuration"),
                new MainWindowVM.StateListItem(States.WebAdminConfig, "Web Admin configuration"),
                new MainWindowVM.StateListItem(States.ElasticsearchConfig, "Reporting Engine configuration"),
                new MainWindowVM.StateListItem(States.ComponentChecks, "Check prerequisites"),
                new MainWindowVM.StateListItem(States.AdditionalConfig, "Additional configuration"),
                new MainWindowVM.StateListItem(States.InstallModeSelectionConfirm, "Confirm installation mode"),
                new MainWindowVM.StateListItem(States.Executing, "Change/Repair/Remove"),
                new MainWindowVM.StateListItem(States.ExecuteComplete, "Complete"),
            };
            GetInegrationModeFromComputerConfig(false);
        }

        /// <summary>
        /// Records whether the engine already sees this bundle as installed; DetectRelatedBundle
        /// can also set the flag later.
        /// </summary>
        private void BootstrapAppOnDetectBegin(object sender, DetectBeginEventArgs e)
        {
            Logger.Trace("DetectBegin, Installed: {0}, PackageCount: {1}, Result: {2}", e.Installed, e.PackageCount, e.Result);
            _bundleDetected = (e.Installed);
        }

        /// <summary>
        /// Only features of the product MSI that are installed locally count. A feature reported
        /// twice is logged and not added again.
        /// </summary>
        private void BootstrapAppOnDetectMsiFeature(object sender, DetectMsiFeatureEventArgs e)
        {
            if (!e.PackageId.Equals(_actualPackageId))
            {
                return;
            }

            Logger.Trace("DetectMsiFeature, PackageId: {0}, FeatureId: {1}, Result: {2}, State: {3}", e.PackageId, e.FeatureId, e.Result, e.State);
            if (e.State == FeatureState.Local)
            {
                Logger.Trace("DetectMsiFeature - Migrating feature {0}", e.FeatureId);
                if (!_featuresCurrentlyPresent.Contains(e.FeatureId))
                {
                    _featuresCurrentlyPresent.Add(e.FeatureId);
                }
                else
                {
                    Logger.Warn("DetectMsiFeature - feature {0} already marked for migration", e.FeatureId);
                }
            }
        }

        /// <summary>
        /// Chooses the wizard flow once the product MSI is detected. A problem already flagged by
        /// DetectRelatedMsiPackage (cloud install, downgrade, too old) leaves the completion page
        /// showing, and upgrade mode wins over the command action. Both flags must therefore be set
        /// before this event. Otherwise Uninstall, Modify and Repair map to their flows, and any
        /// other action picks modify or install by whether the package is present.
        /// </summary>
        private void BootstrapAppOnDetectPackageComplete(object sender, DetectPackageCompleteEventArgs args)
        {
            Logger.Trace("DetectPackageComplete, PackageId: {0}, State: {1}, Status: {2}", args.PackageId, args.State, args.Status);
            if (!args.PackageId.Equals(_actualPackageId))
            {
                // Ignore items other than our installer
                return;
            }

            if (ViewModel.InstallCompleteControl.InstallerProblemDetected)
            {
                return;
            }

            if (_upgradeMode)
            {
                SetUpgradeAction(sender, args);
                return;
            }
            switch (_bootstrapApp.Command.Action)
            {
                case LaunchAction.Uninstall:
                    SetUninstallAction(sender, args);
                    break;
                case LaunchAction.Modify:
                case LaunchAction.Repair:
                    SetInstallModeAction(sender, args);
                    break;

                default:
                    if (args.State == PackageState.Present)
                    {
                        SetInstallModeAction(sender, args);
                    }
                    else
                    {
                        SetInstallAction(sender, args);
                    }
                    break;
            }
        }

        /// <summary>
        /// Asks Windows Installer for the related product by product code and adds its locally
        /// installed features. When that product reports not installed, nothing is added and only a
        /// warning is logged.
        /// </summary>
        private void DetectMsiFeatures(DetectRelatedMsiPackageEventArgs e)
        {
            var instance = new Microsoft.Deployment.WindowsInstaller.ProductInstallation(e.ProductCode);
            if (instance.IsInstalled)
            {
                foreach (var feature in instance.Features)
                {
                    if (feature.State == InstallState.Local)
                    {
                        Logger.Trace("DetectRelatedMsiPackage - Migrating feature {0}", feature.FeatureName);
                        if (!_featuresCurrentlyPresent.Contains(feature.FeatureName))
                        {
                            _featuresCurrentlyPresent.Add(feature.FeatureName);
                        }
                        else
                        {
                            Logger.Warn("DetectRelatedMsiPackage - feature {0} already marked for migration", feature.FeatureName);
                        }
                    }
                }
            }
            else
            {
                Logger.Warn("DetectRelatedMsiPackage - Migrating Package {0}, which is not installed", e.PackageId);
            }
        }

        /// <summary>
        /// Checks the related product before filtering by package id, so any related product
        /// without a Core_Service feature stops the wizard with the cloud notice. For the product
        /// MSI it then compares versions. For example, running 3.1 against an installed 3.2 is a
        /// downgrade, and against 2.4 it is too old; when both apply, the second message overwrites
        /// the first.
        /// </summary>
        private void BootstrapAppOnDetectRelatedMsiPackage(object sender, DetectRelatedMsiPackageEventArgs e)
        {
            Logger.Trace("Detected existing related package {0} (product: {1}) at version {2}, which will be {3}", e.PackageId, e.ProductCode, e.Version, e.Operation);
            var hasCore = new ProductInstallation(e.ProductCode).Features
                              .Any(f => f.FeatureName == "Core_Service");
            if (!hasCore)
            {
                Logger.Trace("Cloud installation detected ({0})", e.Version);
                ViewModel.InstallCompleteControl.InstallerProblemDetected = true;
                ViewModel.InstallCompleteControl.Title = "Cloud installation detected";
                ViewModel.InstallCompleteControl.ProblemDescription = "Cloud installation of SOLVEREN Secure Authentication was detected. If you want to install on-prem version, go to \"Control panel\" > \"Add/Remove Programs\" and uninstall it before running the setup again.";
                ViewModel.InstallCompleteControl.CanExportLogs = _logFileManager.CanExportLogFiles;
                ViewModel.State = States.ExecuteComplete;
                return;
            }

            if (!e.PackageId.Equals(_actualPackageId))
            {
                // Ignore items other than our installer
                return;
            }

            _upgradedVersion = e.Version;
            var currentVersion = Assembly.GetExecutingAssembly().GetName().Version;
            var olderVersionDetected = currentVersion < _upgradedVersion;
            var tooOlderVersionDetected = _upgradedVersion < new Version(2, 5, 0);
            if (olderVersionDetected)
            {
                Logger.Trace("Downgrade detected ({0}->{1})", currentVersion, e.Version);
                ViewModel.InstallCompleteControl.InstallerProblemDetected = true;
                ViewModel.InstallCompleteControl.Title = "Different version detected";
                ViewModel.InstallCompleteControl.ProblemDescription = "A newer version of SOLVEREN Secure Authentication was detected. If you want to install this version, go to \"Control panel\" > \"Add/Remove Programs\" and uninstall it before running the setup again.";
            }
            if (tooOlderVersionDetected)
            {
                Logger.Trace("Upgrade from {0} detected", e.Version);
                ViewModel.InstallCompleteControl.InstallerProblemDetected = true;
                ViewModel.InstallCompleteControl.Title = "Different version detected";
                ViewModel.InstallCompleteControl.ProblemDescription = "Upgrade functionality is available for SOLVEREN Secure Authentication 2.5 or later. Go to \"Control Panel\" > \"Add/Remove Programs\" and uninstall the old version before running the setup again.";
            }
            if (olderVersionDetected | tooOlderVersionDetected)
            {
                ViewModel.InstallCompleteControl.CanExportLogs = _logFileManager.CanExportLogFiles;
                ViewModel.State = States.ExecuteComplete;
            }

            // Upgrade mode and feature migration are set even when a problem page was just shown;
            // DetectPackageComplete then returns early because of the problem flag, so no upgrade
            // flow starts.
            if (e.Operation == RelatedOperation.MajorUpgrade && e.Version < currentVersion)
            {
                _upgradeMode = true;
                DetectMsiFeatures(e);
            }
        }

        /// <summary>
        /// Any related bundle marks the product as bundle-installed, which allows Change and Repair
        /// later.
        /// </summary>
        private void BootstrapAppOnDetectRelatedBundle(object sender, DetectRelatedBundleEventArgs e)
        {
            Logger.Trace("DetectRelatedBundle, ProductCode: {0}, Operation: {1}, Version: {2}, RelationType: {3}", e.ProductCode, e.Operation, e.Version, e.RelationType);

            _bundleDetected = true;
        }

        /// <summary>
        /// Maps the package request to each feature. Present installs checked features and removes
        /// the rest, and Absent removes all. Repair keeps present features local and leaves other
        /// features at the engine's default. Any other request leaves the state untouched.
        /// </summary>
        private void SetFeatureState(bool isChecked, PlanMsiFeatureEventArgs e)
        {
            switch (_packageRequestState)
            {
                case RequestState.Present:
                    e.State = isChecked ? FeatureState.Local : FeatureState.Absent;
                    break;
                case RequestState.Absent:
                    e.State = FeatureState.Absent;
                    break;
                case RequestState.Repair:
                    // In case we're modifying, we need to treat it as a change - so base the action on the current state
                    if (_featuresCurrentlyPresent.Contains(e.FeatureId))
                    {
                        e.State = FeatureState.Local;
                    } // default, which is Advertised for unknown features, will remain for features not currently installed
                    break;
                default:
                    Logger.Trace("SetFeatureState: Skipping {0} ({1})", e.FeatureId, _packageRequestState);
                    break;
            }
        }

        /// <summary>
        /// Features of packages other than the product MSI keep the engine's planned state.
        /// </summary>
        private void BootstrapAppOnPlanMsiFeature(object sender, PlanMsiFeatureEventArgs e)
        {
            if (!e.PackageId.Equals(_actualPackageId))
            {
                return;
            }

            Logger.Trace("PlanMsiFeature, PackageId: {0}, FeatureId: {1}, Result: {2}, State: {3}", e.PackageId, e.FeatureId, e.Result, e.State);
            SetFeatureState(ViewModel.ComponentSelectionControl.SelectedComponents.Contains(e.FeatureId), e);
        }

        /// <summary>
        /// A planned repair of the .NET package is turned into no action. For the product MSI only
        /// the request state is recorded, for use by SetFeatureState.
        /// </summary>
        private void BootstrapAppOnPlanPackageBegin(object sender, PlanPackageBeginEventArgs e)
        {
            Logger.Trace("PlanPackageBegin, PackageId: {0}, Result: {1}, State: {2}", e.PackageId, e.Result, e.State);

            if (e.PackageId.Equals(PackageIdNetFx))
            {
                Logger.Trace("Detected .NET framework, State {0}", e.State);
                if (e.State == RequestState.Repair)
                {
                    e.State = RequestState.None;
                }

                return;
            }

            if (!e.PackageId.Equals(_actualPackageId))
            {
                // Ignore items other than our installer
                return;
            }

            _packageRequestState = e.State;
        }

        /// <summary>
        /// Upgrading plans as an install and cleanup plans as an uninstall. Any unlisted action is
        /// logged and gives Unknown, which StartInstall would still pass to Plan.
        /// </summary>
        private static LaunchAction FromInstallerAction(InstallExecutingControlVM.Action installerAction)
        {
            switch (installerAction)
            {
                case InstallExecutingControlVM.Action.Installing:
                case InstallExecutingControlVM.Action.Upgrading:
                    return LaunchAction.Install;
                case InstallExecutingControlVM.Action.Changing:
                    return LaunchAction.Modify;
                case InstallExecutingControlVM.Action.Repairing:
                    return LaunchAction.Repair;
                case InstallExecutingControlVM.Action.Uninstalling:
                case InstallExecutingControlVM.Action.CleaningUp:
                    return LaunchAction.Uninstall;
                default:
                    Logger.Error("Unknonwn installer action {0}", installerAction);
                    return LaunchAction.Unknown;

            }
        }

        private void OnRequestStartInstall(object sender, EventArgs eventArgs)
        {
            StartInstall(FromInstallerAction(ViewModel.InstallExecutingControl.InstallerAction));
        }

        /// <summary>
        /// Shown when the product is installed but no bundle was found; the completion page
        /// explains why Change or Repair cannot proceed.
        /// </summary>
        private void DisallowMsiViaBootstrapperModify()
        {
            Logger.Trace("Modify MSI with bootstrapper detected");
            ViewModel.InstallCompleteControl.InstallerProblemDetected = true;
            ViewModel.InstallCompleteControl.Title = "MSI modification not supported";
            ViewModel.InstallCompleteControl.ProblemDescription = "The product was previously installed using an MSI file and it cannot be modified using an EXE installer. Use the MSI to modify the product or uninstall the product and run the EXE installer again.";
            ViewModel.InstallCompleteControl.CanExportLogs = _logFileManager.CanExportLogFiles;
            ViewModel.State = States.ExecuteComplete;
        }

        /// <summary>
        /// Change preselects the installed features and puts component selection in change mode.
        /// _isChange is set after the page switch, which happens synchronously, so it is true
        /// before any apply.
        /// </summary>
        private void OnRequestChange(object sender, EventArgs eventArgs)
        {
            if (!_bundleDetected)
            {
                DisallowMsiViaBootstrapperModify();
                return;
            }

            ViewModel.InstallExecutingControl.InstallerAction = InstallExecutingControlVM.Action.Changing;
            ViewModel.InstallCompleteControl.Mode = "Change";
            ComponentSelection_Installed();
            ViewModel.State = States.SelectComponents;
            _isChange = true;
        }

        /// <summary>
        /// Repair skips component and config pages and goes straight to confirmation, after loading
        /// the current product config so StartInstall can send it to the MSI.
        /// </summary>
        private void OnRequestRepair(object sender, EventArgs eventArgs)
        {
            if (!_bundleDetected)
            {
                DisallowMsiViaBootstrapperModify();
                return;
            }

            ViewModel.InstallModeSelectionConfirmControl.InstallMode = "Repair";
            ViewModel.InstallExecutingControl.InstallerAction = InstallExecutingControlVM.Action.Repairing;
            ViewModel.InstallCompleteControl.Mode = "Repair";
            ViewModel.State = States.InstallModeSelectionConfirm;
            PrepareProductConfigForRepair();
            _isChange = false;
        }

        /// <summary>
        /// Builds product config for the present features from files in the install folder, with no
        /// remembered user values, and puts it on the product config page.
        /// </summary>
        private void PrepareProductConfigForRepair()
        {
            string installFolder = GetInstallFolder();
            Logger.Trace("Trying to find product config in install folder: {0}", installFolder);
            Dictionary<ConfigEntry, string> rememberedValues = new Dictionary<ConfigEntry, string>(); // Not available at Repair stage
            var prepared = ProductConfigBootstrapper.PrepareConfigForGui(
                GetFeaturesCurrentlyPresent(), // Only values for currently present components will be affected anyway, so just use list of the current ones.
                GetFeaturesCurrentlyPresent(),
                installFolder,
                GetInstallationMode(),
                rememberedValues,
                IntegrationMode);
            ViewModel.ProductConfigControl.SetConfig(prepared);
        }

        /// <summary>
        /// Uninstall from the modify flow goes straight to component checks, which then decide
        /// whether the additional config page appears.
        /// </summary>
        private void OnRequestUninstall(object sender, EventArgs eventArgs)
        {
            ViewModel.InstallModeSelectionConfirmControl.InstallMode = "Uninstall";
            ViewModel.InstallExecutingControl.InstallerAction = InstallExecutingControlVM.Action.Uninstalling;
            ViewModel.InstallCompleteControl.Mode = "Uninstallation";

            _isChange = false;
            RequestComponentChecks(sender, eventArgs);
        }

        /// <summary>
        /// Install and repair start executing right away. When Core_Service is being removed, the
        /// additional config page is shown with the complete-removal option enabled or disabled.
        /// Otherwise the page is skipped.
        /// </summary>
        private void OnRequestAdditionalConfig(object sender, EventArgs eventArgs)
        {
            if (Installing || Repairing)
            {
                OnRequestStartInstall(sender, eventArgs);
                return;
            }
            if (UninstallingFeature("Core_Service")) // This condition is fine for non-AD integration, too, since this is what we do in PrereqUtils.AddingFeaturesNeededForAnyIntegrationMode, too.
            {
                string currentDbType = null;
                string currentDbConnStr = null;
                if (IntegrationMode == IntegrationMode.Database)
                {
                    // In Database mode the current database settings feed the complete-removal
                    // check. A failure leaves them null and the uninstall continues.
                    try
                    {
                        var preparedConfig =
                        ProductConfigBootstrapper.PrepareCurrentProductConfig(
                            GetFeaturesCurrentlyPresent(),
                            GetInstallFolder(),
                            GetInstallationMode(),
                            IntegrationMode);
                        currentDbType = preparedConfig[ProductConfig.entry_DbType];
                        currentDbConnStr = preparedConfig[ProductConfig.entry_DbConnectionString];
                    }
                    catch (Exception ex)
                    {
                        Logger.Error(ex, "Unable to get product config. Continuing because we do not want to break uninstall (uninstall should be always possible).");
                    }
                }

                // Item1 says whether complete removal is possible and Item2 gives the reason when
                // not. Both go to the engine as variables and to the page, where the option is
                // disabled with that reason.
                var fullyRemovableInfo =
                    _prereqUtils.CanUninstallCompletely(IntegrationMode, _upgradedVersion, currentDbType, currentDbConnStr);
                SetEngineVariable("CAN_CLEAN_AUTHENTICATION_SERVER_DATA", fullyRemovableInfo.Item1 ? "1" : "0");
                SetEngineVariable("CANT_CLEAN_AUTHENTICATION_SERVER_DATA_REASON", fullyRemovableInfo.Item2);
                if (!fullyRemovableInfo.Item1)
                {
                    Logger.Info("Authentication Server cannot be removed completely: " + fullyRemovableInfo.Item2);
                }
                ViewModel.AdditionalConfigControl.Enabled_Complete_Uninstall = fullyRemovableInfo.Item1;
                ViewModel.AdditionalConfigControl.Disabled_Complete_Uninstall_Reason = fullyRemovableInfo.Item2;
                ViewModel.State = States.AdditionalConfig;
            }
            else
            {
                OnRequestMoveNextFromAdditionalConfig(sender, eventArgs);
            }
        }

        /// <summary>
        /// Back from the uninstall confirmation returns to additional config only when that page
        /// was shown, that is when Core_Service is being removed.
        /// </summary>
        private void OnRequestMoveBackFromUninstall(object sender, EventArgs eventArgs)
        {
            if (UninstallingFeature("Core_Service")) // This condition is fine for non-AD integration, too, since this is what we do in PrereqUtils.AddingFeaturesNeededForAnyIntegrationMode, too.
            {
                ViewModel.State = States.AdditionalConfig;
            }
            else
            {
                OnRequestMoveBackFromAdditionalConfig(sender, eventArgs);
            }
        }

        /// <summary>
        /// Back from mode confirmation follows whichever pages led here: the Core removal path,
        /// mode selection for a repair, or the generic additional-config back path.
        /// </summary>
        private void OnRequestMoveBackFromInstallModeConfirm(object sender, EventArgs eventArgs)
        {
            if (UninstallingFeature("Core_Service"))
            {
                OnRequestMoveBackFromUninstall(sender, eventArgs);
            }
            else
            {
                if (Repairing)
                {
                    ViewModel.State = States.InstallModeSelection;
                }
                else
                {
                    OnRequestMoveBackFromAdditionalConfig(sender, eventArgs);
                }
            }
        }

        /// <summary>
        /// Back from additional config: uninstall via modify returns to mode selection, a launched
        /// uninstall offers to exit (asking the user), and other flows go back as from the checks
        /// page.
        /// </summary>
        private void OnRequestMoveBackFromAdditionalConfig(object sender, EventArgs eventArgs)
        {
            if (UninstallingViaModify)
            {
                ViewModel.State = States.InstallModeSelection;
            }
            else if (Uninstalling)
            {
                OnRequestExit(sender, new RequestExitEventArgs(true));
            }
            else
            {
                OnRequestMoveBackFromChecks(sender, eventArgs);
            }
        }

        /// <summary>
        /// Next from additional config: uninstall via modify goes to mode confirmation, a launched
        /// uninstall goes to the removal confirmation, and any other flow starts executing.
        /// </summary>
        private void OnRequestMoveNextFromAdditionalConfig(object sender, EventArgs eventArgs)
        {
            if (UninstallingViaModify)
            {
                ViewModel.State = States.InstallModeSelectionConfirm;
            }
            else if (Uninstalling)
            {
                ViewModel.State = States.CanUninstall;
            }
            else
            {
                OnRequestStartInstall(sender, eventArgs);
            }
        }

        /// <summary>
        /// The previous page depends on the flow: license for upgrade, integration config for a
        /// Database install that showed it, otherwise component selection.
        /// </summary>
        private void OnRequestMoveBackFromProductConfig(object sender, EventArgs eventArgs)
        {
            if (Upgrading)
            {
                ViewModel.State = States.DisplayLicense;
            }
            else if (Installing && IntegrationMode == IntegrationMode.Database && _computerConfig.Count > 0)
            {
                ViewModel.State = States.IntegrationConfig;
            }
            else
            {
                ViewModel.State = States.SelectComponents;
            }
        }

        /// <summary>
        /// Goes back to product config if that page had fields, otherwise follows the same rule as
        /// back from product config.
        /// </summary>
        private void OnRequestMoveBackFromWebAdminConfig(object sender, EventArgs eventArgs)
        {
            bool productConfigDisplayed = ViewModel.ProductConfigControl.HasSomeConfig();
            if (productConfigDisplayed)
            {
                ViewModel.State = States.ProductConfig;
            }
            else
            {
                if (Upgrading)
                {
                    ViewModel.State = States.DisplayLicense;
                }
                else if (Installing && IntegrationMode == IntegrationMode.Database && _computerConfig.Count > 0)
                {
                    ViewModel.State = States.IntegrationConfig;
                }
                else
                {
                    ViewModel.State = States.SelectComponents;
                }
            }
        }

        /// <summary>
        /// Copies wizard state into engine variables and starts planning. Most variables are set
        /// only in UI mode; silent mode sets only the integration-config flag and the certificate
        /// hashes, when present. The PlanComplete handler then calls Apply. Any exception is logged
        /// and rethrown.
        /// </summary>
        private void StartInstall(LaunchAction action)
        {
            Logger.Trace("StartInstall, action: {0}", action);

            try
            {
                // Silent mode keeps these lists empty because there are no wizard pages to read.
                var selectedFeatures = new List<string>();
                var featuresCurrentlyPresent = new List<string>();

                if (!_noUiMode)
                {
                    selectedFeatures = GetSelectedFeatures();
                    featuresCurrentlyPresent = GetFeaturesCurrentlyPresent();

                    // Starting base for the progress bar; ExecuteProgress adds the package
                    // percentage on top.
                    _progressOffset = 30;

                    SetBootstrapperUsedMsiProperty(); // To be able to validate uninstallation

                    ViewModel.InstallExecutingControl.Progress = _progressOffset;
                    // Tells the MSI whether to clean Authentication Server data, from the
                    // additional config page choice.
                    SetEngineVariable("AUTHENTICATION_SERVER_CLEAN_DATA", UninstallingCoreCompletely ? "1" : "0");
                }

                if (!_noUiMode && (action == LaunchAction.Install || action == LaunchAction.Modify || action == LaunchAction.Repair))
                {
                    // Product config variables are prepared for every install, change or repair.
                    // Web admin and Elasticsearch variables are added only when their check
                    // reports something is needed.
                    var productConfigMsiVars = ProductConfigBootstrapper.PrepareVariablesForMsi(
                            ViewModel.ProductConfigControl.GetConfig(),
                            action == LaunchAction.Repair ? GetFeaturesCurrentlyPresent() : GetSelectedFeatures(), // Only values for currently present components will be used, so just use list of the current ones.
                            GetFeaturesCurrentlyPresent(),
                            GetInstallationMode(),
                            IntegrationMode);
                    foreach (var msiVar in productConfigMsiVars)
                    {
                        SetEngineVariable(msiVar.Key, msiVar.Value);
                    }

                    if (WebAdminNeeded() != WebConsoleAdminCredentialsStatus.None)
                    {
                        var webAdminMsiVars = WebAdminConfigBootstrapper.PrepareVariablesForMsi(
                           this.ViewModel.WebAdminConfigControl.GetConfig(),
                           selectedFeatures,
                           GetInstallationMode());
                        foreach (var msiVar in webAdminMsiVars)
                        {
                            SetEngineVariable(msiVar.Key, msiVar.Value);
                        }
                    }

                    if (ElasticsearchConfigNeeded() != ElasticsearchConfigStatus.None)
                    {
                        var esMsiVars = ElasticsearchConfigBootstrapper.PrepareVariablesForMsi(
                           this.ViewModel.ElasticsearchConfigControl.GetConfig(),
                           selectedFeatures,
                           GetInstallationMode());
                        foreach (var msiVar in esMsiVars)
                        {
                            SetEngineVariable(msiVar.Key, msiVar.Value);
                        }
                    }
                }

                // A silent run passes no computer config, since there is no ViewModel to
                // read it from.
                if ((action == LaunchAction.Install || action == LaunchAction.Modify || action == LaunchAction.Repair || action == LaunchAction.Uninstall) && !_noUiMode)
                {
                    // The merged computer config from GetAllComputerConfig, including the
                    // integration mode, becomes MSI variables.
                    var computerConfigMsiVars = ComputerConfigBootstrapper.PrepareVariablesForMsi(GetAllComputerConfig());
                    foreach (var msiVar in computerConfigMsiVars)
                    {
                        SetEngineVariable(msiVar.Key, msiVar.Value);
                    }
                }

                if (action == LaunchAction.Install || action == LaunchAction.Modify)
                {
                    SetEngineVariable(
                        // This check must always be done against the updated feature list after the transaction, otherwise the evaluation fails in case of "Component change while Authnentication Server is being installed"
                        "ALRILIX_INTEGRATION_CONFIG_NEEDED",
                        ComputerConfigBootstrapper.PrepareIntegrationConfigNeededForMsi(
                                selectedFeatures,
                                featuresCurrentlyPresent,
                                IntegrationMode)
                        ? "1" : "0");
                }

                if (action == LaunchAction.Repair)
                {
                    // Overrides nothing here, since the Install/Modify branch above excludes
                    // Repair; repair always sends "0".
                    SetEngineVariable("ALRILIX_INTEGRATION_CONFIG_NEEDED", "0"); // Never asking for integration config in Repair mode seems reasonable.
                }

                if (action == LaunchAction.Install || action == LaunchAction.Modify || action == LaunchAction.Repair)
                {
                    // The hashes are set only after the user accepted them during integration
                    // config validation; otherwise the variables are not written at all.
                    if (_trustedCertHash != null)
                    {
                        SetEngineVariable("TRUSTED_CERT_HASH", _trustedCertHash);
                    }
                    if (_trustedCertHash_Ext != null)
                    {
                        SetEngineVariable("TRUSTED_CERT_HASH_SECONDARY", _trustedCertHash_Ext);
                    }
                }

                // Raise action
                _bootstrapApp.Engine.Plan(action);

                if (!_noUiMode)
                {
                    bool installingCore = selectedFeatures.IndexOf("Core_Service") != -1;
                    bool changingCore = Changing && GetFeaturesCurrentlyPresent().IndexOf("Core_Service") != -1;
                    // The info postrequisite is shown when an Elasticsearch user was entered and
                    // Core_Service is neither in the selection nor present during a change. When
                    // Core is involved, ApplyComplete handles it after reading the values back
                    // from the config file.
                    if (!string.IsNullOrWhiteSpace(ViewModel.ElasticsearchConfigControl.Value_Elasticsearch_User) && !installingCore && !changingCore)
                    {
                        // For new installations or when changing non-Core components, display section with Elasticsearch info here,
                        // because we only got the info from ElasticsearchConfig.msi now.
                        var elasticsearchPostreq = PostrequisiteFactory.Get<ElasticsearchInfoPostreq>();
                        ViewModel.InstallCompleteControl.Postrequisites = new ObservableCollection<PrerequisiteVM>
                        {
                            new PrerequisiteVM(elasticsearchPostreq)
                        };
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "StartInstall ");
                throw;
            }
        }

        /// <summary>
        /// Rolls back a started install when the user quits before executing: plans an uninstall
        /// from offset 50. Because the action becomes CleaningUp, ApplyComplete skips post-install
        /// tasks for this run.
        /// </summary>
        private void StartCleanup()
        {
            _progressOffset = 50;
            ViewModel.InstallExecutingControl.Progress = _progressOffset;
            ViewModel.InstallExecutingControl.StatusText = "Performing the cleanup...";
            ViewModel.InstallExecutingControl.InstallerAction = InstallExecutingControlVM.Action.CleaningUp;
            ViewModel.InstallCompleteControl.Mode = "Installer";
            _bootstrapApp.Engine.Plan(LaunchAction.Uninstall);
        }

        /// <summary>
        /// Marks the MSI run as started by the bootstrapper.
        /// </summary>
        private void SetBootstrapperUsedMsiProperty()
        {
            SetEngineVariable("BOOTSTRAPPER_USED", "1"); // To be able to validate uninstallation
        }

        /// <summary>
        /// Written after the component checks have been prepared.
        /// </summary>
        private void SetPrerequisitesVerifiedMsiProperty()
        {
            SetEngineVariable("PREREQUISITES_VERIFIED", "1");
        }

        private void OnRequestComponentSelection_Upgrade(object sender, EventArgs eventArgs)
        {
            ComponentSelection_Installed();
        }

        /// <summary>
        /// Replaces the selection with the installed features. Change mode is turned on only in the
        /// Change flow, and the page is shown.
        /// </summary>
        private void ComponentSelection_Installed()
        {
            ViewModel.ComponentSelectionControl.SelectedComponents.Clear();
            foreach (var installedFeature in _featuresCurrentlyPresent)
            {
                ViewModel.ComponentSelectionControl.SelectedComponents.Add(installedFeature);
            }

            if (Changing)
            {
                ViewModel.ComponentSelectionControl.ChangeMode = true;
            }

            ViewModel.State = States.SelectComponents;
        }

        /// <summary>
        /// Runs the startup checks for a new install in the background and preselects components
        /// from their results. Any earlier background check is cancelled and awaited first, so two
        /// checks never share the task list.
        /// </summary>
        private void OnRequestComponentSelection_Install(object sender, EventArgs eventArgs)
        {
            if (_backgroundPrerequisitesCheck != null)
            {
                _backgroundPrerequisitesCheck.CancelAndWait();
                _backgroundPrerequisitesCheck = null;
            }

            var startupPrereqs = PrerequisiteSetFactory.initialPrereqs();

            var installableWebAppsChecker = new InstallableComponentChecker(InstallableComponentFactory.AllWebApps, "Web applications");
            var installableCredentialProviderChecker =
                new InstallableComponentChecker(
                    new IInstallableComponent[] { InstallableComponentFactory.CredentialProvider },
                    "Credential provider");
            var installableADFSChecker =
                new InstallableComponentChecker(InstallableComponentFactory.AllADFS, "AD FS");

            startupPrereqs.AddRange(new List<ITask>
                                        {
                                            installableWebAppsChecker,
                                            installableCredentialProviderChecker,
                                            installableADFSChecker
                                        });

            var additionalDiscoveredPrereqs = new List<ITask>();
            // The core detection task may add further prerequisites to the given list when it
            // runs. It is shown first in the UI list but kept out of startupPrereqs.
            var detectCore = (DetectCoreAndAddMorePrereqsPrereqBase)PrerequisiteSetFactory.detectCorePrereq(additionalDiscoveredPrereqs);

            var uiObsCol = new ObservableCollection<PrerequisiteVM>(
                startupPrereqs.Select(p => new PrerequisiteVM(p)));
            uiObsCol.Insert(0, new PrerequisiteVM(detectCore));

            ViewModel.StartupChecksControl.Prerequisites = uiObsCol;

            // Tasks are reset before the worker starts so the page shows them as not yet
            // evaluated.
            detectCore.Reset();
            startupPrereqs.ForEach(task =>
                                       {
                                           task.Reset();
                                       });

            _backgroundPrerequisitesCheck = new BackgroundPrerequisitesCheck((w) =>
                                   {
                                       if (w.CancellationPending)
                                       {
                                           return;
                                       }
                                       detectCore.Execute();

                                       // Discovered prerequisites already in the startup list are
                                       // skipped, so a shared task instance is never added twice.
                                       foreach (var prereq in additionalDiscoveredPrereqs.Where(item => !startupPrereqs.Contains(item)))
                                       {
                                           if (w.CancellationPending)
                                           {
                                               return;
                                           }
                                           var prereqForLambda = prereq;
                                           // Inserts before the last entry, the AD FS checker. The
                                           // UI list holds the same items after detectCore at
                                           // index 0, so Count - 1 keeps both lists in the same
                                           // order. The startup list always has at least the three
                                           // checkers, so the index is never negative.
                                           startupPrereqs.Insert(startupPrereqs.Count - 1, prereq);
                                           OnUiThreadAsnyc(() =>
                                                               {
                                                                   // The UI insert is queued asynchronously, so the
                                                                   // worker continues without waiting for the
                                                                   // dispatcher.
                                                                   uiObsCol.Insert(uiObsCol.Count - 1, new PrerequisiteVM(prereqForLambda));
                                                               });
                                       }

                                       foreach (var prereq in startupPrereqs)
                                       {
                                           if (w.CancellationPending)
                                           {
                                               return;
                                           }
                                           prereq.Execute();
                                       }
                                       if (w.CancellationPending)
                                       {
                                           return;
                                       }

                                       // Preselection starts from the components the three
                                       // checkers report as installable, converted to feature
                                       // names.
                                       var allInstallableComponents =
                                           new List<string>(installableWebAppsChecker.InstallableComponents.Select(FromInstallableComponent));
                                       allInstallableComponents.AddRange(
                                           installableCredentialProviderChecker.InstallableComponents.Select(FromInstallableComponent));
                                       allInstallableComponents.AddRange(installableADFSChecker.InstallableComponents.Select(FromInstallableComponent));

                                       // In ActiveDirectory mode without an installed core, the
                                       // server, management tools and Elasticsearch are
                                       // preselected too. Database mode never adds them here.
                                       if (!detectCore.CoreInstalled && IntegrationMode == IntegrationMode.ActiveDirectory)
                                       {
                                           allInstallableComponents.Add(FromInstallableComponent(InstallableComponentFactory.AuthenticationServer));
                                           allInstallableComponents.Add(FromInstallableComponent(InstallableComponentFactory.ManagementTools));
                                           allInstallableComponents.Add(FromInstallableComponent(InstallableComponentFactory.Elasticsearch));
                                       }

                                       Logger.Trace("Pre-selected installable components: {0}", String.Join(", ", allInstallableComponents));
                                       OnUiThreadAsnyc(() =>
                                       {
                                           ViewModel.ComponentSelectionControl.SelectedComponents = new ObservableCollection<string>(allInstallableComponents);
                                       });
                                   });
            // The page switch happens right away; results keep arriving on the UI as the worker
            // runs.
            _backgroundPrerequisitesCheck.Execute();
            ViewModel.State = States.StartupChecks;
        }

        /// <summary>
        /// Prepares product config from the install folder and any values already on the page, so
        /// edits survive going back and forth. A page without fields is skipped straight to web
        /// admin config.
        /// </summary>
        private void OnRequestProductConfig(object sender, EventArgs eventArgs)
        {
            var selectedFeatures = GetSelectedFeatures();
            string installFolder = GetInstallFolder();
            Logger.Trace("Trying to find product config in install folder: {0}", installFolder);
            var remembered = this.ViewModel.ProductConfigControl.GetConfig();
            if (remembered == null)
            {
                remembered = new Dictionary<ConfigEntry, string>();
            }
            var prepared = ProductConfigBootstrapper.PrepareConfigForGui(
                selectedFeatures,
                GetFeaturesCurrentlyPresent(),
                installFolder,
                GetInstallationMode(),
                remembered,
                IntegrationMode);
            ViewModel.ProductConfigControl.SetConfig(prepared);

            if (this.ViewModel.ProductConfigControl.HasSomeConfig())
            {
                ViewModel.State = States.ProductConfig;
            }
            else
            {
                OnRequestWebAdminConfig(sender, eventArgs);
            }
        }

        /// <summary>
        /// Shows validation results on the page and moves on only when the list is empty.
        /// </summary>
        private void OnRequestProductConfigValidation(object sender, EventArgs eventArgs)
        {
            var selectedFeatures = GetSelectedFeatures();

            var validations = ProductConfigBootstrapper.ValidateConfigForGui(
                this.ViewModel.ProductConfigControl.GetConfig(), selectedFeatures);
            ViewModel.ProductConfigControl.SetValidation(validations);

            if (validations.Count == 0)
            {
                OnRequestWebAdminConfig(sender, eventArgs);
            }
        }

        /// <summary>
        /// Builds the web admin page from remembered values and the current need status. When the
        /// page has no fields, it continues to Elasticsearch config.
        /// </summary>
        private void OnRequestWebAdminConfig(object sender, EventArgs eventArgs)
        {
            var selectedFeatures = GetSelectedFeatures();
            var remembered = this.ViewModel.WebAdminConfigControl.GetConfig();
            if (remembered == null)
            {
                remembered = new Dictionary<ConfigEntry, string>();
            }

            WebConsoleAdminCredentialsStatus status = WebAdminNeeded();

            var prepared = WebAdminConfigBootstrapper.PrepareConfigForGui(selectedFeatures, GetInstallationMode(), remembered, status);
            ViewModel.WebAdminConfigControl.SetConfig(prepared, status);

            if (this.ViewModel.WebAdminConfigControl.HasSomeConfig())
            {
                ViewModel.State = States.WebAdminConfig;
            }
            else
            {
                OnRequestElasticsearchConfig(sender, eventArgs);
            }
        }

        /// <summary>
        /// Validation depends on the current need status; an empty result moves on to Elasticsearch
        /// config.
        /// </summary>
        private void OnRequestWebAdminConfigValidation(object sender, EventArgs eventArgs)
        {
            var selectedFeatures = GetSelectedFeatures();

            var validations =
                WebAdminConfigBootstrapper.ValidateConfigForGui(this.ViewModel.WebAdminConfigControl.GetConfig(), selectedFeatures, WebAdminNeeded());
            ViewModel.WebAdminConfigControl.SetValidation(validations);

            if (validations.Count == 0)
            {
                OnRequestElasticsearchConfig(sender, eventArgs);
            }
        }

        /// <summary>
        /// The deployment type page always opens with ActiveDirectory preselected.
        /// </summary>
        private void OnRequestIntegrationMode(object sender, EventArgs eventArgs)
        {
            ViewModel.IntegrationModeControl.SetConfig(new Dictionary<ConfigEntry, string>
                {
                    { ComputerConfig.entry_Integration_Mode, ServicesInterfaces.IntegrationMode.ActiveDirectory.GetStringValue() }
                });
            ViewModel.State = States.IntegrationMode;
        }

        /// <summary>
        /// Setting IntegrationMode first rebuilds the factories that the startup checks use.
        /// </summary>
        private void OnRequestMoveNextFromIntegrationMode(object sender, EventArgs eventArgs)
        {
            IntegrationMode = this.ViewModel.IntegrationModeControl.GetConfig()[ComputerConfig.entry_Integration_Mode].GetEnumFromStringValue<ServicesInterfaces.IntegrationMode>();

            OnRequestComponentSelection_Install(sender, eventArgs);
        }

        /// <summary>
        /// Integration config is shown only in Database mode when added features need it and the
        /// config file yields entries. Otherwise _computerConfig is set, cleared when not needed,
        /// and the flow continues to product config.
        /// </summary>
        private void OnRequestIntegrationConfig(object sender, EventArgs eventArgs)
        {
            if (IntegrationMode == IntegrationMode.Database &&
                PrereqUtils.AddingFeaturesNeedingIntegrationConfig(GetSelectedFeatures(), GetFeaturesCurrentlyPresent()))
            {
                var cfgFilePath = WELVALIAConstants.ComputerConfigFile;
                Logger.Trace("Trying to find integration config in file: {0}", cfgFilePath);
                var prepared = ComputerConfigBootstrapper.PrepareConfigForGui(cfgFilePath);
                _computerConfig = prepared;

                if (_computerConfig.Count > 0)
                {
                    ViewModel.State = States.IntegrationConfig;
                }
                else
                {
                    OnRequestProductConfig(sender, eventArgs);
                }
            }
            else
            {
                _computerConfig = new Dictionary<ConfigEntry, string>();
                OnRequestProductConfig(sender, eventArgs);
            }
        }

        private void OnRequestMoveBackFromIntegrationConfig(object sender, EventArgs eventArgs)
        {
            this.ViewModel.IntegrationConfigControl.Reset();
            if (Upgrading)
            {
                ViewModel.State = States.DisplayLicense;
            }
            else
            {
                ViewModel.State = States.SelectComponents;
            }
        }

        /// <summary>
        /// Parses the invitation text, lists validation errors, errors and warnings, and handles
        /// certificate acceptance. It accepts the config only when there are no errors, every
        /// untrusted hash has been accepted, and warnings are either absent or the same text is
        /// submitted a second time.
        /// </summary>
        private void OnRequestIntegrationConfigValidation(object sender, EventArgs eventArgs)
        {
            var integrationConfigControl = this.ViewModel.IntegrationConfigControl;
            var converterResult = ComputerConfigMultilineConversion.Convert(integrationConfigControl.MultilineInvitation);

            var validationMessages = new List<string>();
            if (converterResult.ComputerConfig != null)
            {
                var validation = ComputerConfigBootstrapper.ValidateConfigForGui(converterResult.ComputerConfig);
                foreach (var kvp in validation)
                {
                    validationMessages.Add(String.Format("Invalid value for {0}: ({1})", kvp.Key.EntryName, kvp.Value));
                }
            }

            validationMessages.AddRange(converterResult.Ui_Errors);
            validationMessages.AddRange(converterResult.Ui_Warnings);

            integrationConfigControl.Messages = String.Join("\n", validationMessages.Select(m => "- " + m).ToArray());

            // Has to be a matching value in a multi-line config to start accepting workflow
            bool hash1Acceptable =
                converterResult.UntrustedHash == null
                || (integrationConfigControl.CertHashToAccept == converterResult.UntrustedHash && integrationConfigControl.CertHashAccepted);
            // Acceptance is checked against the values left by the previous pass, before they are
            // overwritten below. For example, a first submission with untrusted hash H fails
            // because nothing was offered yet; it then offers H with the box cleared. Submitting
            // again after ticking it matches H and passes.
            bool hash2Acceptable =
                converterResult.UntrustedHash_Ext == null
                || (integrationConfigControl.CertHashToAccept_Ext == converterResult.UntrustedHash_Ext && integrationConfigControl.CertHashAccepted_Ext);

            // Set these values so that they can be used for further validation cycles
            integrationConfigControl.HashCheckboxMessage = String.Format("Add certificate {0} to machine store", converterResult.UntrustedHash);
            // Accepted flags are cleared after every pass, so each submission needs the box ticked
            // for the hash shown by the pass before it.
            integrationConfigControl.CertHashToAccept = converterResult.UntrustedHash ?? "";
            integrationConfigControl.CertHashNeedsAccept = converterResult.UntrustedHash != null;
            integrationConfigControl.CertHashAccepted = false;

            integrationConfigControl.HashCheckboxMessage_Ext = String.Format("Add external connection certificate {0} to machine store", converterResult.UntrustedHash_Ext);
            integrationConfigControl.CertHashToAccept_Ext = converterResult.UntrustedHash_Ext ?? "";
            integrationConfigControl.CertHashNeedsAccept_Ext = converterResult.UntrustedHash_Ext != null;
            integrationConfigControl.CertHashAccepted_Ext = false;

            // A warning alone blocks the first submission, but resubmitting unchanged text passes
            // because MultilineInvitationValidatedPreviously was stored on the failed pass.
            if (converterResult.Ui_Errors.Count == 0
                && hash1Acceptable
                && hash2Acceptable
                && (converterResult.Ui_Warnings.Count == 0 || integrationConfigControl.MultilineInvitation == integrationConfigControl.MultilineInvitationValidatedPreviously))
            {
                // The accepted hashes are kept for StartInstall and for the certificate trust
                // prerequisites.
                _computerConfig = converterResult.ComputerConfig;
                _trustedCertHash = converterResult.UntrustedHash;
                _trustedCertHash_Ext = converterResult.UntrustedHash_Ext;
                OnRequestProductConfig(sender, eventArgs); // We're already in an event handler, so OnRequest* event would be useless.
            }
            else
            {
                integrationConfigControl.MultilineInvitationValidatedPreviously = integrationConfigControl.MultilineInvitation;
            }
        }

        /// <summary>
        /// The product folder under the native Program Files directory.
        /// </summary>
        private string GetInstallFolder()
        {
            return Path.Combine(GetProgramFilesPath(), "SOLVEREN Secure Authentication");
        }

        /// <summary>
        /// On a 64-bit OS the ProgramW6432 variable gives the native Program Files folder even in a
        /// 32-bit process, where the special folder would give the x86 one. The special folder is
        /// used on 32-bit systems or when the variable is empty.
        /// </summary>
        private string GetProgramFilesPath()
        {
            if (Environment.Is64BitOperatingSystem)
            {
                string programW6432 = Environment.GetEnvironmentVariable("ProgramW6432");
                if (!String.IsNullOrEmpty(programW6432))
                {
                    return programW6432;
                }
                else
                {
                    // should not happen
                    Logger.Warn("Unable to get 64-bit Program Files path");
                }
            }

            // 32-bit
            return Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
        }

        /// <summary>
        /// Back from the checks page: uninstall paths as in the additional config handler;
        /// otherwise the last config page that had fields, then integration config, license or
        /// component selection by flow.
        /// </summary>
        private void OnRequestMoveBackFromChecks(object sender, EventArgs eventArgs)
        {
            if (UninstallingViaModify)
            {
                // Modify mode - go back to mode selection
                ViewModel.State = States.InstallModeSelection;
            }
            else if (Uninstalling)
            {
                OnRequestExit(sender, new RequestExitEventArgs(true));
            }
            else
            {
                if (this.ViewModel.ElasticsearchConfigControl.HasSomeConfig())
                {
                    ViewModel.State = States.ElasticsearchConfig;
                }
                else if (this.ViewModel.WebAdminConfigControl.HasSomeConfig())
                {
                    ViewModel.State = States.WebAdminConfig;
                }
                else if (this.ViewModel.ProductConfigControl.HasSomeConfig())
                {
                    ViewModel.State = States.ProductConfig;
                }
                else if (Installing && IntegrationMode == IntegrationMode.Database && _computerConfig.Count > 0)
                {
                    ViewModel.State = States.IntegrationConfig;
                }
                else if (Upgrading)
                {
                    ViewModel.State = States.DisplayLicense;
                }
                else
                {
                    ViewModel.State = States.SelectComponents;
                }
            }
        }

        /// <summary>
        /// Returns a copy, so callers can change the list without touching the page's collection.
        /// </summary>
        private List<string> GetSelectedFeatures()
        {
            return new List<string>(this.ViewModel.ComponentSelectionControl.SelectedComponents);
        }

        private List<string> GetFeaturesCurrentlyPresent()
        {
            return new List<string>(_featuresCurrentlyPresent);
        }

        /// <summary>
        /// Uninstall counts every present feature. Change and upgrade count present features
        /// missing from the selection, and install or repair count none. For example, present
        /// {Core_Service, Radius_Server} with selection {Core_Service} gives {Radius_Server} during
        /// Change.
        /// </summary>
        private List<string> GetFeaturesBeingUninstalled()
        {
            var result = new List<string>();
            var selectedFeatures = GetSelectedFeatures();
            foreach (var feature in this._featuresCurrentlyPresent)
            {
                bool uninstalling = false;
                if (Uninstalling)
                {
                    uninstalling = true;
                }

                if (Changing || Upgrading)
                {
                    if (!selectedFeatures.Contains(feature))
                    {
                        uninstalling = true;
                    }
                }

                if (uninstalling)
                {
                    result.Add(feature);
                }
            }

            return result;
        }

        /// <summary>
        /// Maps MSI feature names to the current factory's components; must stay in step with
        /// FromInstallableComponent. An unknown name throws.
        /// </summary>
        private IInstallableComponent ToInstallableComponent(string feature)
        {
            if (feature == "Core_Service")
            {
                return _installableComponentFactory.AuthenticationServer;
            }

            if (feature == "Reports_Elasticsearch")
            {
                return _installableComponentFactory.Elasticsearch;
            }

            if (feature == "Win_Credential_Provider")
            {
                return _installableComponentFactory.WindowsLocal;
            }

            if (feature == "Radius_Server")
            {
                return _installableComponentFactory.RadiusServer;
            }

            if (feature == "Credential_Provider")
            {
                return _installableComponentFactory.CredentialProvider;
            }

            if (feature == "Management_Tools")
            {
                return _installableComponentFactory.ManagementTools;
            }

            if (feature == "Web_Exchange")
            {
                return _installableComponentFactory.Exchange;
            }

            if (feature == "Web_SharePoint")
            {
                return _installableComponentFactory.Sharepoint;
            }

            if (feature == "Web_RemoteDesktop")
            {
                return _installableComponentFactory.RemoteDesktopWeb;
            }

            if (feature == "Web_Dynamics")
            {
                return _installableComponentFactory.Dynamics;
            }

            if (feature == "Web_RemoteAccess")
            {
                return _installableComponentFactory.RemoteWebAccess;
            }

            if (feature == "ADFS3")
            {
                return _installableComponentFactory.ADFS3;
            }

            if (feature == "Identity_Provider_Connector")
            {
                return _installableComponentFactory.IdentityProviderConnector;
            }

            throw new Exception("Unsupported feature: " + feature);
        }

        /// <summary>
        /// Reverse of ToInstallableComponent, by reference against the current factory's instances.
        /// An unknown component throws with its title.
        /// </summary>
        private string FromInstallableComponent(IInstallableComponent component)
        {
            if (component == _installableComponentFactory.AuthenticationServer)
            {
                return "Core_Service";
            }

            if (component == _installableComponentFactory.Elasticsearch)
            {
                return "Reports_Elasticsearch";
            }

            if (component == _installableComponentFactory.WindowsLocal)
            {
                return "Win_Credential_Provider";
            }

            if (component == _installableComponentFactory.RadiusServer)
            {
                return "Radius_Server";
            }

            if (component == _installableComponentFactory.CredentialProvider)
            {
                return "Credential_Provider";
            }

            if (component == _installableComponentFactory.ManagementTools)
            {
                return "Management_Tools";
            }

            if (component == _installableComponentFactory.Exchange)
            {
                return "Web_Exchange";
            }

            if (component == _installableComponentFactory.Sharepoint)
            {
                return "Web_SharePoint";
            }

            if (component == _installableComponentFactory.RemoteDesktopWeb)
            {
                return "Web_RemoteDesktop";
            }

            if (component == _installableComponentFactory.Dynamics)
            {
                return "Web_Dynamics";
            }

            if (component == _installableComponentFactory.RemoteWebAccess)
            {
                return "Web_RemoteAccess";
            }

            if (component == _installableComponentFactory.ADFS3)
            {
                return "ADFS3";
            }

            if (component == _installableComponentFactory.IdentityProviderConnector)
            {
                return "Identity_Provider_Connector";
            }

            throw new Exception("Unsupported component: " + component.Title);
        }

        /// <summary>
        /// Adds the task only when the same task is not already in the list.
        /// </summary>
        private static void AddPrereqIfNotThereAlready(List<ITask> prereqs, ITask addedPrereq)
        {
            if (!prereqs.Contains(addedPrereq))
            {
                prereqs.Add(addedPrereq);
            }
        }

        /// <summary>
        /// Appends only tasks not yet in the list. Tasks added earlier in the same call are not
        /// checked against each other.
        /// </summary>
        private static void AddPrereqsIfNotThereAlready(List<ITask> prereqs, IEnumerable<ITask> addedPrereqs)
        {
            foreach (ITask addedPrereq in addedPrereqs.Where(item => !prereqs.Contains(item)))
            {
                prereqs.Add(addedPrereq);
            }
        }

        /// <summary>
        /// Adds Elasticsearch prerequisites only when Elasticsearch is selected. The early return
        /// also lets through a Change where Elasticsearch stays installed untouched, but that case
        /// then adds nothing.
        /// </summary>
        private void ConfigureElasticsearchPrereqs(IntegrationMode integrationMode, List<string> featuresToInstall, List<ITask> prereqs, Dictionary<ConfigEntry, string> elasticsearchConfig)
        {
            int iElasticsearchToBeInstalled = featuresToInstall.IndexOf("Reports_Elasticsearch");
            bool elasticsearchBeingInstalled = iElasticsearchToBeInstalled != -1;
            int iElasticsearchCurrentlyPresent = GetFeaturesCurrentlyPresent().IndexOf("Reports_Elasticsearch");
            bool elasticsearchAlreadyInstalled = iElasticsearchCurrentlyPresent != -1;
            // True only during Change with Elasticsearch present and its state unchanged.
            bool relevantForElasticsearchConfig = (Changing && elasticsearchAlreadyInstalled && !ChangingFeature("Reports_Elasticsearch")); // If no change to a given feature, actual config does not depend on a global change
            if (!elasticsearchBeingInstalled && !relevantForElasticsearchConfig)
            {
                return;
            }

            var iCoreToBeInstalled = featuresToInstall.IndexOf("Core_Service");
            bool coreIsBeingInstalled = iCoreToBeInstalled != -1;
            int iCoreCurrentlyPresent = GetFeaturesCurrentlyPresent().IndexOf("Core_Service");
            bool coreIsPresent = iCoreCurrentlyPresent != -1;
            bool coreIsBeingChanged = Changing && coreIsPresent;

            ElasticsearchInfoPrereq elasticsearchInfoPrereq = PrerequisiteFactory.Get<ElasticsearchInfoPrereq>();
            // The switch to false is a workaround
            // A proper workaround would check if the proper Core is alread registered in config
            // This isn't a workaround but a requirement
            if (elasticsearchBeingInstalled)
            {
                // The extra info text shows only when Core is neither being installed nor present
                // in a change.
                elasticsearchInfoPrereq.ShowExtraInfoText = !coreIsBeingChanged && !coreIsBeingInstalled;
                AddPrereqIfNotThereAlready(prereqs, PrerequisiteFactory.Get<ElasticsearchRamPrereq>());
                // A core restart prerequisite is added when Elasticsearch is selected during a
                // change of an installation that has Core.
                if (coreIsPresent && coreIsBeingChanged)
                {
                    AddPrereqIfNotThereAlready(prereqs, PrerequisiteFactory.Get<CoreRestartNeededPrereq>());
                }

                // A fresh Elasticsearch install also gets the not-present prerequisite.
                if (!elasticsearchAlreadyInstalled)
                {
                    AddPrereqIfNotThereAlready(prereqs, PrerequisiteFactory.Get<ElasticsearchNotPresentPrereq>());
                }
            }

            return;
        }

        /// <summary>
        /// Collects every prerequisite for the chosen action, skips the checks page when all
        /// already passed, or else runs the remaining ones in the background. Any previous
        /// background check is cancelled and awaited first.
        /// </summary>
        private void RequestComponentChecks(object sender, EventArgs eventArgs)
        {
            Logger.Trace("Waiting for prerequisites to finish");

            if (_backgroundPrerequisitesCheck != null)
            {
                _backgroundPrerequisitesCheck.CancelAndWait();
                _backgroundPrerequisitesCheck = null;
            }

            Dictionary<ConfigEntry, string> elasticsearchConfig = null;
            // For anything but an uninstall, each config bootstrapper and the certificate trust
            // step receive the current wizard config before the tasks are gathered.
            if (!Uninstalling && !UninstallingViaModify)
            {
                // Do directly through C# what ProductConfigBootstrapper.msi, WebAdminConfigBootstrapper.msi and ComputerConfigBootstrapper.msi would have done.
                Logger.Trace("Configuring prerequisites");
                ProductConfigBootstrapper.ConfigurePrereqs(this.ViewModel.ProductConfigControl.GetConfig(), GetFeaturesCurrentlyPresent(), GetInstallFolder(), GetInstallationMode(), IntegrationMode);
                WebAdminConfigBootstrapper.ConfigurePrereqs(this.ViewModel.WebAdminConfigControl.GetConfig(), GetInstallFolder(), GetInstallationMode());
                ComputerConfigBootstrapper.ConfigurePrereqs(GetAllComputerConfig(), WELVALIAConstants.ComputerConfigFile);
                elasticsearchConfig = ViewModel.ElasticsearchConfigControl.GetConfig();
                ElasticsearchConfigBootstrapper.ConfigurePrereqs(elasticsearchConfig, GetInstallFolder(), GetInstallationMode());
                CoreCertificateTrustBootstrapper.ConfigurePrereqs(_trustedCertHash, _trustedCertHash_Ext);
            }

            // Written for every action before the checks run.
            SetPrerequisitesVerifiedMsiProperty();

            var allPrereqs = new List<ITask>();
            if (!Uninstalling && !UninstallingViaModify)
            {
                var selectedFeatures = GetSelectedFeatures();
                var featuresCurrentlyPresent = GetFeaturesCurrentlyPresent();

                Logger.Trace("Features to install: {0}", String.Join(", ", selectedFeatures));

                // Prerequisites of every selected component, with shared tasks kept once.
                var prereqs_fromComponents =
                    this.ViewModel.ComponentSelectionControl.SelectedComponents
                                        .SelectMany(component => ToInstallableComponent(component).Prerequisites)
                                        .Distinct();
                LogPrereqs("prereqs_fromComponents", prereqs_fromComponents);
                allPrereqs.AddRange(prereqs_fromComponents);
                LogPrereqs("prereqs", allPrereqs);

                // Adds factory-specific extras for the selection, Core removal, integration config
                // need and upgrade, then change-specific extras when Core_Service toggles.
                var prereqs_extra = PrerequisiteSetFactory.extraPrereqs(
                                selectedFeatures,
                                UninstallingFeature("Core_Service"),
                                ComputerConfigBootstrapper.GetIntegrationConfigNeeded(selectedFeatures, featuresCurrentlyPresent, IntegrationMode),
                                Upgrading);
                LogPrereqs("prereqs_extra", prereqs_extra);
                AddPrereqsIfNotThereAlready(allPrereqs, prereqs_extra);
                LogPrereqs("prereqs", allPrereqs);

                var prereqs_extraChange = PrerequisiteSetFactory.extraPrereqs_change(ChangingFeature("Core_Service"));
                LogPrereqs("prereqs_extraChange", prereqs_extraChange);
                AddPrereqsIfNotThereAlready(allPrereqs, prereqs_extraChange);
                LogPrereqs("prereqs", allPrereqs);

                Logger.Trace("Configuring elasticsearch prerequisites");
                ConfigureElasticsearchPrereqs(IntegrationMode, selectedFeatures, allPrereqs, elasticsearchConfig);
                LogPrereqs("prereqs", allPrereqs);
            }

            // Uninstall prerequisites apply whenever features are being removed, including by
            // Change or upgrade.
            var featuresBeingUninstalled = GetFeaturesBeingUninstalled();
            if (featuresBeingUninstalled.Count > 0)
            {
                var prereqs_uninstall = ComponentUtil.FeaturesToComponents(InstallableComponentFactory, featuresBeingUninstalled)
                                        .SelectMany(component => component.UninstallPrerequisites)
                                        .Distinct().ToList();
                LogPrereqs("prereqs_uninstall", prereqs_uninstall);
                // Uninstall tasks are reset so they are evaluated again even if a previous run
                // completed them.
                prereqs_uninstall.ForEach(task => task.Reset());
                AddPrereqsIfNotThereAlready(allPrereqs, prereqs_uninstall);
                LogPrereqs("prereqs", allPrereqs);

                var prereqs_extraUininstall = PrerequisiteSetFactory.extraPrereqs_uninstall(featuresBeingUninstalled);
                LogPrereqs("prereqs_extraUininstall", prereqs_extraUininstall);
                AddPrereqsIfNotThereAlready(allPrereqs, prereqs_extraUininstall);
                LogPrereqs("prereqs", allPrereqs);
            }

            // All returns true for an empty list, so an action with no prerequisites also skips
            // the checks page.
            if (allPrereqs.All(p => p.State == TaskState.Complete && p.Outcome == TaskOutcome.Success))
            {
                Logger.Trace("All prerequisites already evaluated to Success");

                OnRequestAdditionalConfig(sender, eventArgs);
                return;
            }

            // Only tasks not already completed with Success are shown and run again.
            var needsEvalPrereq = allPrereqs.Where(p => !(p.State == TaskState.Complete && p.Outcome == TaskOutcome.Success)).ToList();

            LogPrereqs("needsEvalPrereq", needsEvalPrereq);
            ViewModel.SelectedChecksControl.Prerequisites = new ObservableCollection<PrerequisiteVM>(
                needsEvalPrereq.Select(p => new PrerequisiteVM(p)));

            needsEvalPrereq.ForEach(task =>
            {
                task.Reset();
            });

            // Tasks run in order on the worker and stop at the next task boundary after
            // cancellation.
            _backgroundPrerequisitesCheck = new BackgroundPrerequisitesCheck((w) =>
            {
                foreach (var prereq in needsEvalPrereq)
                {
                    if (w.CancellationPending)
                    {
                        return;
                    }
                    prereq.Execute();
                }
            });
            _backgroundPrerequisitesCheck.Execute();
            ViewModel.State = States.ComponentChecks;
        }

        private void LogPrereqs(string title, IEnumerable<ITask> prereqs)
        {
            Logger.Trace("Prerequisites - {0}: {1}", title, String.Join(", ", prereqs.Select(p => p.Title)));
        }

        /// <summary>
        /// Exits at once or after a Yes in the confirmation box. A confirmed exit during an
        /// install, before the Executing page, starts a cleanup uninstall instead; this depends on
        /// the States values being ordered so earlier pages compare lower.
        /// </summary>
        private void OnRequestExit(object sender, RequestExitEventArgs eventArgs)
        {
            if (!eventArgs.AskUser || MessageBox.Show(_mainWindow, "Are you sure the want to quit the installer?",
                GetInstallerTitle(), MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                if (eventArgs.AskUser && Installing && ViewModel.State < States.Executing)
                {
                    StartCleanup();
                }
                else
                {
                    QuitInstaller();
                }
            }
        }

        /// <summary>
        /// Stops the UI dispatcher, which ends Dispatcher.Run in Run.
        /// </summary>
        private static void QuitInstaller()
        {
            UiThreadHelper.Dispatcher.InvokeShutdown();
        }

        /// <summary>
        /// Blocks the caller until the action has run on the UI thread.
        /// </summary>
        private static void OnUiThread(Action action)
        {
            UiThreadHelper.Dispatcher.Invoke(action, DispatcherPriority.Input);
        }

        /// <summary>
        /// Queues the action on the UI thread and returns at once.
        /// </summary>
        private static void OnUiThreadAsnyc(Action action)
        {
            UiThreadHelper.Dispatcher.BeginInvoke(action, DispatcherPriority.Input, new object[] { });
        }

        /// <summary>
        /// Entry point of the UI thread. Silent mode detects and then plans with the command line
        /// action. UI mode builds the wizard and blocks in the dispatcher loop until shutdown. Both
        /// paths return 0.
        /// </summary>
        public int Run()
        {
            Logger.Trace("ALRILIX bootstrapper starting up...");
            if (_noUiMode)
            {
                // The package id must be set before Detect, because detection and plan handlers
                // filter on it.
                _actualPackageId = OsBitness.Is64BitOs ? PackageId64 : PackageId32;
                _bootstrapApp.Engine.Detect();

                StartInstall(_bootstrapApp.Command.Action);
            }
            else
            {
                // Lets UiThreadHelper marshal work from engine and worker threads onto this
                // dispatcher.
                UiThreadHelper.SetDispatcher(Dispatcher.CurrentDispatcher);

                ViewModel = new ViewModels.MainWindowVM
                {
                                                Title = GetInstallerTitle(),
                                                Version = GetInstallerVersion()
                                            };

                ViewModel.RequestExit += OnRequestExit;
                ViewModel.RequestComponentSelection_Upgrade += OnRequestComponentSelection_Upgrade;
                ViewModel.RequestStartInstall += OnRequestStartInstall;
                ViewModel.RequestChange += OnRequestChange;
                ViewModel.RequestRepair += OnRequestRepair;
                ViewModel.RequestUninstall += OnRequestUninstall;
                ViewModel.RequestAdditionalConfig += OnRequestAdditionalConfig;
                ViewModel.RequestMoveBackFromAdditionalConfig += OnRequestMoveBackFromAdditionalConfig;
                ViewModel.RequestMoveNextFromAdditionalConfig += OnRequestMoveNextFromAdditionalConfig;
                ViewModel.RequestIntegrationMode += OnRequestIntegrationMode;
                ViewModel.RequestMoveNextFromIntegrationMode += OnRequestMoveNextFromIntegrationMode;
                ViewModel.RequestProductConfig += OnRequestProductConfig;
                ViewModel.RequestMoveBackFromProductConfig += OnRequestMoveBackFromProductConfig;
                ViewModel.RequestMoveBackFromWebAdminConfig += OnRequestMoveBackFromWebAdminConfig;
                ViewModel.RequestMoveBackFromElasticsearchConfig += OnRequestMoveBackFromElasticsearchConfig;
                ViewModel.RequestIntegrationConfig += OnRequestIntegrationConfig;
                ViewModel.RequestMoveBackFromIntegrationConfig += OnRequestMoveBackFromIntegrationConfig;
                ViewModel.RequestMoveBackFromChecks += OnRequestMoveBackFromChecks;
                ViewModel.RequestProductConfigValidation += OnRequestProductConfigValidation;
                ViewModel.RequestWebAdminConfigValidation += OnRequestWebAdminConfigValidation;
                ViewModel.RequestElasticsearchConfigValidation += OnRequestElasticsearchConfigValidation;
                ViewModel.RequestIntegrationConfigValidation += OnRequestIntegrationConfigValidation;
                ViewModel.RequestMoveBackFromUninstall += OnRequestMoveBackFromUninstall;
                ViewModel.RequestMoveBackFromInstallModeConfirm +=
                    OnRequestMoveBackFromInstallModeConfirm;
                ViewModel.RequestExportLogs += OnRequestExportLogs;
                ViewModel.RequestExitWithError += OnRequestExitWithError;
                ViewModel.RequestReboot += OnRequestReboot;

                string productName = GetInstallerTitle(true) + " " + GetInstallerVersion(true);
                ViewModel.InstallModeSelectionControl.ProductName = productName;
                ViewModel.InstallModeSelectionConfirmControl.ProductName = productName;
                ViewModel.InstallCompleteControl.ProductName = productName;

                // Covers the progress offsets: an install ends near 130 and a cleanup near 150.
                ViewModel.InstallExecutingControl.ProgressMax = 160;

                string currentDir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                if (!String.IsNullOrEmpty(currentDir))
                {
                    ViewModel.LicenseControl.LicenseRtfFile = Path.Combine(currentDir, "touENU.rtf");
                }

                _mainWindow = new MainWindow
                {
                                 DataContext = ViewModel
                             };
                _mainWindow.Show();
                // The handle exists only after Show, and Apply uses it as the parent window.
                _mainWindowHandle = new WindowInteropHelper(_mainWindow).Handle;

                // Detection starts from a worker thread after a 500 ms pause while this thread
                // enters Dispatcher.Run. Detect handlers that touch the UI arrive while the loop
                // is running.
                var w = new BackgroundWorker();
                w.DoWork += (o, args) =>
                {
                    _actualPackageId = OsBitness.Is64BitOs ? PackageId64 : PackageId32;
                    Thread.Sleep(500);
                    _bootstrapApp.Engine.Detect();
                };
                w.RunWorkerAsync();

                Logger.Trace("Starting message pump...");
                // Blocks here until QuitInstaller shuts the dispatcher down.
                Dispatcher.Run();

                Logger.Trace("Message pump shut down.");
            }
            return 0;
        }

        /// <summary>
        /// Validates the Elasticsearch page against the current need status and continues to
        /// component checks when no errors come back.
        /// </summary>
        private void OnRequestElasticsearchConfigValidation(object sender, EventArgs eventArgs)
        {
            var selectedFeatures = GetSelectedFeatures();

            var validations =
                ElasticsearchConfigBootstrapper.ValidateConfigForGui(this.ViewModel.ElasticsearchConfigControl.GetConfig(), selectedFeatures, ElasticsearchConfigNeeded());
            ViewModel.ElasticsearchConfigControl.SetValidation(validations);

            if (validations.Count == 0)
            {
                RequestComponentChecks(sender, eventArgs);
            }
        }

        /// <summary>
        /// On a first visit with nothing remembered, external access defaults to "1" when
        /// Core_Service is not selected. When the prepared page has no fields, it continues to
        /// component checks.
        /// </summary>
        private void OnRequestElasticsearchConfig(object sender, EventArgs eventArgs)
        {
            var selectedFeatures = GetSelectedFeatures();
            var remembered = this.ViewModel.ElasticsearchConfigControl.GetConfig();
            if (remembered == null || !remembered.Any())
            {
                remembered = new Dictionary<ConfigEntry, string>();
                if (!selectedFeatures.Contains("Core_Service"))
                {
                    remembered.Add(ElasticsearchConfig.entry_Elasticsearch_External_Access, "1");
                }
            }

            ElasticsearchConfigStatus esConfigStatus = ElasticsearchConfigNeeded();

            var prepared = ElasticsearchConfigBootstrapper.PrepareConfigForGui(selectedFeatures, GetInstallationMode(), remembered, esConfigStatus);
            ViewModel.ElasticsearchConfigControl.SetConfig(prepared, esConfigStatus);

            if (this.ViewModel.ElasticsearchConfigControl.HasSomeConfig())
            {
                ViewModel.State = States.ElasticsearchConfig;
            }
            else
            {
                RequestComponentChecks(sender, eventArgs);
            }
        }

        /// <summary>
        /// Back from Elasticsearch goes to the last earlier config page that had fields, otherwise
        /// by flow to license, integration config or component selection.
        /// </summary>
        private void OnRequestMoveBackFromElasticsearchConfig(object sender, EventArgs e)
        {
            bool webAdminConfigDisplayed = this.ViewModel.WebAdminConfigControl.HasSomeConfig();
            if (webAdminConfigDisplayed)
            {
                ViewModel.State = States.WebAdminConfig;
            }
            else
            {
                bool productConfigDisplayed = this.ViewModel.ProductConfigControl.HasSomeConfig();
                if (productConfigDisplayed)
                {
                    ViewModel.State = States.ProductConfig;
                }
                else
                {
                    if (Upgrading)
                    {
                        ViewModel.State = States.DisplayLicense;
                    }
                    else if (Installing && IntegrationMode == IntegrationMode.Database && _computerConfig.Count > 0)
                    {
                        ViewModel.State = States.IntegrationConfig;
                    }
                    else
                    {
                        ViewModel.State = States.SelectComponents;
                    }
                }
            }
        }

        private void OnRequestExitWithError(object sender, EventArgs eventArgs)
        {
            DisplayInstallationError();
        }

        /// <summary>
        /// Runs shutdown.exe to restart after one second, without a window, and quits the installer
        /// even if the process did not start.
        /// </summary>
        private void OnRequestReboot(object sender, EventArgs eventArgs)
        {
            var si = new ProcessStartInfo();
            si.WindowStyle = ProcessWindowStyle.Hidden;
            si.CreateNoWindow = true;
            si.RedirectStandardInput = true;
            si.UseShellExecute = false;
            si.FileName = "shutdown.exe";
            si.Arguments = "/r /t 1";

            using (Process p = new Process())
            {
                p.StartInfo = si;
                bool processStarted = p.Start();

                if (!processStarted)
                {
                    Logger.Warn("Unable to initiate reboot. Please reboot manually.");
                }
            }

            QuitInstaller();
        }

        /// <summary>
        /// Copies installation logs, zips them and offers a save dialog on the desktop. CreateNew
        /// fails when the chosen file already exists, and that or any zip failure opens the log
        /// folder instead.
        /// </summary>
        private void OnRequestExportLogs(object sender, EventArgs eventArgs)
        {
            LogsCopying.CopyAlrilixInstallationLogsToLogsDirectory();

            try
            {
                using (var ms = _logFileManager.ZipUpLogFiles())
                {
                    SaveFileDialog save_dialog = new SaveFileDialog()
                                                     {
                                                         Filter = "ZIP files (.zip)|*.zip",
                                                         DefaultExt = ".zip",
                                                         InitialDirectory =
                                                             Environment.GetFolderPath(
                                                                 Environment.SpecialFolder.Desktop),
                                                         FileName =
                                                             String.Format(
                                                                 "{0}_LOGS_{1}.zip",
                                                                     "ESETSECAUTH",
                                                                 DateTime.Now.ToString("yyyyMMdd_HHmmss")),
                                                         AddExtension = true,
                                                         CheckPathExists = true,
                                                     };
                    if (save_dialog.ShowDialog(_mainWindow) == true)
                    {
                        using (var fs = new FileStream(save_dialog.FileName, FileMode.CreateNew, FileAccess.Write))
                        {
                            LogFileManager.CopyStream(ms, fs, Convert.ToInt32(4096));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Error while attempting to ZIP up log files; just opening folder.");
                System.Diagnostics.Process.Start(_logFileManager.LogFolder);
            }
        }

        /// <summary>
        /// raw gives the bare product name for labels; otherwise the window title with " Setup"
        /// appended.
        /// </summary>
        private string GetInstallerTitle(bool raw = false)
        {
            if (raw)
            {
                return "SOLVEREN Secure Authentication";
            }

            return $"{"SOLVEREN Secure Authentication"} Setup";
        }

        /// <summary>
        /// Reads the bundle version from the engine; raw omits the leading "v".
        /// </summary>
        private string GetInstallerVersion(bool raw = false)
        {
            if (raw)
            {
                return _bootstrapApp.Engine.StringVariables["WixBundleVersion"];
            }

            return $"v{_bootstrapApp.Engine.StringVariables["WixBundleVersion"]}";
        }

        /// <summary>
        /// Non-empty values are escaped by the engine before being stored, so they are not expanded
        /// as formatted strings later. Null or empty values are stored unchanged.
        /// </summary>
        private void SetEngineVariable(string name, string value)
        {
            string escaped_value = String.IsNullOrEmpty(value) ? value : _bootstrapApp.Engine.EscapeString(value);
            _bootstrapApp.Engine.StringVariables[name] = escaped_value;
        }
    }
}
