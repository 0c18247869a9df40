/*
 * Holds trusted-network settings: a master switch, an IP list text and one on/off flag per
 * component. Each setter goes through UpdateAndNotify and marks the model dirty when that call
 * reports an update. The one validator requires a non-empty IP list while the master switch is on,
 * and MustValidate is set true in the constructor. WebConsoleCommand can always run and only
 * raises OnWebConsole.
 */
using WELVALIA.Management.MMC.UI.Utility;
using WELVALIA.Management.MMC.UI.Validation;
using System;
using WELVALIA.Services.Connector;

namespace WELVALIA.Management.MMC.UI.ViewModels
{
    public class TrustedNetworksControlViewModel : ValidatedViewModel
    {
        /// <summary>
        /// All flags start off and the list starts empty, so a new model passes the IP list
        /// validator.
        /// </summary>
        private bool _ipListEnabled = false;
        private bool _ipListEnabledOWA = false;
        private bool _ipListEnabledOWAControl = false;
        private bool _ipListEnabledSharepoint = false;
        private bool _ipListEnabledRWA = false;
        private bool _ipListEnabledRDWeb = false;
        private bool _ipListEnabledDynamics = false;
        private bool _ipListEnabledRDP = false;
        private bool _ipListEnabledRADIUS = false;
        private bool _ipListEnabledADFSAdapter = false;
        private bool _ipListEnabledWebConsole = false;
        private bool _ipListEnabledIdentityProvider = false;
        private bool _ipListEnabledCustom = false;
        /// <summary>
        /// Free text; nothing in this class parses or checks the individual addresses.
        /// </summary>
        private string _ipList = "";

        public RelayCommand WebConsoleCommand { get; private set; }

        public TrustedNetworksControlViewModel()
        {
            // The can-execute delegate always returns true, so the command stays enabled whatever
            // the state.
            this.WebConsoleCommand = new RelayCommand(() => RaiseEvent(this.OnWebConsole), () => true);

            AddValidators();

            // Unlike the parameterless AuthApiCredentialsViewModel constructor, this one leaves
            // validation turned on.
            MustValidate = true;
        }

        void AddValidators()
        {
            this.AddValidator(() => this.IPList, new CustomValidator(() =>
            {
                // Errors only when the switch is on and the list is null or empty: enabled with ""
                // gives the message, disabled with "" gives null, and enabled with any text gives
                // null.
                if (IPListEnabled == true && string.IsNullOrEmpty(IPList))
                {
                    return "Please specify a list of IP addresses";
                }

                return null;
            }));
        }

        /// <summary>
        /// Raised only by WebConsoleCommand.
        /// </summary>
        public event EventHandler OnWebConsole;

        public bool IPListEnabled
        {
            get { return _ipListEnabled; }
            // IPList is notified on every set, changed or not, because its validation result
            // depends on this switch: turning it on with an empty list makes the list's error
            // appear.
            set { if (UpdateAndNotify(ref _ipListEnabled, value, () => IPListEnabled)) { IsDirty = true; Notify("IPListEnabled"); } Notify(() => IPList); }
        }
        public string IPList
        {
            get { return _ipList; }
            // A changed list marks the model dirty; whether an empty list is an error depends on
            // IPListEnabled.
            set { if (UpdateAndNotify(ref _ipList, value, () => IPList)) IsDirty = true; }
        }
        public bool IPListEnabledOWA
        {
            get { return _ipListEnabledOWA; }
            // Each per-component flag follows this same pattern: a change marks the model dirty,
            // and none of them take part in validation, so they can be set while the master switch
            // is off.
            set { if (UpdateAndNotify(ref _ipListEnabledOWA, value, () => IPListEnabledOWA)) IsDirty = true; }
        }
        public bool IPListEnabledOWAControl
        {
            get { return _ipListEnabledOWAControl; }
            set { if (UpdateAndNotify(ref _ipListEnabledOWAControl, value, () => IPListEnabledOWAControl)) IsDirty = true; }
        }
        public bool IPListEnabledSharepoint
        {
            get { return _ipListEnabledSharepoint; }
            set { if (UpdateAndNotify(ref _ipListEnabledSharepoint, value, () => IPListEnabledSharepoint)) IsDirty = true; }
        }
        public bool IPListEnabledRWA
        {
            get { return _ipListEnabledRWA; }
            set { if (UpdateAndNotify(ref _ipListEnabledRWA, value, () => IPListEnabledRWA)) IsDirty = true; }
        }
        public bool IPListEnabledDynamics
        {
            get { return _ipListEnabledDynamics; }
            set { if (UpdateAndNotify(ref _ipListEnabledDynamics, value, () => IPListEnabledDynamics)) IsDirty = true; }
        }
        public bool IPListEnabledRDWeb
        {
            get { return _ipListEnabledRDWeb; }
            set { if (UpdateAndNotify(ref _ipListEnabledRDWeb, value, () => IPListEnabledRDWeb)) IsDirty = true; }
        }
        public bool IPListEnabledRDP
        {
            get { return _ipListEnabledRDP; }
            set { if (UpdateAndNotify(ref _ipListEnabledRDP, value, () => IPListEnabledRDP)) IsDirty = true; }
        }
        public bool IPListEnabledRADIUS
        {
            get { return _ipListEnabledRADIUS; }
            set { if (UpdateAndNotify(ref _ipListEnabledRADIUS, value, () => IPListEnabledRADIUS)) IsDirty = true; }
        }
        public bool IPListEnabledADFSAdapter
        {
            get { return _ipListEnabledADFSAdapter; }
            set { if (UpdateAndNotify(ref _ipListEnabledADFSAdapter, value, () => IPListEnabledADFSAdapter)) IsDirty = true; }
        }
        public bool IPListEnabledWebConsole
        {
            get { return _ipListEnabledWebConsole; }
            set { if (UpdateAndNotify(ref _ipListEnabledWebConsole, value, () => IPListEnabledWebConsole)) IsDirty = true; }
        }
        public bool IPListEnabledIdentityProvider
        {
            get { return _ipListEnabledIdentityProvider; }
            set { if (UpdateAndNotify(ref _ipListEnabledIdentityProvider, value, () => IPListEnabledIdentityProvider)) IsDirty = true; }
        }
        public bool IPListEnabledCustom
        {
            get { return _ipListEnabledCustom; }
            set { if (UpdateAndNotify(ref _ipListEnabledCustom, value, () => IPListEnabledCustom)) IsDirty = true; }
        }
    }
}
