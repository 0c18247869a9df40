/*
 * Aggregates a set of prerequisite check view models into one page state. Each item's StateChanged
 * is hooked whenever the collection changes or is replaced. Every change queues a refresh on the
 * UI dispatcher that renotifies OverallState and the properties derived from it and requeries the
 * Next and exit-with-error commands. OverallState rolls individual states up by priority, and
 * CanContinue and HasError read it to enable those two commands.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using WELVALIA.Installer.WpfUi.Helpers;
using WELVALIA.Installer.WpfUi.Utility;

namespace WELVALIA.Installer.WpfUi.ViewModels
{
    public class PrerequisiteControlVM : BaseViewModel, IWizardControlVM
    {
        private ObservableCollection<PrerequisiteVM> _prerequisites;
        private readonly string _title;
        public event EventHandler MoveNext;
        public event EventHandler MoveBack;
        public event EventHandler OnErrorQuit;

        /// <summary>
        /// The parameterless form passes an empty title.
        /// </summary>
        public PrerequisiteControlVM()
            : this("")
        {
        }

        public PrerequisiteControlVM(string title)
        {
            _title = title;
            _prerequisites = new ObservableCollection<PrerequisiteVM>();

            MoveNextCommand = new RelayCommand(
                 () => RaiseEvent(MoveNext),
                 () => CanContinue);

            MoveBackCommand = new RelayCommand(
                 () => RaiseEvent(MoveBack));

            ExitWithErrorCommand = new RelayCommand(
                 () => RaiseEvent(OnErrorQuit),
                 () => HasError);

            _prerequisites.CollectionChanged += PrerequisitesOnCollectionChanged;
        }

        public RelayCommand MoveNextCommand { get; private set; }

        public RelayCommand MoveBackCommand { get; private set; }

        public RelayCommand ExitWithErrorCommand { get; private set; }

        /// <summary>
        /// The getter builds a new sorted copy on every read, ordered by each state's index in
        /// Prerequisite.SortOrder. A state missing from that array gets -1 and sorts first. Items
        /// added to the returned copy never reach _prerequisites.
        /// </summary>
        public ObservableCollection<PrerequisiteVM> Prerequisites 
        { 
            get
            {
                return new ObservableCollection<PrerequisiteVM>(_prerequisites
                    .OrderBy(o => Array.IndexOf(Prerequisite.SortOrder, o.State)));
            }
            set 
            {
                UpdateAndNotify(ref _prerequisites, value, () => Prerequisites);
                // Removing the handler before adding it keeps a single subscription on the new
                // collection. The forced Reset call hooks the items it already holds.
                _prerequisites.CollectionChanged -= PrerequisitesOnCollectionChanged;
                _prerequisites.CollectionChanged += PrerequisitesOnCollectionChanged;
                PrerequisitesOnCollectionChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));

            }
        }

        public string Title { get { return _title; } }

        public Prerequisite.States OverallState 
        { 
            get
            {
                // Priority works as follows: all NotStarted, including an empty list, gives
                // NotStarted, and any Busy or NotStarted left gives Busy. After that come Failure,
                // Warning and Info, else Success. For example, [Success, NotStarted] gives Busy
                // and [Success, Warning, Failure] gives Failure.
                var pres = _prerequisites.Select(vm => vm.State).ToList();
                if (pres.All(s => s == Prerequisite.States.NotStarted)) return Prerequisite.States.NotStarted;
                if (pres.Any(s => s == Prerequisite.States.Busy || s == Prerequisite.States.NotStarted)) return Prerequisite.States.Busy;
                if (pres.Any(s => s == Prerequisite.States.Failure)) return Prerequisite.States.Failure;
                if (pres.Any(s => s == Prerequisite.States.Warning)) return Prerequisite.States.Warning;
                if (pres.Any(s => s == Prerequisite.States.Info)) return Prerequisite.States.Info;
                return Prerequisite.States.Success;
            } 
        }

        public bool ShowWarning 
        { 
            get
            {
                var prerequisiteState = OverallState;
                return ((prerequisiteState == Prerequisite.States.Failure) || (prerequisiteState == Prerequisite.States.Warning));
            } 
        }

        /// <summary>
        /// Empty or unfinished checks and failures block Next, while warnings and info do not.
        /// </summary>
        public bool CanContinue 
        { 
            get
            {
                switch (OverallState)
                {
                    case Prerequisite.States.NotStarted:
                    case Prerequisite.States.Busy:
                    case Prerequisite.States.Failure:
                        return false;

                    case Prerequisite.States.Warning:
                    case Prerequisite.States.Info:
                    case Prerequisite.States.Success:
                        return true;
                }
                return false;
            } 
        }

        public bool HasError
        {
            get 
            {
                switch (OverallState)
                {
                    case Prerequisite.States.NotStarted:
                    case Prerequisite.States.Warning:
                    case Prerequisite.States.Busy:
                    case Prerequisite.States.Success:
                        return false;

                    case Prerequisite.States.Failure:
                        return true;
                }
                return false;
            }
        }


        private void PrerequisitesOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs notifyCollectionChangedEventArgs)
        {
            // Every item is unhooked and rehooked regardless of the change type, so each item now
            // present has exactly one handler.
            foreach (var p in _prerequisites)
            {
                p.StateChanged -= PrerequisiteOnStateChanged;
                p.StateChanged += PrerequisiteOnStateChanged;
            }
        }

        private void PrerequisiteOnStateChanged(object sender, EventArgs eventArgs)
        {
            // The refresh runs later on UiThreadHelper.Dispatcher rather than on the raising
            // thread. Notifying Prerequisites makes bindings fetch a freshly sorted copy.
            UiThreadHelper.Dispatcher.BeginInvoke((Action)(() =>
            {

                Notify(() => OverallState);
                Notify(() => ShowWarning);
                Notify(() => CanContinue);
                Notify(() => HasError);

                Notify(() => Prerequisites);

                MoveNextCommand.RaiseCanExecuteChanged();
                ExitWithErrorCommand.RaiseCanExecuteChanged();
            }));
        }
    }
}
