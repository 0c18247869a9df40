/*
 * Scope node shown in the browse tab as Basic Settings, pairing SettingsFormView with
 * SettingsControl.
 */
using Microsoft.ManagementConsole;
using WELVALIA.Management.MMC.WpfInterop;
using WELVALIA.Management.MMC.UI.Controls;

namespace WELVALIA.Management.MMC.Settings
{
    public class SettingsNode : WpfScopeNodeFor<SettingsFormView, SettingsControl>
    {
        public SettingsNode()
            : base("Basic Settings", displayInBrowseTab: true)
        {
        }
    }
}
