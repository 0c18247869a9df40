/*
 * Drives the installer wizard's main window. The constructor creates one view model per page and
 * subscribes to each page's MoveNext, MoveBack and exit events. Each signal is then routed either
 * to a direct State change or to one of the public Request events, whose subscriber decides what
 * happens next. Which route a handler takes often depends on UiFlowMode, so that property must be
 * set before the user starts navigating. State is the value the window binds to, and its setter
 * also refreshes IsInitializing.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Threading;
using WELVALIA.Installer.Shared;
using WELVALIA.Installer.WpfUi.Utility;

namespace WELVALIA.Installer.WpfUi.ViewModels
{
    public class MainWindowVM : BaseViewModel
    {
        /// <summary>
        /// RequestExit carries a flag. The handlers here pass true from the close button in every
        /// state except ExecuteComplete, and from the mode and license pages. They pass false from
        /// the completion page.
        /// </summary>
        public event EventHandler<RequestExitEventArgs> RequestExit;
        /// <summary>
        /// Each of these is only a signal: the handlers below raise most of them with null
        /// arguments, and the subscriber decides which page or validation follows.
        /// </summary>
        public event EventHandler RequestStartInstall;
        public event EventHandler RequestChange;
        public event EventHandler RequestRepair;
        public event EventHandler RequestUninstall;
        public event EventHandler RequestAdditionalConfig;
        public event EventHandler RequestMoveBackFromAdditionalConfig;
        public event EventHandler RequestMoveNextFromAdditionalConfig;
        public event EventHandler RequestComponentSelection_Upgrade;
        public event EventHandler RequestIntegrationMode;
        public event EventHandler RequestMoveNextFromIntegrationMode;
        public event EventHandler RequestIntegrationConfig;
        public event EventHandler RequestProductConfig;
        public event EventHandler RequestMoveBackFromProductConfig;
        public event EventHandler RequestMoveBackFromWebAdminConfig;
        public event EventHandler RequestMoveBackFromElasticsearchConfig;
        public event EventHandler RequestMoveBackFromChecks;
        public event EventHandler RequestIntegrationConfigValidation;
        public event EventHandler RequestMoveBackFromIntegrationConfig;
        public event EventHandler RequestProductConfigValidation;
        public event EventHandler RequestWebAdminConfigValidation;
        public event EventHandler RequestElasticsearchConfigValidation;
        public event EventHandler RequestMoveBackFromUninstall;
        public event EventHandler RequestMoveBackFromInstallModeConfirm;
        public event EventHandler RequestExportLogs;
        public event EventHandler RequestExitWithError;
        public event EventHandler RequestReboot;

        /// <summary>
        /// _state starts at the enum default until State is assigned, and the close command reads
        /// the field directly when it runs.
        /// </summary>
        private States _state;
        private string _title;
        /// <summary>
        /// Initial version text, shown until something assigns Version through its notifying
        /// setter.
        /// </summary>
        private string _version = "v1.2.3.aabbccd4";
        private bool _licenseAccepted;
        private ObservableCollection<StateListItem> _stateList;

        public MainWindowVM()
        {
            // Only two entries are seeded, for Initializing and ExecuteComplete, and the StateList
            // setter can replace the whole list.
            _stateList = new ObservableCollection<StateListItem>
            {
                new StateListItem(States.Initializing, "Init"),
                new StateListItem(States.ExecuteComplete, "Done"),
            };

            // The flag is computed when the command runs, not at construction. Closing during
            // StartupChecks yields true, while closing once _state is ExecuteComplete yields
            // false.
            CloseWindowCommand = new RelayCommand(
                () => RaiseEvent(RequestExit, this, new RequestExitEventArgs(_state != States.ExecuteComplete))
                );

            // The license text comes from a relative resource path, and this page's Next and Back
            // handlers are the only places that change LicenseAccepted.
            LicenseControl = new LicenseControlVM
            {
                LicenseRtfFile = "Resources/touENU.rtf",
            };

            LicenseControl.MoveNext += LicenseControlOnMoveNext;
            LicenseControl.MoveBack += LicenseControlOnMoveBack;

            IntegrationModeControl = new IntegrationModeControlVM();
            IntegrationModeControl.MoveNext += IntegrationModeControlOnMoveNext;
            IntegrationModeControl.MoveBack += IntegrationModeControlOnMoveBack;

            // Two separate PrerequisiteControlVM instances are built, this one and the later
            // requirement checks. Both send their error quit to the same ExitWithError handler,
            // but their Next and Back handlers differ.
            PrerequisiteControlVM startupChecksControlVM = new PrerequisiteControlVM("Performing startup checks...");
            startupChecksControlVM.MoveBack += StartupChecksControlOnMoveBack;
            startupChecksControlVM.MoveNext += StartupChecksControlOnMoveNext;
            startupChecksControlVM.OnErrorQuit += ExitWithError;

            StartupChecksControl = startupChecksControlVM;

            InstallModeSelectionControl = new InstallModeControlVM();
            InstallModeSelectionControl.RequestChange += InstallModeSelectionControlOnChange;
            InstallModeSelectionControl.RequestRepair += InstallModeSelectionControlOnRepair;
            InstallModeSelectionControl.RequestRemove += InstallModeSelectionControlOnRemove;
            // The mode page's exit goes to ExitAfterAskingUser, which passes true, unlike the
            // completion page further down, which passes false.
            InstallModeSelectionControl.RequestExit += ExitAfterAskingUser;

            InstallModeSelectionConfirmControl = new InstallModeConfirmControlVM();
            InstallModeSelectionConfirmControl.MoveBack += InstallModeConfirmControlOnMoveBack;
            InstallModeSelectionConfirmControl.MoveNext += InstallModeConfirmControlOnMoveNext;

            ComponentSelectionControl = new ComponentSelectionControlVM();
            ComponentSelectionControl.MoveBack += ComponentSelectionControlOnMoveBack;
            ComponentSelectionControl.MoveNext += ComponentSelectionControlOnMoveNext;

            IntegrationConfigControl = new IntegrationConfigControlVM();
            IntegrationConfigControl.MoveBack += IntegrationConfigControlOnMoveBack;
            IntegrationConfigControl.MoveNext += IntegrationConfigControlOnMoveNext;

            ProductConfigControl = new ProductConfigControlVM();
            ProductConfigControl.MoveBack += ProductConfigControlOnMoveBack;
            ProductConfigControl.MoveNext += ProductConfigControlOnMoveNext;

            WebAdminConfigControl = new WebAdminConfigControlVM();
            WebAdminConfigControl.MoveBack += WebAdminConfigControlOnMoveBack;
            WebAdminConfigControl.MoveNext += WebAdminConfigControlOnMoveNext;

            ElasticsearchConfigControl = new ElasticsearchConfigControlVM();
            ElasticsearchConfigControl.MoveBack += ElasticsearchConfigControlOnMoveBack;
            ElasticsearchConfigControl.MoveNext += ElasticsearchConfigControlOnMoveNext;

            PrerequisiteControlVM selectedChecksControlVM = new PrerequisiteControlVM("Checking requirements...");
            selectedChecksControlVM.MoveNext += SelectedChecksControlOnMoveNext;
            selectedChecksControlVM.MoveBack += SelectedChecksControlOnMoveBack;
            selectedChecksControlVM.OnErrorQuit += ExitWithError;

            SelectedChecksControl = selectedChecksControlVM;

            InstallExecutingControl = new InstallExecutingControlVM();

            // Log export starts disabled here. Forwarded export and reboot requests keep the
            // completion page's own sender and arguments rather than substituting this view model.
            InstallCompleteControl = new InstallCompleteVM
            {
                CanExportLogs = false
            };
            InstallCompleteControl.RequestExit += ExitWithoutAskingUser;
            InstallCompleteControl.RequestExportLogs += (sender, args) => RaiseEvent(RequestExportLogs, sender, args);
            InstallCompleteControl.RequestReboot += (sender, args) => RaiseEvent(RequestReboot, sender, args);
            
            CanUninstallControl = new CanUninstallVM();
            CanUninstallControl.MoveBack += CanUninstallControlOnMoveBack;
            CanUninstallControl.MoveNext += CanUninstallControlOnMoveNext;

            AdditionalConfigControl = new AdditionalConfigControlVM();
            AdditionalConfigControl.MoveBack += AdditionalConfigControlOnMoveBack;
            AdditionalConfigControl.MoveNext += AdditionalConfigControlOnMoveNext;
            // The flow mode starts at the enum default, so branches keyed on Install or
            // Upgrade depend on which member that is until someone sets UiFlowMode.
            UiFlowMode = default(InstallerFlowMode);
        }
        /// <summary>
        /// Next on each config page only asks for validation and does not change State here, so
        /// moving on is left to whoever handles the validation event.
        /// </summary>
        private void ElasticsearchConfigControlOnMoveNext(object sender, EventArgs e)
        {
            RaiseEvent(RequestElasticsearchConfigValidation, null);
        }

        private void ElasticsearchConfigControlOnMoveBack(object sender, EventArgs e)
        {
            RaiseEvent(RequestMoveBackFromElasticsearchConfig, null);
        }

        /// <summary>
        /// Shared by both prerequisite pages. It drops the sender, so listeners of
        /// RequestExitWithError cannot tell which check page raised it.
        /// </summary>
        private void ExitWithError(object sender, EventArgs eventArgs)
        {
            RaiseEvent(RequestExitWithError, null);
        }
        
        /// <summary>
        /// Component selection's Next always leads to RequestIntegrationConfig, whatever the flow
        /// mode.
        /// </summary>
        private void ComponentSelectionControlOnMoveNext(object sender, EventArgs eventArgs)
        {
            RaiseEvent(RequestIntegrationConfig, null);
        }
        
        /// <summary>
        /// In Upgrade the additional config page is skipped, so the handler raises the same
        /// event that page would raise on Next.
        /// </summary>
        private void SelectedChecksControlOnMoveNext(object sender, EventArgs eventArgs)
        {
            if (UiFlowMode == InstallerFlowMode.Upgrade)
                RaiseEvent(RequestMoveNextFromAdditionalConfig, null);
            else
                RaiseEvent(RequestAdditionalConfig, null);
        }

        private void SelectedChecksControlOnMoveBack(object sender, EventArgs eventArgs)
        {
            RaiseEvent(RequestMoveBackFromChecks, null);
        }

        private void StartupChecksControlOnMoveNext(object sender, EventArgs eventArgs)
        {
            // In Upgrade the first event sets up component selection for an upgrade and the
            // second opens product config. They stay in this order so the selection exists before
            // the next page.
            if (UiFlowMode == InstallerFlowMode.Upgrade)
            {
                RaiseEvent(RequestComponentSelection_Upgrade, null);
                RaiseEvent(RequestProductConfig, null);
            }
            else
            {
                State = States.SelectComponents;
            }
        }

        private void InstallModeConfirmControlOnMoveBack(object sender, EventArgs eventArgs)
        {
            RaiseEvent(RequestMoveBackFromInstallModeConfirm, null);
        }

        private void InstallModeConfirmControlOnMoveNext(object sender, EventArgs eventArgs)
        {
            RaiseEvent(ExecuteInstaller);
        }

        /// <summary>
        /// Flow modes without a case here leave State unchanged and the component selection intact.
        /// </summary>
        private void ComponentSelectionControlOnMoveBack(object sender, EventArgs eventArgs)
        {
            switch (UiFlowMode)
            {
                case InstallerFlowMode.Install:
                    State = States.StartupChecks;
                    break;
                case InstallerFlowMode.Upgrade:
                    State = States.DisplayLicense;
                    break;
                case InstallerFlowMode.Modify:
                    // In Modify the selection is cleared so a later choice on the mode page
                    // does not inherit it.
                    ComponentSelectionControl.SelectedComponents.Clear();
                    State = States.InstallModeSelection;
                    break;
            }
        }

        private void IntegrationConfigControlOnMoveBack(object sender, EventArgs eventArgs)
        {
            RaiseEvent(RequestMoveBackFromIntegrationConfig, null);
        }

        private void IntegrationConfigControlOnMoveNext(object sender, EventArgs eventArgs)
        {
            RaiseEvent(RequestIntegrationConfigValidation, null);
        }

        private void ProductConfigControlOnMoveBack(object sender, EventArgs eventArgs)
        {
            RaiseEvent(RequestMoveBackFromProductConfig, null);
        }

        private void ProductConfigControlOnMoveNext(object sender, EventArgs eventArgs)
        {
            RaiseEvent(RequestProductConfigValidation, null);
        }

        private void WebAdminConfigControlOnMoveBack(object sender, EventArgs eventArgs)
        {
            RaiseEvent(RequestMoveBackFromWebAdminConfig, null);
        }

        private void WebAdminConfigControlOnMoveNext(object sender, EventArgs eventArgs)
        {
            RaiseEvent(RequestWebAdminConfigValidation, null);
        }

        private void CanUninstallControlOnMoveBack(object sender, EventArgs eventArgs)
        {
            RaiseEvent(RequestMoveBackFromUninstall, null);
        }

        /// <summary>
        /// Confirming uninstall goes straight to execution with no validation event, the same path
        /// as the install mode confirm page.
        /// </summary>
        private void CanUninstallControlOnMoveNext(object sender, EventArgs eventArgs)
        {
            RaiseEvent(ExecuteInstaller);
        }

        private void AdditionalConfigControlOnMoveBack(object sender, EventArgs eventArgs)
        {
            RaiseEvent(RequestMoveBackFromAdditionalConfig, null);
        }

        /// <summary>
        /// This is the same event the selected-checks handler raises directly in Upgrade, so its
        /// subscriber can receive it from either page.
        /// </summary>
        private void AdditionalConfigControlOnMoveNext(object sender, EventArgs eventArgs)
        {
            RaiseEvent(RequestMoveNextFromAdditionalConfig, null);
        }

        private void ExitAfterAskingUser(object sender, EventArgs eventArgs)
        {
            RaiseEvent(RequestExit, this, new RequestExitEventArgs(true));
        }

        private void ExitWithoutAskingUser(object sender, EventArgs eventArgs)
        {
            RaiseEvent(RequestExit, this, new RequestExitEventArgs(false));
        }

        /// <summary>
        /// RequestStartInstall is raised only from here, and both the install mode confirm page and
        /// the uninstall page reach it through this handler.
        /// </summary>
        private void ExecuteInstaller(object sender, EventArgs eventArgs)
        {
            RaiseEvent(RequestStartInstall);
        }

        /// <summary>
        /// Back from startup checks goes to integration mode only in Install. Every other mode
        /// returns to the license page.
        /// </summary>
        private void StartupChecksControlOnMoveBack(object sender, EventArgs eventArgs)
        {
            if (UiFlowMode == InstallerFlowMode.Install)
                State = States.IntegrationMode;
            else
                State = States.DisplayLicense;
        }

        /// <summary>
        /// Change, Repair and Remove from the mode page are forwarded as RequestChange,
        /// RequestRepair and RequestUninstall. Note that Remove maps to the Uninstall event name.
        /// </summary>
        private void InstallModeSelectionControlOnChange(object sender, EventArgs eventArgs)
        {
            RaiseEvent(RequestChange);
        }

        private void InstallModeSelectionControlOnRepair(object sender, EventArgs eventArgs)
        {
            RaiseEvent(RequestRepair);
        }

        private void InstallModeSelectionControlOnRemove(object sender, EventArgs eventArgs)
        {
            RaiseEvent(RequestUninstall);
        }

        /// <summary>
        /// Acceptance is withdrawn first, so LicenseAccepted is already false when RequestExit is
        /// raised, whatever the listener then does.
        /// </summary>
        private void LicenseControlOnMoveBack(object sender, EventArgs eventArgs)
        {
            LicenseAccepted = false;
            ExitAfterAskingUser(sender, eventArgs);
        }
        
        private void LicenseControlOnMoveNext(object sender, EventArgs eventArgs)
        {
            // Acceptance is recorded before branching. In any flow mode besides Install and
            // Upgrade nothing else happens here.
            LicenseAccepted = true;
            
            switch (UiFlowMode)
            {
                case InstallerFlowMode.Install:
                    RaiseEvent(RequestIntegrationMode, null);
                    break;
                case InstallerFlowMode.Upgrade:
                    RaiseEvent(RequestComponentSelection_Upgrade, null);
                    RaiseEvent(RequestProductConfig, null);
                    break;
            }
        }

        /// <summary>
        /// Unlike Next, which raises an event, Back from integration mode sets State itself.
        /// </summary>
        private void IntegrationModeControlOnMoveBack(object sender, EventArgs eventArgs)
        {
            State = States.DisplayLicense;
        }

        private void IntegrationModeControlOnMoveNext(object sender, EventArgs eventArgs)
        {
            RaiseEvent(RequestMoveNextFromIntegrationMode, null);
        }
        /// <summary>
        /// A plain auto-property that raises no change notification. The handlers read it only at
        /// the moment a button is pressed, so changing it affects only later navigation.
        /// </summary>
        public InstallerFlowMode UiFlowMode { get; set; }
        public string Title { get { return _title; } set { UpdateAndNotify(ref _title, value, () => Title); } }

        public string Version { get { return _version; } set { UpdateAndNotify(ref _version, value, () => Version); } }

        public bool LicenseAccepted { get { return _licenseAccepted; } set { UpdateAndNotify(ref _licenseAccepted, value, () => LicenseAccepted); } }

        /// <summary>
        /// Derived from State with no field of its own. The State setter raises its notification.
        /// </summary>
        public bool IsInitializing { get { return (State == States.Initializing); } }

        public States State
        {
            get { return _state; }
            set
            {
                // The old value is captured before UpdateAndNotify overwrites _state, so the check
                // below can detect a move out of Initializing. For example, going from
                // Initializing to DisplayLicense notifies IsInitializing, but going from
                // DisplayLicense to StartupChecks does not.
                States previousState = _state;
                UpdateAndNotify(ref _state, value, () => State);

                if ((previousState == States.Initializing) || (value == States.Initializing))
                {
                    Notify(() => IsInitializing);
                }
            }
        }

        public ObservableCollection<StateListItem> StateList { get { return _stateList; } set{UpdateAndNotify(ref _stateList, value, ()=>StateList);} }

        /// <summary>
        /// This property and the page view model properties below have private setters and are
        /// assigned only in the constructor, so the subscriptions made there stay on the instances
        /// the view binds to.
        /// </summary>
        public RelayCommand CloseWindowCommand { get; private set; }

        public LicenseControlVM LicenseControl { get; private set; }

        public IntegrationModeControlVM IntegrationModeControl { get; private set; }

        public PrerequisiteControlVM StartupChecksControl { get; private set; }

        public InstallModeControlVM InstallModeSelectionControl { get; private set; }

        public InstallModeConfirmControlVM InstallModeSelectionConfirmControl { get; private set; }

        public ComponentSelectionControlVM ComponentSelectionControl { get; private set; }

        public PrerequisiteControlVM SelectedChecksControl { get; private set; }

        public IntegrationConfigControlVM IntegrationConfigControl { get; private set; }

        public ProductConfigControlVM ProductConfigControl { get; private set; }

        public WebAdminConfigControlVM WebAdminConfigControl { get; private set; }

        public ElasticsearchConfigControlVM ElasticsearchConfigControl { get; private set; }

        public InstallExecutingControlVM InstallExecutingControl { get; private set; }

        public InstallCompleteVM InstallCompleteControl { get; private set; }

        public CanUninstallVM CanUninstallControl { get; private set; }

        public AdditionalConfigControlVM AdditionalConfigControl { get; private set; }
        /// <summary>
        /// Pairs a state with a display title for StateList. Both values are fixed at construction.
        /// </summary>
        public class StateListItem
        {
            public StateListItem(States state, string title)
            {
                State = state;
                Title = title;
            }

            public States State { get; private set; }

            public string Title { get; private set; }
        }
    }

}
