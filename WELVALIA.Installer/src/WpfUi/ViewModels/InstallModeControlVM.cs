/*
 * Maintenance page offering change, repair, remove and exit. Each command only raises its matching
 * request event, so the subscriber decides what happens. Raising an event with no subscriber does
 * nothing.
 */
using System;
using WELVALIA.Installer.WpfUi.Utility;

namespace WELVALIA.Installer.WpfUi.ViewModels
{
    public class InstallModeControlVM : BaseViewModelEx
    {
        public InstallModeControlVM()
        {
            // Each event is raised with this view model as the sender and a new empty EventArgs.
            this.ChangeCommand = new RelayCommand(() => { this.RaiseEvent(this.RequestChange); });
            this.RepairCommand = new RelayCommand(() => { this.RaiseEvent(this.RequestRepair); });
            this.RemoveCommand = new RelayCommand(() => { this.RaiseEvent(this.RequestRemove); });
            this.ExitCommand = new RelayCommand(() => { this.RaiseEvent(this.RequestExit); });
        }

        public RelayCommand ChangeCommand { get; private set; }
        public RelayCommand RepairCommand { get; private set; }
        public RelayCommand RemoveCommand { get; private set; }
        public RelayCommand ExitCommand { get; private set; }

        public event EventHandler RequestChange;
        public event EventHandler RequestRepair;
        public event EventHandler RequestRemove;
        public event EventHandler RequestExit;
    }
}
