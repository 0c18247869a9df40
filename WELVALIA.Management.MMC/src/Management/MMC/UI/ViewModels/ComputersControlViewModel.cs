/*
 * Exposes one command whose execution only raises OnShowComputers, so what showing computers does
 * is left to the event's subscribers.
 */
using WELVALIA.Management.MMC.UI.Utility;
using WELVALIA.Services.Connector;
using System;


namespace WELVALIA.Management.MMC.UI.ViewModels
{
    public class ComputersControlViewModel : ViewModelBase
    {
        public RelayCommand ShowComputersCommand { get; private set; }
        public event EventHandler OnShowComputers;

        public ComputersControlViewModel()
        {
            ShowComputersCommand = new RelayCommand(() => RaiseEvent(OnShowComputers));
        }
    }
}
