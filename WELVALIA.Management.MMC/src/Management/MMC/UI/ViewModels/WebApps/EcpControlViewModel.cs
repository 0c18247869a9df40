/*
 * Holds two bindable flags for one web app: whether it is enabled and whether users without
 * two-factor are allowed.
 */
namespace WELVALIA.Management.MMC.UI.ViewModels.WebApps
{
  public class EcpControlViewModel : ValidatedViewModel
  {
    private bool _allowNon2FaUsers;

    private bool _enabled;

    public bool AllowNon2FaUsers
    {
      get
      {
        return this._allowNon2FaUsers;
      }

      set
      {
        // IsDirty is set only when UpdateAndNotify returns true, and nothing here clears it.
        if (this.UpdateAndNotify(ref this._allowNon2FaUsers, value, () => this.AllowNon2FaUsers))
        {
          this.IsDirty = true;
        }
      }
    }


    public bool Enabled
    {
      get
      {
        return this._enabled;
      }

      set
      {
        if (this.UpdateAndNotify(ref this._enabled, value, () => this.Enabled))
        {
          this.IsDirty = true;
        }
      }
    }
  }
}
