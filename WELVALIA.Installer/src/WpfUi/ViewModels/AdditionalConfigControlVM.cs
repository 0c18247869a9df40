/*
 * Backs a wizard page with an uninstall option. Next and Back commands raise MoveNext and MoveBack
 * for the wizard. Bindable properties carry whether a complete uninstall is chosen, whether that
 * choice is enabled, and the reason text shown when it is not.
 */
using WELVALIA.Installer.WpfUi.Utility;
using System;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;

namespace WELVALIA.Installer.WpfUi.ViewModels
{
    public class AdditionalConfigControlVM : BaseViewModel, IWizardControlVM
    {
        public event EventHandler MoveNext;
        public event EventHandler MoveBack;

        public AdditionalConfigControlVM()
        {
            MoveNextCommand = new RelayCommand(() =>
            {
                using (new Helpers.WaitCursor())
                {
                    // Next stays disabled while the MoveNext handlers run under the wait cursor
                    // and is re-enabled once they return; if a handler throws, the cursor is still
                    // restored but NextEnabled stays false.
                    NextEnabled = false;
                    RaiseEvent(MoveNext);
                    NextEnabled = true;
                }
            });
            MoveBackCommand = new RelayCommand(() =>
            {
                RaiseEvent(MoveBack);
            });
        }
        private bool _nextEnabled = true;
        public bool NextEnabled 
        {
            get { return _nextEnabled; }
            set { UpdateAndNotify(ref _nextEnabled, value); }
        }
        public RelayCommand MoveNextCommand { get; set; }
        public RelayCommand MoveBackCommand { get; set; }

        /// <summary>
        /// Starts false, so a complete uninstall has to be chosen explicitly.
        /// </summary>
        private bool _completeUninstall = false;
        public bool Complete_Uninstall
        {
            get { return _completeUninstall; }
            set { UpdateAndNotify(ref _completeUninstall, value); }
        }

        private bool _enabledCompleteUninstall;
        public bool Enabled_Complete_Uninstall
        {
            get { return _enabledCompleteUninstall; }
            set { UpdateAndNotify(ref _enabledCompleteUninstall, value); }
        }

        private string _disabledCompleteUninstallReason;
        public string Disabled_Complete_Uninstall_Reason
        {
            get { return _disabledCompleteUninstallReason; }
            set { UpdateAndNotify(ref _disabledCompleteUninstallReason, value); }
        }
    }
}
