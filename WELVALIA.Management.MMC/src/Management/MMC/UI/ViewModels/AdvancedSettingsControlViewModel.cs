/*
 * Internal view model that groups the advanced settings pages: mobile field override, API, hard
 * token settings and delivery, each created once in the constructor and exposed read-only.
 */
namespace WELVALIA.Management.MMC.UI.ViewModels
{
    class AdvancedSettingsControlViewModel : ViewModelBase
    {


        public MobileFieldOverrideViewModel MobileFieldOverride { get; private set; }

        public AuthApiViewModel Api { get; private set; }

        public HardTokenSettingsViewModel HardTokenSettings { get; private set; }
        /// <summary>
        /// Fixed heading for the hard token section, returned unchanged on every read.
        /// </summary>
        public string HardTokensSettingsHeading
        {
            get
            {
                return "Hard Tokens";
            }
        }
        public DeliveryControlViewModel Delivery { get; private set; }

        public AdvancedSettingsControlViewModel()
        {
            MobileFieldOverride = new MobileFieldOverrideViewModel();
            Api = new AuthApiViewModel();
            HardTokenSettings = new HardTokenSettingsViewModel();
            Delivery = new DeliveryControlViewModel();
        }
    }
}
