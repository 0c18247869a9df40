/*
 * Defines the console scope node titled "Advanced Settings", which shows AdvancedSettingsFormView
 * hosting the AdvancedSettingsControl WPF control.
 */
using WELVALIA.Management.MMC.UI.Controls;
using WELVALIA.Management.MMC.UI.ViewModels;
using WELVALIA.Management.MMC.WpfInterop;

namespace WELVALIA.Management.MMC.AdvancedSettings
{
    class AdvancedSettingsNode : WpfScopeNodeFor<AdvancedSettingsFormView, AdvancedSettingsControl>
    {
        public AdvancedSettingsNode():base("Advanced Settings", true, null)
        {
        }
    }
}
