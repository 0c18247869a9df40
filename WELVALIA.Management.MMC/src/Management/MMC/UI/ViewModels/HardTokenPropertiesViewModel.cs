/*
 * Exposes a hard token's details to its properties view and turns the Revoke and Resync buttons
 * into events that the owner handles. The Revoke and Resync actions are shown only when the token
 * has an assigned user.
 */
using System;
using WELVALIA.Management.MMC.UI.Utility;

namespace WELVALIA.Management.MMC.UI.ViewModels
{
	class HardTokenPropertiesViewModel : ViewModelBase
	{
		public HardTokenPropertiesViewModel()
		{
			SetupCommands();
		}

		/// <summary>
		/// Chains to the default constructor so the commands exist before the fields are set; these
		/// plain properties raise no change notifications.
		/// </summary>
		public HardTokenPropertiesViewModel(string serialNumber, string assignedUserName, string manufacturer, string issuer, DateTime startDate, DateTime expiryDate)
			: this()
		{
			SerialNumber = serialNumber;
			AssignedUserName = assignedUserName;
			Manufacturer = manufacturer;
			Issuer = issuer;
			StartDate = startDate;
			ExpiryDate = expiryDate;
		}

		public string SerialNumber { get; set; }
		public string AssignedUserName { get; set; }
		public string Manufacturer { get; set; }
		public string Issuer { get; set; }
		public DateTime StartDate { get; set; }
		public DateTime ExpiryDate { get; set; }
		/// <summary>
		/// Empty or null AssignedUserName hides the actions, because an unassigned token has
		/// nothing to revoke or resync.
		/// </summary>
		public bool ShowActions => !String.IsNullOrEmpty(AssignedUserName);
		public RelayCommand ResyncCommand { get; set; }
		public RelayCommand RevokeCommand { get; set; }

		public event EventHandler RevokeButtonClicked;
		public event EventHandler ResyncButtonClicked;

		private void SetupCommands()
		{
			RevokeCommand = new RelayCommand(() =>
			{
				RaiseEvent(RevokeButtonClicked);
			});
			ResyncCommand = new RelayCommand(() =>
			{
				RaiseEvent(ResyncButtonClicked);
			});
		}
	}
}
