/*
 * Holds the collection of per-machine entries a view binds to, each a MachineTiedControlViewModel
 * carrying its own enabled and non-2FA flags.
 */
namespace WELVALIA.Management.MMC.UI.ViewModels.ADFS
{
  using System.Collections.ObjectModel;

  using WELVALIA.Management.MMC.UI.ViewModels.WebApps;

  public class ADFSAdapterControlViewModel : ValidatedViewModel
  {
    private ObservableCollection<MachineTiedControlViewModel> _adfsAdapterMachines;

    public ADFSAdapterControlViewModel()
    {
      // Starts with one placeholder entry from the parameterless constructor, so its settings key
      // and machine name both read "dummyKey".
      this._adfsAdapterMachines = new ObservableCollection<MachineTiedControlViewModel>()
                                    {
                                      new MachineTiedControlViewModel()
                                    };
    }

    public ObservableCollection<MachineTiedControlViewModel> ADFSAdapterMachines { get { return this._adfsAdapterMachines; } 
      set
        {
          this._adfsAdapterMachines = value;
          this.UpdateAndNotify(ref this._adfsAdapterMachines, value, () => this.ADFSAdapterMachines);
          NotifyAll();
        }
    }
  }
}
