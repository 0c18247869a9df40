/*
 * Wraps one ITask for display, passing its title, messages and links through. On every read it
 * turns the task's TaskState and TaskOutcome into a Prerequisite.States value. When the task
 * reports a state change, all bindings are refreshed and StateChanged is raised for the containing
 * page. Each link command is enabled only for a non-null link in Info, Warning or Failure, and the
 * link visibilities follow that same test.
 */
using System;
using System.Diagnostics;
using System.Windows;
using WELVALIA.Installer.Shared.Tasks;
using NLog;

namespace WELVALIA.Installer.WpfUi.ViewModels
{
    public class PrerequisiteVM : BaseViewModel
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        private readonly ITask _prerequisite;

        public event EventHandler StateChanged;

        public PrerequisiteVM(ITask prerequisite)
        {
            _prerequisite = prerequisite;
            _prerequisite.StateChanged += PrerequisiteOnStateChanged;
            MoreInfoLinkCommand = new Utility.RelayCommand(
                () => OpenLink(MoreInfoLink),
                () => MoreInfoLink != null && (State == Prerequisite.States.Info || State == Prerequisite.States.Warning || State == Prerequisite.States.Failure));
            
            HyperLinkInTextLinkCommand = new Utility.RelayCommand(
                () => OpenLink(HyperLinkInText),
                () => HyperLinkInText != null && (State == Prerequisite.States.Info || State == Prerequisite.States.Warning || State == Prerequisite.States.Failure));

        }

        /// <summary>
        /// Errors from opening the link are logged as a warning and not rethrown. A null link fails
        /// at ToString inside the try, so the log shows NULL.
        /// </summary>
        private static void OpenLink(Uri link)
        {
            string linkString = null;
            try
            {
                linkString = link.ToString();
                Process.Start(linkString);
            }
            catch (Exception exception)
            {
                Logger.Warn(exception, "Exception while attempting to open link: {0}", linkString ?? "NULL");
            }
        }

        private void PrerequisiteOnStateChanged(object sender, ChangedEventArgs<TaskState> changedEventArgs)
        {
            // This item's bindings are refreshed first, so listeners reacting to StateChanged read
            // current values.
            NotifyAll();
            RaiseEvent(StateChanged);
         }

        /// <summary>
        /// Computed from the task on each read, with no cached copy.
        /// </summary>
        public Prerequisite.States State { get { return DetermineState(_prerequisite); } }

        public string FirstPartMessage { get { return _prerequisite.FirstPartMessage; } }

        public string SecondPartMessage { get { return _prerequisite.SecondPartMessage; } }

        /// <summary>
        /// A null or empty message collapses its text element.
        /// </summary>
        public Visibility FirstPartMessageVisibility { get { return string.IsNullOrEmpty(FirstPartMessage)?Visibility.Collapsed:Visibility.Visible; } }
        public Visibility SecondPartMessageVisibility { get { return string.IsNullOrEmpty(SecondPartMessage)?Visibility.Collapsed:Visibility.Visible; } }

        public string Title { get { return _prerequisite.Title; } }

        public Visibility MoreInfoLinkVisibility
        {
            get { return (MoreInfoLinkCommand.CanExecute(null)) ? Visibility.Visible : Visibility.Collapsed; }
        }

        public Visibility HyperLinkInTextVisibility
        {
            get { return (HyperLinkInTextLinkCommand.CanExecute(null)) ? Visibility.Visible : Visibility.Collapsed; }
        }

        public Uri MoreInfoLink { get { return _prerequisite.MoreInformationLink; } }
        
        public Uri HyperLinkInText { get { return _prerequisite.HyperLinkInText; } }

        public Utility.RelayCommand MoreInfoLinkCommand { get; private set; }
        
        public Utility.RelayCommand HyperLinkInTextLinkCommand { get; private set; }
        /// <summary>
        /// Any Complete outcome other than Success, Warning or Info, and any TaskState other than
        /// the three listed, falls through to Failure. For example, Complete with Warning gives
        /// Warning, while Complete with an unlisted outcome gives Failure.
        /// </summary>
        private static Prerequisite.States DetermineState(ITask prerequisite)
        {
            switch (prerequisite.State)
            {
                case TaskState.NotStarted:
                    return Prerequisite.States.NotStarted;
                case TaskState.Busy:
                    return Prerequisite.States.Busy;
                case TaskState.Complete:
                    switch (prerequisite.Outcome)
                    {
                        case TaskOutcome.Success:
                            return Prerequisite.States.Success;
                        case TaskOutcome.Warning:
                            return Prerequisite.States.Warning;
                        case TaskOutcome.Info:
                            return Prerequisite.States.Info;
                    }
                    break;
            }

            return Prerequisite.States.Failure;
        }
    }
}
