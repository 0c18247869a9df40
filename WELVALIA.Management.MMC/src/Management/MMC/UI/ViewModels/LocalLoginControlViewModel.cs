/*
 * Groups two child view models, the global local-login model and a computers panel, both created
 * in the constructor. Computers has a public setter and can be replaced by callers;
 * LocalLoginGlobal cannot.
 */
using WELVALIA.Management.MMC.UI.Validation;
using WELVALIA.Services.Interfaces.ApiDTOs;
using Microsoft.Win32;
using System.Windows;


namespace WELVALIA.Management.MMC.UI.ViewModels
{
    internal class LocalLoginControlViewModel : ViewModelBase
    {
        public LocalLoginGlobalControlViewModel LocalLoginGlobal { get; private set; }
        public ComputersControlViewModel Computers { get; set; }

        public LocalLoginControlViewModel()
        {
            this.LocalLoginGlobal = new LocalLoginGlobalControlViewModel();
            this.Computers = new ComputersControlViewModel();
        }
    }
}
