/*
 * Holds the on/off switch for hard tokens and marks the page dirty only on a real change.
 */
using WELVALIA.Management.MMC.UI.Utility;

namespace WELVALIA.Management.MMC.UI.ViewModels
{
	class HardTokenSettingsViewModel : ValidatedViewModel
	{
		private bool _hardTokensEnabled;

		public bool HardTokensEnabled
		{
			get { return _hardTokensEnabled; }
			set { if (UpdateAndNotify(ref _hardTokensEnabled, value, () => HardTokensEnabled)) { IsDirty = true; } }
		}
	}
}
