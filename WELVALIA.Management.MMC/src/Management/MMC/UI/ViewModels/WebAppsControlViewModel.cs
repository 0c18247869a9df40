
/*
 * Holds whether each of six web applications is installed, together with a computers view model
 * for each one. The constructor creates all six child models, so they are set from the start
 * unless a caller replaces them through the public setters. Each Installed setter raises a change
 * for every property, not just its own, so bindings refresh everything whenever any flag is set.
 */
namespace WELVALIA.Management.MMC.UI.ViewModels
{
    public class WebAppsControlViewModel : ViewModelBase
    {
        /// <summary>
        /// Backing fields for the six Installed flags, each read and written through its matching
        /// property.
        /// </summary>
        private bool _owaInstalled;
        private bool _ecpInstalled;
        private bool _sharePointInstalled;
        private bool _dynamicsInstalled;
        private bool _rdWebInstalled;
        private bool _rwaInstalled;

        /// <summary>
        /// Setting these raises no change notification, so bindings see a replaced instance only
        /// after a later NotifyAll.
        /// </summary>
        public ComputersControlViewModel OwaComputers { get; set; }
        public ComputersControlViewModel EcpComputers { get; set; }
        public ComputersControlViewModel SharePointComputers { get; set; }
        public ComputersControlViewModel RdwaComputers { get; set; }
        public ComputersControlViewModel DynamicsComputers { get; set; }
        public ComputersControlViewModel RwaComputers { get; set; }

        public WebAppsControlViewModel()
        {
            OwaComputers = new ComputersControlViewModel();
            EcpComputers = new ComputersControlViewModel();
            SharePointComputers = new ComputersControlViewModel();
            RdwaComputers = new ComputersControlViewModel();
            DynamicsComputers = new ComputersControlViewModel();
            RwaComputers = new ComputersControlViewModel();
        }

        public bool OwaInstalled
        {
            get { return _owaInstalled; }
            set
            {
                // Because the field is assigned first, UpdateAndNotify finds the values equal and
                // returns false without raising anything. The NotifyAll below is what tells
                // bindings, and it fires even when the value did not change.
                _owaInstalled = value;
                UpdateAndNotify(ref _owaInstalled, value, () => OwaInstalled);
                NotifyAll();
            }
        }

        public bool EcpInstalled
        {
            get { return _ecpInstalled; }
            set
            {
                // Same sequence as OwaInstalled: the field is set, UpdateAndNotify sees no change,
                // and NotifyAll refreshes every binding.
                _ecpInstalled = value;
                UpdateAndNotify(ref _ecpInstalled, value, () => EcpInstalled);
                NotifyAll();
            }
        }

        public bool SharePointInstalled
        {
            get { return _sharePointInstalled; }
            set
            {
                // Same sequence as OwaInstalled, so setting SharePointInstalled also refreshes
                // every child model binding.
                _sharePointInstalled = value;
                UpdateAndNotify(ref _sharePointInstalled, value, () => SharePointInstalled);
                NotifyAll();
            }
        }

        public bool DynamicsInstalled
        {
            get { return _dynamicsInstalled; }
            set
            {
                // Same sequence as OwaInstalled: assignment, then a no-op UpdateAndNotify, then
                // NotifyAll.
                _dynamicsInstalled = value;
                UpdateAndNotify(ref _dynamicsInstalled, value, () => DynamicsInstalled);
                NotifyAll();
            }
        }
        
        public bool RdWebInstalled
        {
            get { return _rdWebInstalled; }
            set
            {
                // Same sequence as OwaInstalled: assignment, then a no-op UpdateAndNotify, then
                // NotifyAll.
                _rdWebInstalled = value;
                UpdateAndNotify(ref _rdWebInstalled, value, () => RdWebInstalled);
                NotifyAll();
            }
        }

        public bool RwaInstalled
        {
            get { return _rwaInstalled; }
            set
            {
                // Same sequence as OwaInstalled: assignment, then a no-op UpdateAndNotify, then
                // NotifyAll.
                _rwaInstalled = value;
                UpdateAndNotify(ref _rwaInstalled, value, () => RwaInstalled);
                NotifyAll();
            }
        }
    }
}
