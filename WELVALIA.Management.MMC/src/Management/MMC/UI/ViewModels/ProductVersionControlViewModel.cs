/*
 * Turns a ProductVersionState into the status text and the download-link state shown by the
 * product version panel. Setting the state re-raises MainMessage and ProductVersionUrlVisible,
 * since both are computed from it on every read. The buttons are routed in two ways: opening the
 * link and refreshing raise events for the owner, while copying the link to the clipboard is done
 * here.
 */
using System;
using System.Windows;
using WELVALIA.Management.MMC.UI.Utility;
using WELVALIA.Services.Interfaces.DTOs;

namespace WELVALIA.Management.MMC.UI.ViewModels
{
	public class ProductVersionControlViewModel : ViewModelBase
	{
		private ProductVersionState _productVersionState;

		public ProductVersionControlViewModel()
		{
			ProductVersionUrlCommand = new RelayCommand(() => RaiseEvent(OnProductVersionUrlCommand));
			// Copies the current state's Url directly, without going through the owner.
			ProductVersionUrlClipboardCommand = new RelayCommand(() => Clipboard.SetText(ProductVersionState.Url));
			RefreshCommand = new RelayCommand(() => RaiseEvent(OnRefresh));
		}

		public RelayCommand ProductVersionUrlCommand { get; private set; }

		public RelayCommand ProductVersionUrlClipboardCommand { get; private set; }

		public RelayCommand RefreshCommand { get; private set; }

		public event EventHandler OnProductVersionUrlCommand;
		public event EventHandler OnRefresh;


		public ProductVersionState ProductVersionState
		{
			get { return _productVersionState; }
			set
			{
				// The dependent properties are re-raised even when UpdateAndNotify finds the value
				// unchanged.
				UpdateAndNotify(ref _productVersionState, value, () => ProductVersionState); 
				Notify(() => MainMessage);
				Notify(() => ProductVersionUrlVisible);
			}
		}

		/// <summary>
		/// The link is shown only for a non-Ok status that carries a non-empty Url; an OutOfDate
		/// state with a Url, for example, shows it.
		/// </summary>
		public bool ProductVersionUrlVisible => ProductVersionState != null
		                                        && ProductVersionState.Status != ProductVersionStatus.Ok
		                                        && !String.IsNullOrEmpty(ProductVersionState.Url);

		public MainStateDescription MainMessage
		{
			get
			{
				// With no state yet, the panel shows empty text and the Unknown state.
				if (ProductVersionState == null)
					return new MainStateDescription(String.Empty, String.Empty, OverviewState.Unknown);

				switch (ProductVersionState.Status)
				{
					case ProductVersionStatus.Ok:
						return new MainStateDescription(
							String.Format("The product is up to date."),
							String.Format("{0} is in the most recent version {1}.",
								"SOLVEREN Secure Authentication", ProductVersionState.MostRecentVersion),
							OverviewState.Ok);
					case ProductVersionStatus.OutOfDate:
						return new MainStateDescription(
							String.Format("The product is out of date."),
							String.Format("{0} is available in version {1}.",
								"SOLVEREN Secure Authentication", ProductVersionState.MostRecentVersion),
							OverviewState.Warning);
					// Any status other than Ok or OutOfDate is reported as a warning that the
					// version could not be determined.
					default:
						return new MainStateDescription(
							String.Format("Unable to determine the most recent product version."),
							String.Format("See logs for more details."),
							OverviewState.Warning);
				}
			}
		}
	}
}
