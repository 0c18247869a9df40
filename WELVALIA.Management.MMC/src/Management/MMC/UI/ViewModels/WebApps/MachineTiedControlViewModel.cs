/*
 * Holds the enabled and non-2FA flags for one machine, identified by a settings key whose text
 * before the first underscore is read as the machine name. Each flag change marks the model dirty
 * and notifies all properties.
 */
namespace WELVALIA.Management.MMC.UI.ViewModels.WebApps
{
  using System;


  public class MachineTiedControlViewModel : ValidatedViewModel
  {
    private bool _allowNon2FaUsers;

    private bool _enabled;

    private readonly string _settingsKey;

    /// <summary>
    /// Uses the fixed key "dummyKey", so MachineName also reads "dummyKey".
    /// </summary>
    public MachineTiedControlViewModel() : this("dummyKey")
    {
    }


    public MachineTiedControlViewModel(string settingsKey)
    {
      _settingsKey = settingsKey;
    }

    public bool AllowNon2FaUsers
    {
      get
      {
        return _allowNon2FaUsers;
      }

      set
      {
        if (UpdateAndNotify(ref _allowNon2FaUsers, value, () => AllowNon2FaUsers))
        {
          IsDirty = true;
          // Beyond the single-property notification, this refreshes every bound property.
          NotifyAll();
        }
      }
    }


    public bool Enabled
    {
      get
      {
        return _enabled;
      }

      set
      {
        if (UpdateAndNotify(ref _enabled, value, () => Enabled))
        {
          IsDirty = true;
          NotifyAll();
        }
      }
    }

    public string SettingsKey
    {
      get
      {
        return this._settingsKey;
      }
    }


    public virtual string MachineName
    {
      get
      {
        // Takes the text before the first underscore: key "SRV1_adapter" gives "SRV1", while a key
        // without an underscore is returned whole.
        return this._settingsKey.Split('_')[0] ?? "NONE";
      }
    }
  }
}
