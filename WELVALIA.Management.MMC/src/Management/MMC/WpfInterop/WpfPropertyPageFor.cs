/*
 * Base for property pages that host a WPF control at a fixed size, 354 by 378 unless given. Unlike
 * WpfFormViewFor it creates no view model; callers assign ViewModel, which becomes the hosted
 * control's DataContext.
 */
using System.ComponentModel;
using System.Windows.Controls;

namespace WELVALIA.Management.MMC.WpfInterop
{
    public class WpfPropertyPageFor<TControl, TControlViewModel> : WelvaliaPropertyPage
        where TControl : UserControl, new ()
        where TControlViewModel : INotifyPropertyChanged
    {
        public WpfPropertyPageFor(int width = 354, int height = 378)
        {
            Control = new WpfHostFor<TControl>(width, height);
        }

        public TControlViewModel ViewModel
        {
            get { return (TControlViewModel)WpfControl.DataContext; }
            set { WpfControl.DataContext = value; }
        }

        /// <summary>
        /// The page's control, as the WPF host it is.
        /// </summary>
        public new WpfHostFor<TControl> Control
        {
            // new hides the base property with a typed one; assigning a control of another type
            // makes this getter throw.
            get { return (WpfHostFor<TControl>)base.Control; }
            set { base.Control = value; }
        }

        public TControl WpfControl
        {
            get { return ((WpfHostFor<TControl>)Control).HostedControl; }
        }
    }
}
