/*
 * Scope node titled "Windows Login Settings" that hosts the local login form. The first instance
 * registers itself in the snap-in's node map under MmcTabs.LocalLogin; later instances are not
 * added.
 */
#region

using WELVALIA.Management.MMC.UI.Controls;
using WELVALIA.Management.MMC.UI.ViewModels;
using WELVALIA.Management.MMC.WpfInterop;
using WELVALIA.Services.Shared.Statistics.Mmc;

#endregion

namespace WELVALIA.Management.MMC.LocalLogin
{
  internal class LocalLoginNode : WpfScopeNodeFor<LocalLoginFormView, LocalLoginControl>
  {
    public LocalLoginNode()
      : base("Windows Login Settings", true)
    {
      if (!SnapIn.ScopeNodeMap.ContainsKey(MmcTabs.LocalLogin))
      {
        SnapIn.ScopeNodeMap.Add(MmcTabs.LocalLogin, this);
      }
    }
  }
}
