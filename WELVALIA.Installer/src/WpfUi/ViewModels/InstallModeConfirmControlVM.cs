/*
 * Confirmation page that shows the chosen install mode and a prompt built from that mode and the
 * product name. Next and Back raise MoveNext and MoveBack.
 */
using System;
using WELVALIA.Installer.WpfUi.Utility;

namespace WELVALIA.Installer.WpfUi.ViewModels
{
    public class InstallModeConfirmControlVM : BaseViewModelEx, IWizardControlVM
    {
        private string _installMode = "Install";

        public InstallModeConfirmControlVM()
        {
            this.MoveNextCommand = new RelayCommand(() => { this.RaiseEvent(this.MoveNext); });
            this.MoveBackCommand = new RelayCommand(() => { this.RaiseEvent(this.MoveBack); });
        }

        public string InstallMode
        {
            get { return _installMode; }
            set
            {
                UpdateAndNotify(ref _installMode, value, () => InstallMode);
                // The prompt is notified even when UpdateAndNotify finds the mode unchanged.
                Notify(() => InstallModePrompt);
            }
        }

        public string InstallModePrompt
        {
            // Example: InstallMode "Repair" with product name P gives "Click Repair to repair P.
            // Click back to review or change any of your installation settings."
            get { return "Click "+ this.InstallMode +" to " + this.InstallMode.ToLower() + " " + this.ProductName
                         + ". Click back to review or change any of your installation settings.";
            }
        }

        public EventHandler EventToRaise { get; set; }
        public RelayCommand MoveNextCommand { get; private set; }
        public RelayCommand MoveBackCommand { get; private set; }
        public event EventHandler MoveNext;
        public event EventHandler MoveBack;
    }
}
