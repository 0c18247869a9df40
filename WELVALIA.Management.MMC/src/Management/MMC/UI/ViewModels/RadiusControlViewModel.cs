using System;
using WELVALIA.Management.MMC.UI.Utility;

namespace WELVALIA.Management.MMC.UI.ViewModels
{
    /// <summary>
    /// Only forwards the Show RADIUS Servers button to whoever handles OnShowRadius.
    /// </summary>
    public class RadiusControlViewModel : ViewModelBase
    {
        public RelayCommand ShowRadiusCommand { get; private set; }
        public event EventHandler OnShowRadius;

        public RadiusControlViewModel()
        {
            ShowRadiusCommand = new RelayCommand(() => RaiseEvent(OnShowRadius));
        }
    }
}
