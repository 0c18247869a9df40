/*
 * Backs the hard token resync dialog, which collects a serial number and two consecutive OTPs. The
 * Resync and Cancel buttons are passed on as events for the owner to handle. Only SerialNumber and
 * ErrorMessage raise change notifications.
 */
using System;
using WELVALIA.Management.MMC.UI.Utility;

namespace WELVALIA.Management.MMC.UI.ViewModels
{
	class HardTokenResyncViewModel : ValidatedViewModel
	{
		private string _errorMessage = String.Empty;
		private string _serialNumber = String.Empty;

		public HardTokenResyncViewModel()
		{
			SerialNumber = String.Empty;
			SetupCommands();
		}

		public string SerialNumber
		{
			get { return _serialNumber; }
			set { UpdateAndNotify(ref _serialNumber, value, () => SerialNumber); }
		}

		/// <summary>
		/// Plain auto-properties, so a value set from code does not refresh the view.
		/// </summary>
		public string FirstOtp { get; set; }
		public string SecondOtp { get; set; }

		/// <summary>
		/// Set by the owner to show a failure in the dialog; the initial value is an empty string.
		/// </summary>
		public string ErrorMessage
		{
			get { return _errorMessage; }
			set { UpdateAndNotify(ref _errorMessage, value, () => ErrorMessage); }
		}

		public RelayCommand ResyncCommand { get; set; }
		public RelayCommand CancelCommand { get; set; }

		public event EventHandler ResyncButtonClicked;
		public event EventHandler CancelButtonClicked;

		private void SetupCommands()
		{
			ResyncCommand = new RelayCommand(() =>
			{
				RaiseEvent(ResyncButtonClicked);
			});
			CancelCommand = new RelayCommand(() =>
			{
				RaiseEvent(CancelButtonClicked);
			});
		}
	}
}
