/*
 * Holds the global local-login switches and the offline OTP mode. Each setter sets IsDirty only
 * when UpdateAndNotify reports a real change, and it raises the properties that depend on it:
 * SafeModeWarning for safe mode and IsOfflineModeCache for the offline mode.
 */
using WELVALIA.Management.MMC.UI.Utility;

namespace WELVALIA.Management.MMC.UI.ViewModels
{
	public class LocalLoginGlobalControlViewModel : ValidatedViewModel
	{
		private bool _safeModeEnabled;
		private bool _screenLockEnabled;
		private bool _UACEnabled;
		private OfflineOTPModeUi _offlineMode;
		private bool _allowWithNotPossibleCredentials;

		public bool SafeModeEnabled
		{
			get { return _safeModeEnabled; }
			set
			{
				if (UpdateAndNotify(ref _safeModeEnabled, value, () => SafeModeEnabled))
				{
					Notify(() => SafeModeWarning);
					IsDirty = true;
				}
			}
		}

		public bool ScreenLockEnabled
		{
			get { return _screenLockEnabled; }
			set
			{
				if (UpdateAndNotify(ref _screenLockEnabled, value, () => ScreenLockEnabled))
				{
					IsDirty = true;
				}
			}
		}

		public bool UACEnabled
		{
			get { return _UACEnabled; }
			set
			{
				if (UpdateAndNotify(ref _UACEnabled, value, () => UACEnabled))
				{
					IsDirty = true;
				}
			}
		}

		public OfflineOTPModeUi OfflineMode
		{
			get { return _offlineMode; }
			set
			{
				// IsOfflineModeCache is derived from this field, so it has to be re-raised here.
				if (UpdateAndNotify(ref _offlineMode, value, () => OfflineMode))
				{
					Notify(() => IsOfflineModeCache);
					IsDirty = true;
				}
			}
		}

		public bool AllowWithNotPossibleCredentials
		{
			get => _allowWithNotPossibleCredentials;
			set
			{
				if (UpdateAndNotify(ref _allowWithNotPossibleCredentials, value, () => AllowWithNotPossibleCredentials))
				{
					IsDirty = true;
				}
			}
		}

		public bool IsOfflineModeCache => _offlineMode == OfflineOTPModeUi.Cache;

		/// <summary>
		/// The warning is null when safe mode is off, so the view can hide it.
		/// </summary>
		public string SafeModeWarning => SafeModeEnabled ? "Warning: When this setting is checked, you will override the fallback safety mechanism Windows supplies to troubleshoot configuration errors and malfunctioning 3rd party software. Users may be blocked from logon in the event of ALRILIX Windows Login failure." : null;
	}
}
