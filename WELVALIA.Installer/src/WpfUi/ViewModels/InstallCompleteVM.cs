/*
 * Backs the final installer screen: it derives the title, the title margin and which panels show
 * from the failure, mode and log-export flags, and turns button commands into RequestExit,
 * RequestReboot and RequestExportLogs events for its owner to handle. It also holds a collection
 * of postrequisite view models, sorts them for display and rolls their states up into one overall
 * state. Setting Postrequisites hooks each item's StateChanged event, and each state change is
 * sent to the UI dispatcher to refresh the derived properties. Setters that feed derived values
 * re-notify those values as well, so bindings stay current.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using WELVALIA.Installer.WpfUi.Helpers;
using WELVALIA.Installer.WpfUi.Utility;

namespace WELVALIA.Installer.WpfUi.ViewModels
{
    public class InstallCompleteVM : BaseViewModelEx
    {
        public event EventHandler RequestExit;

        public event EventHandler RequestReboot;

        public event EventHandler RequestExportLogs;

        /// <summary>
        /// The title keeps a 70-unit top margin while no postrequisite list is shown, and moves to
        /// the top once the list appears.
        /// </summary>
        public Thickness TitleMargin => ShowPostrequisites ? new Thickness(0, 0, 0, 20) : new Thickness(0, 70, 0, 20);

        public bool ShowPostrequisites
        {
            // Goes through the Postrequisites getter, so each read builds a sorted copy; after a
            // failure the list is hidden even if it has items.
            get { return Postrequisites.Any() && !InstallationFailed; }
        }

        #region Postrequisits
        private ObservableCollection<PrerequisiteVM> _postrequisites = new ObservableCollection<PrerequisiteVM>();

        #endregion

        private string _title;

        private string _mode = "Installer";

        private bool _installationFailed;

        private bool _prevRebootNotDone;

        private bool _upgradeKnownIssueMayHaveOccurred;

        private bool _rebootRequired;

        private bool _canExportLogs;

        private bool _installerProblemDetected;

        private string _problemDescription;

        public InstallCompleteVM()
        {
            // Exit and No both raise RequestExit, and only Yes raises RequestReboot; ExportLogs
            // can execute only while CanExportLogs is true.
            ExitCommand = new RelayCommand(() => RaiseEvent(RequestExit));
            YesCommand = new RelayCommand(() => RaiseEvent(RequestReboot));
            NoCommand = new RelayCommand(() => RaiseEvent(RequestExit));
            ExportLogsCommand = new RelayCommand(() => RaiseEvent(RequestExportLogs), () => CanExportLogs);
        }

        public string Title
        {
            // A title that was set explicitly wins; otherwise the text is built from the mode,
            // e.g. mode "Installer" with no failure gives "Installer complete", and after a
            // failure "Installer failed". Setting Title back to null returns to the built text.
            get { return _title ?? $"{_mode} {(_installationFailed ? "failed" : "complete")}"; }
            set { UpdateAndNotify(ref _title, value, () => Title); }
        }

        public string Mode
        {
            get { return _mode; }
            set
            {
                UpdateAndNotify(ref _mode, value, () => Mode);
                // Title is built from the mode, so it has to be re-notified here.
                Notify(() => Title);
            }
        }

        public bool InstallationFailed
        {
            get { return _installationFailed; }
            set
            {
                // Title, export-logs visibility, the postrequisite panel and the title margin all
                // read this flag, so each is re-notified.
                UpdateAndNotify(ref _installationFailed, value, () => InstallationFailed);
                Notify(() => Title);
                Notify(() => ShowExportLogs);
                Notify(() => ShowPostrequisites);
                Notify(() => TitleMargin);
            }
        }

        public bool PrevRebootNotDone
        {
            get { return _prevRebootNotDone; }
            set { UpdateAndNotify(ref _prevRebootNotDone, value, () => PrevRebootNotDone); }
        }

        public bool UpgradeKnownIssueMayHaveOccurred
        {
            get { return _upgradeKnownIssueMayHaveOccurred; }
            set { UpdateAndNotify(ref _upgradeKnownIssueMayHaveOccurred, value, () => UpgradeKnownIssueMayHaveOccurred); }
        }

        public bool InstallerProblemDetected
        {
            get { return _installerProblemDetected; }
            set
            {
                UpdateAndNotify(ref _installerProblemDetected, value, () => InstallerProblemDetected);
                Notify(() => Title);
                Notify(() => ShowExportLogs);
            }
        }

        public string ProblemDescription
        {
            get { return _problemDescription; }
            set { UpdateAndNotify(ref _problemDescription, value, () => ProblemDescription); }
        }

        public bool ShowExportLogs
        {
            // Hidden in mode "Uninstallation" and after a failure, whatever CanExportLogs says.
            get { return _mode != "Uninstallation" && CanExportLogs && !InstallationFailed; }
        }

        public bool CanExportLogs
        {
            get { return _canExportLogs; }
            set
            {
                UpdateAndNotify(ref _canExportLogs, value, () => CanExportLogs);
                Notify(() => ShowExportLogs);
                // Makes the export command re-check its CanExecute predicate, which reads this
                // property, so the button enables or disables along with it.
                ExportLogsCommand.RaiseCanExecuteChanged();
            }
        }

        public bool RebootRequired
        {
            get { return _rebootRequired; }
            set { UpdateAndNotify(ref _rebootRequired, value, () => RebootRequired); }
        }

        #region Commands

        public RelayCommand ExitCommand { get; private set; }

        public RelayCommand YesCommand { get; private set; }

        public RelayCommand NoCommand { get; private set; }

        public RelayCommand ExportLogsCommand { get; private set; }

        #endregion

        #region Postrequisites

        public Prerequisite.States OverallState
        {
            get
            {
                // The order of the checks sets the priority. All NotStarted gives NotStarted, and
                // so does an empty list, since All is true for no items. Any item still Busy or
                // NotStarted gives Busy. After that come Failure, Warning and Info in that order,
                // and otherwise Success. For example, {Success, Warning} gives Warning and
                // {NotStarted, Failure} gives Busy.
                var states = _postrequisites.Select(vm => vm.State).ToList();

                if (states.All(s => s == Prerequisite.States.NotStarted))
                    return Prerequisite.States.NotStarted;
                if (states.Any(s => s == Prerequisite.States.Busy || s == Prerequisite.States.NotStarted))
                    return Prerequisite.States.Busy;
                if (states.Any(s => s == Prerequisite.States.Failure))
                    return Prerequisite.States.Failure;
                if (states.Any(s => s == Prerequisite.States.Warning))
                    return Prerequisite.States.Warning;
                if (states.Any(s => s == Prerequisite.States.Info))
                    return Prerequisite.States.Info;
                return Prerequisite.States.Success;
            }
        }

        public ObservableCollection<PrerequisiteVM> Postrequisites
        {
            // Each read returns a new collection ordered by each state's position in
            // Prerequisite.SortOrder; a state missing from it gets index -1 and sorts first. Edits
            // to the returned copy never reach _postrequisites.
            get { return new ObservableCollection<PrerequisiteVM>(_postrequisites.OrderBy(o => Array.IndexOf(Prerequisite.SortOrder, o.State))); }
            set
            {
                UpdateAndNotify(ref _postrequisites, value, () => Postrequisites);
                Notify(() => ShowPostrequisites);
                Notify(() => TitleMargin);

                // Subscribe to each View Model's State Changed event to push view updates
                _postrequisites.CollectionChanged -= PostrequisitesOnCollectionChanged;
                _postrequisites.CollectionChanged += PostrequisitesOnCollectionChanged;

                // The simulated Reset subscribes the items already in the new collection, because
                // no CollectionChanged event fires for them.
                PostrequisitesOnCollectionChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            }
        }

        public bool ShowWarning
        {
            // True only when the rolled-up state is Failure or Warning; while any item is still
            // running or not started the state is Busy, so no warning shows.
            get { return OverallState == Prerequisite.States.Failure || OverallState == Prerequisite.States.Warning; }
        }

        private void PostrequisitesOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs notifyCollectionChangedEventArgs)
        {
            // Subscribe to each View Model's State Changed event to push view updates
            foreach (var postrequisite in _postrequisites)
            {
                // Runs over every item on each change; the -= before += keeps at most one handler
                // per item however often this runs.
                postrequisite.StateChanged -= PostrequisiteOnStateChanged;
                postrequisite.StateChanged += PostrequisiteOnStateChanged;
            }
        }

        private void PostrequisiteOnStateChanged(object sender, EventArgs eventArgs)
        {
            // The notifications are queued on the UI dispatcher without blocking the caller, so
            // bindings refresh on the UI thread. Postrequisites is re-notified because its getter
            // re-sorts, so the order on screen follows the new states.
            UiThreadHelper.Dispatcher.BeginInvoke(new Action(() =>
                                                  {
                                                      Notify(() => OverallState);
                                                      Notify(() => ShowWarning);
                                                      Notify(() => Postrequisites);
                                                  }), DispatcherPriority.Normal);
        }

        #endregion
    }
}
