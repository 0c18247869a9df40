/*
 * Holds one on/off flag; its setter goes through UpdateAndNotify and marks the model dirty only
 * when that call reports an update.
 */
using WELVALIA.Management.MMC.UI.Validation;

namespace WELVALIA.Management.MMC.UI.ViewModels
{
    public class AuthApiViewModel : ValidatedViewModel
    {
        private bool _apiEnabled;

        public bool ApiEnabled
        {
            get { return _apiEnabled; }
            set
            {
                if (UpdateAndNotify(ref _apiEnabled, value, () => ApiEnabled))
                    IsDirty = true;
            }
        }

        public AuthApiViewModel() : base()
        {
        }
    }
}
