/*
 * Turns a LicenseState2 and an activation flag into the texts and overview states that the
 * licensing view binds to. Both setters also raise change notifications for the computed
 * MainMessage and ExpiryDetail, so the view re-reads them. The three commands do no work
 * themselves; they only raise events for subscribers to handle.
 */
using System;
using WELVALIA.Management.MMC.UI.Utility;
using WELVALIA.Services.Interfaces.DTOs;

namespace WELVALIA.Management.MMC.UI.ViewModels
{
    /// <summary>
    /// Shows the subscription state, with commands to open the subscription in the web console,
    /// to request a refresh and to explain the expiry date.
    /// </summary>
    public class LicensingControlViewModel : ViewModelBase
    {
        private LicenseState2 _licenseState;
        private bool _isActivated;

        public LicensingControlViewModel()
        {
            // Each command only calls RaiseEvent with its event, leaving the actual action to
            // whoever subscribed.
            WebConsoleCommand = new RelayCommand(() => RaiseEvent(OnWebConsole));
            RefreshCommand = new RelayCommand(() => RaiseEvent(OnRefresh));
            ExpiryDetailHelpCommand = new RelayCommand(() => RaiseEvent(OnExpiryDetailHelp));
        }

        public RelayCommand WebConsoleCommand { get; private set; }

        public RelayCommand RefreshCommand { get; private set; }

        public RelayCommand ExpiryDetailHelpCommand { get; private set; }

        public event EventHandler OnWebConsole;
        public event EventHandler OnRefresh;
        public event EventHandler OnExpiryDetailHelp;

        public LicenseState2 LicenseState
        {
            get { return _licenseState; }
            set
            {
                _licenseState = value;
                // MainMessage and ExpiryDetail are computed from LicenseState, so they must be
                // notified here as well, or the view would keep showing stale text.
                Notify(() => LicenseState);
                Notify(() => MainMessage);
                Notify(() => ExpiryDetail);
            }
        }

        public bool IsActivated
        {
            get { return _isActivated; }
            set
            {
                // ExpiryDetail does not depend on IsActivated, so only MainMessage is re-notified
                // here.
                _isActivated = value;
                Notify(() => IsActivated);
                Notify(() => MainMessage);
            }
        }

        /// <summary>
        /// Before any state arrives, empty texts with an unknown overview are shown.
        /// </summary>
        public MainStateDescription MainMessage
        {
            get
            {
                if (LicenseState == null)
                    return new MainStateDescription(String.Empty, String.Empty, OverviewState.Unknown);

                // The not-activated message wins over any state summary, even when the state
                // reports Ok.
                if (!IsActivated)
                    return MainStateDescription_License.NotActivated;

                // A null ExtraMessage becomes an empty string, so this branch never passes null to
                // the view.
                return new MainStateDescription(
                    String.Format("Subscription state: {0}.", LicenseState.Summary),
                    LicenseState.ExtraMessage ?? String.Empty,
                    ToOverviewState(LicenseState.Summary));
            }
        }

        public MainStateDescription ExpiryDetail
        {
            get
            {
                if (LicenseState == null)
                    return new MainStateDescription(String.Empty, String.Empty, OverviewState.Unknown);

                // Unlike MainMessage, this ignores IsActivated, so the expiry details appear
                // before activation as soon as a state has been set.
                return new MainStateDescription(
                    LicenseState.ExpiryDate.Status.ToString(),
                    LicenseState.ExpiryDate.Message,
                    ToOverviewState(LicenseState.ExpiryDate.Status));
            }
        }

        private static OverviewState ToOverviewState(LicenseStatus status)
        {
            // NotActivated maps to Warning rather than Error; any status value other than Ok,
            // NotActivated and Warning maps to Error.
            switch (status)
            {
                case LicenseStatus.Ok:
                    return OverviewState.Ok;
                case LicenseStatus.NotActivated:
                case LicenseStatus.Warning:
                    return OverviewState.Warning;
                default:
                    return OverviewState.Error;
            }
        }
    }
}
