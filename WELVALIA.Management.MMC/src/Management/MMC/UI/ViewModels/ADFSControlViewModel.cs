/*
 * View model for the ADFS panel: it owns a computers list view model and a flag for whether the
 * adapter is installed.
 */
using System.Linq.Expressions;

namespace WELVALIA.Management.MMC.UI.ViewModels
{
    public class ADFSControlViewModel : ViewModelBase
    {
        /// <summary>
        /// Built once in the constructor; the private setter keeps the same instance for the life
        /// of the view model.
        /// </summary>
        public ComputersControlViewModel Computers { get; private set; }

        public ADFSControlViewModel()
        {
            Computers = new ComputersControlViewModel();
        }

        private bool _adfsAdapterInstalled;
        public bool ADFSAdapterInstalled
        {
            set
            {
                _adfsAdapterInstalled = value;
                UpdateAndNotify<bool>(ref _adfsAdapterInstalled, value, () => ADFSAdapterInstalled);
                NotifyAll();
            }
            get { return _adfsAdapterInstalled; }
        }
    }
}
