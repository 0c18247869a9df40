/*
 * Base for form views that host a WPF control: the view's Control is a WpfHostFor<TControl>, and
 * the view model is the hosted control's DataContext.
 */
using System;
using System.ComponentModel;
using System.Windows.Controls;
using Microsoft.ManagementConsole;

namespace WELVALIA.Management.MMC.WpfInterop
{
    public class WpfFormViewFor<TControl,TControlViewModel> : WelvaliaFormView
        where TControl : UserControl, new()
        where TControlViewModel : INotifyPropertyChanged, new()
    {
        private bool _initialized;
        
        /// <summary>
        /// Each view gets a new view model, handed to its control.
        /// </summary>
        protected override void OnInitialize(AsyncStatus status)
        {
            base.OnInitialize(status);
            // Set before the view model is assigned, because the setter goes through WpfControl,
            // which throws while this is false.
            _initialized = true;
            ViewModel = new TControlViewModel();
        }

        public TControl WpfControl
        {
            get
            {
                if (!_initialized)
                {
                    throw new InvalidOperationException("Hosted WPF control is not yet initialized");
                }

                // The cast holds because WpfScopeNodeFor declares WpfHostFor<TControl> as the
                // view's control type.
                return ((WpfHostFor<TControl>) Control).HostedControl;
            }
        }

        public TControlViewModel ViewModel
        {
            get { return (TControlViewModel)WpfControl.DataContext; }
            set { WpfControl.DataContext = value; }
        }
    }
}
