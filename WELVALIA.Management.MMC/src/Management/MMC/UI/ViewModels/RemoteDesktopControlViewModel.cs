namespace WELVALIA.Management.MMC.UI.ViewModels
{
    /// <summary>
    /// Holds its own computers view, separate from the one on the local-login page.
    /// </summary>
    internal class RemoteDesktopControlViewModel : ViewModelBase
    {
        public ComputersControlViewModel Computers { get; private set; }

        public RemoteDesktopControlViewModel()
        {
            this.Computers = new ComputersControlViewModel();
        }
    }
}
