/*
 * Wizard page with Next and Back commands that raise MoveNext and MoveBack. While MoveNext
 * handlers run, a wait cursor is shown and NextEnabled is false, so a bound Next button is
 * disabled during the step.
 */
using System;
using WELVALIA.Installer.WpfUi.Helpers;
using WELVALIA.Installer.WpfUi.Utility;

namespace WELVALIA.Installer.WpfUi.ViewModels
{
    public class CanUninstallVM : BaseViewModel, IWizardControlVM
    {
        private bool _nextEnabled = true;
        
        public CanUninstallVM()
        {
            this.MoveNextCommand = new RelayCommand(() =>
                {
                    using (new WaitCursor())
                    {
                        // Handlers run synchronously between these two assignments; NextEnabled is
                        // set back to true only after they return normally.
                        this.NextEnabled = false;
                        this.RaiseEvent(this.MoveNext);
                        this.NextEnabled = true;
                    }
                }
            );
            // Back raises its event directly, with no cursor change and no disabling.
            this.MoveBackCommand = new RelayCommand(() => { this.RaiseEvent(this.MoveBack); });
        }

        public bool NextEnabled
        {
            get { return _nextEnabled; }
            set
            {
                UpdateAndNotify(ref _nextEnabled, value, () => NextEnabled);
            }
        }

        public RelayCommand MoveNextCommand { get; private set; }
        public RelayCommand MoveBackCommand { get; private set; }
        public event EventHandler MoveNext;
        public event EventHandler MoveBack;
    }
}
