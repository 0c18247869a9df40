/*
 * Groups three child view models for servers, licensing and product version under one object. The
 * constructor creates each one once, so bindings can reach them through its read-only properties.
 */
using System.ComponentModel;
using System.Linq.Expressions;
using WELVALIA.Services.Interfaces.ApiDTOs;

namespace WELVALIA.Management.MMC.UI.ViewModels
{
    public class DomainControlViewModel : ViewModelBase
    {
        public ServersControlViewModel Servers { get; private set; }
        public LicensingControlViewModel License { get; private set; }
        public ProductVersionControlViewModel ProductVersion { get; private set; }

        public DomainControlViewModel()
        {
            Servers = new ServersControlViewModel();
            License = new LicensingControlViewModel();
            ProductVersion = new ProductVersionControlViewModel();
        }
    }
}
