/*
 * Wraps one RadiusClientSettings object so an editing form can bind to it. Each bindable property
 * reads and writes a settings field directly, raises change notifications for itself and for
 * values derived from it, and marks the model dirty. Validation comes from the base class: a
 * Required attribute on SharedSecret and three custom validators registered at construction.
 * Checks for duplicate names and IP addresses are handed to whoever subscribes to the two
 * CheckInUse events, so the owner attaches those handlers. The realm choice and VPN type are
 * encoded views over settings fields, and four warning strings are recomputed from the checkbox
 * state.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq.Expressions;
using WELVALIA.Management.MMC.UI.Validation;
using WELVALIA.Services.Interfaces.ApiDTOs;
using WELVALIA.Utilities;

namespace WELVALIA.Management.MMC.UI.ViewModels
{
    public class RadiusClientViewModel : ValidatedViewModel
    {
        /// <summary>
        /// Subscribers answer whether the current Name or IpAddress is already taken. With no
        /// subscriber, the value counts as free.
        /// </summary>
        public event CheckInUseEventHandler OnCheckNameInUse;
        public event CheckInUseEventHandler OnCheckIpAddressInUse;

        private readonly RadiusClientSettings _clientSettings;
        private readonly bool _mobilePinEnforced;
        /// <summary>
        /// Prefixes used as SelectedRealm values. The selected prefix is followed by the realm
        /// itself, so "selected_corp" stands for Realm "corp".
        /// </summary>
        public const string realmValue_current = "current_";
        public const string realmValue_trust = "trust_";
        public const string realmValue_selected = "selected_";

        /// <summary>
        /// Keeps a reference to the given settings and edits it in place, so changes show up in the
        /// caller's object. mobilePinEnforced only feeds Warning2.
        /// </summary>
        public RadiusClientViewModel(RadiusClientSettings clientSettings, bool mobilePinEnforced)
        {
            _clientSettings = clientSettings;
            _mobilePinEnforced = mobilePinEnforced;

            AddValidators();
        }

        /// <summary>
        /// Used when there are no existing settings. It starts from a fresh settings object with
        /// hard-token compound off and turns validation off, so IsValid is true and the indexer
        /// reports no errors. _mobilePinEnforced stays false here.
        /// </summary>
        public RadiusClientViewModel()
        {
            _clientSettings = new RadiusClientSettings();
            _clientSettings.AuthHardTokenCompoundIsEnabled = false;
            AddValidators();
            MustValidate = false;
        }

        /// <summary>
        /// Each validator is keyed by the property name taken from its lambda, so registering a
        /// second one for the same property replaces the first. Each lambda reads the current
        /// values whenever the base class asks for IsValid or ErrorMessage.
        /// </summary>
        private void AddValidators()
        {
            AddValidator(() => AccessSelectedGroup, new CustomValidator(() =>
            {
                // A group is required only while access restriction is on. With the box cleared,
                // an empty group passes.
                if (AccessGroupIsChecked && string.IsNullOrEmpty(AccessSelectedGroup))
                {
                    return "Please select a group";
                }
                return null;
            }));

            AddValidator(() => Name, new CustomValidator(() =>
            {
                if (string.IsNullOrEmpty(Name))
                {
                    return "Please enter a name";
                }
                // Order matters: an empty name reports the missing-name message before the in-use
                // check is consulted.
                if (NameInUse())
                {
                    return "This name is already in use by another client";
                }
                return null;
            }));

            AddValidator(() => IpAddress, new CustomValidator(() =>
            {
                if (string.IsNullOrEmpty(IpAddress))
                {
                    return "Please enter an IP address";
                }
                // A non-empty value for which NormalizeIP_orNull returns null fails here, before
                // the in-use check runs.
                if (IpParser.NormalizeIP_orNull(IpAddress) == null)
                {
                    return "Please enter a valid IPv4 or IPv6 address";
                }
                if (IpAddressInUse())
                {
                    return "This IP address is already in use by another client";
                }
                return null;
            }));
        }

        public string Name
        {
            get { return _clientSettings.ClientName; }
            set
            {
                _clientSettings.ClientName = value;
                Notify(() => Name);
                IsDirty = true;
            }
        }

        public string IpAddress
        {
            get { return _clientSettings.ClientIp; }
            set
            {
                _clientSettings.ClientIp = value;
                Notify(() => IpAddress);
                IsDirty = true;
            }
        }

        /// <summary>
        /// Plain auto-property: it touches no setting, raises no notification and does not mark the
        /// model dirty.
        /// </summary>
        public bool SecretIsVisible
        {
            get; set;
        }

        /// <summary>
        /// The Required attribute puts this property on the attribute path of the base indexer. Its
        /// per-field error text therefore comes from this attribute, not from any custom validator.
        /// </summary>
        [Required("Please enter a secret")]
        public string SharedSecret
        {
            get { return _clientSettings.SharedSecret; }
            set
            {
                _clientSettings.SharedSecret = value;
                Notify(() => SharedSecret);
                IsDirty = true;
            }
        }

        public bool AuthSmsIsChecked
        {
            get { return _clientSettings.AuthSmsIsEnabled; }
            set
            {
                _clientSettings.AuthSmsIsEnabled = value;
                Notify(() => AuthSmsIsChecked);
                IsDirty = true;
            }
        }

        public bool RequestSmsOtpIsChecked
        {
            get { return _clientSettings.RequestSmsIsEnabled; }
            set
            {
                _clientSettings.RequestSmsIsEnabled = value;
                Notify(() => RequestSmsOtpIsChecked);
                // Warning1 depends on this flag, so its binding is refreshed too.
                Notify(() => Warning1);
                IsDirty = true;
            }
        }

        public bool AuthMobileIsChecked
        {
            get { return _clientSettings.AuthMobileIsEnabled; }
            set
            {
                _clientSettings.AuthMobileIsEnabled = value;
                Notify(() => AuthMobileIsChecked);
                Notify(() => Warning2);
                IsDirty = true;
            }
        }

        public bool AuthMobileCompoundIsChecked
        {
            get { return _clientSettings.AuthMobileCompoundIsEnabled; }
            set
            {
                _clientSettings.AuthMobileCompoundIsEnabled = value;
                Notify(() => AuthMobileCompoundIsChecked);
                Notify(() => Warning2);
                // Also refreshes AccessSelectedGroup, so anything bound to it, including its
                // validation message, is re-read.
                Notify(() => AccessSelectedGroup);
                IsDirty = true;
            }
        }

        public bool AuthMobilePushIsChecked
        {
            get { return _clientSettings.AuthMobilePushIsEnabled; }
            set
            {
                _clientSettings.AuthMobilePushIsEnabled = value;
                Notify(() => AuthMobilePushIsChecked);
                IsDirty = true;
            }
        }

        public bool AuthHardTokensIsChecked
        {
            get { return _clientSettings.AuthHardTokenIsEnabled; }
            set
            {
                _clientSettings.AuthHardTokenIsEnabled = value;
                Notify(() => AuthHardTokensIsChecked);
                Notify(() => Warning3);
                IsDirty = true;
            }
        }

        public bool AuthHardTokensCompoundIsChecked
        {
            get { return _clientSettings.AuthHardTokenCompoundIsEnabled; }
            set
            {
                _clientSettings.AuthHardTokenCompoundIsEnabled = value;
                Notify(() => AuthHardTokensCompoundIsChecked);
                Notify(() => Warning3);
                IsDirty = true;
            }
        }

        public bool AuthNon2FaIsChecked
        {
            get { return _clientSettings.AllowNon2FaUsers; }
            set
            {
                _clientSettings.AllowNon2FaUsers = value;
                Notify(() => AuthNon2FaIsChecked);
                IsDirty = true;
            }
        }
        
        public bool AccessGroupIsChecked
        {
            // Turning this on makes the AccessSelectedGroup validator require a non-empty group.
            get { return _clientSettings.RestrictVpnAccess; }
            set
            {
                _clientSettings.RestrictVpnAccess = value;
                Notify(() => AccessGroupIsChecked);
                IsDirty = true;
            }
        }

        /// <summary>
        /// Supplied by the owner. Replacing the collection also refreshes AccessSelectedGroup, so
        /// bindings re-read the selection against the new list.
        /// </summary>
        private ObservableCollection<ActiveDirectoryGroup> _accessGroups = new ObservableCollection<ActiveDirectoryGroup>();
        public ObservableCollection<ActiveDirectoryGroup> AccessGroups
        {
            get { return _accessGroups; }
            set
            {
                UpdateAndNotify(ref _accessGroups, value, () => AccessGroups);
                Notify(() => AccessSelectedGroup);
            }
        }

        public string AccessSelectedGroup
        {
            get { return _clientSettings.AllowedVpnGroup; }
            set
            {
                _clientSettings.AllowedVpnGroup = value;
                Notify(() => AccessSelectedGroup);
                IsDirty = true;
            }
        }

        private ObservableCollection<Realm> _realms = new ObservableCollection<Realm>();
        public ObservableCollection<Realm> Realms
        {
            get { return _realms; }
            set
            {
                UpdateAndNotify(ref _realms, value, () => Realms);
                Notify(() => SelectedRealm);
            }
        }

        public string SelectedRealm
        {
            // Maps RealmMode to a string value: CURRENT_DOMAIN gives "current_",
            // CURRENT_DOMAIN_WITH_TRUSTED gives "trust_", and SELECTED_REALM with Realm "corp"
            // gives "selected_corp". Any other mode throws, and so does SELECTED_REALM with a null
            // Realm.
            get
            {
                if (_clientSettings.RealmMode == RealmMode.CURRENT_DOMAIN)
                    return realmValue_current;

                if (_clientSettings.RealmMode == RealmMode.CURRENT_DOMAIN_WITH_TRUSTED)
                    return realmValue_trust;

                if (_clientSettings.RealmMode == RealmMode.SELECTED_REALM)
                {
                    if(_clientSettings.Realm == null)
                        throw new Exception("Inconsistent realm mode and realm");

                    return realmValue_selected + _clientSettings.Realm;
                }
                throw new Exception("Invalid realm mode");

            }
            set
            {
                // Inverse of the getter. The two fixed modes clear Realm, and the selected prefix
                // keeps everything after it as the realm, so "selected_" alone yields an empty
                // realm name. Any other string throws, and a null value throws from StartsWith.
                // Notification and the dirty flag happen only after a successful mapping.
                if (value == realmValue_current)
                {
                    _clientSettings.RealmMode = RealmMode.CURRENT_DOMAIN;
                    _clientSettings.Realm = null;
                }
                else if (value == realmValue_trust)
                {
                    _clientSettings.RealmMode = RealmMode.CURRENT_DOMAIN_WITH_TRUSTED;
                    _clientSettings.Realm = null;
                }
                else if(value.StartsWith(realmValue_selected))
                {
                    _clientSettings.RealmMode = RealmMode.SELECTED_REALM;
                    _clientSettings.Realm = value.Substring(realmValue_selected.Length);
                }
                else
                {
                    throw new Exception("Invalid realm value");
                }
                
                Notify(() => SelectedRealm);
                IsDirty = true;
            }
        }

        /// <summary>
        /// Item type for AccessGroups, holding only the display name and account name.
        /// </summary>
        public class ActiveDirectoryGroup
        {
            public string Name { get; set; }
            public string SamAccountName { get; set; }
        }

        /// <summary>
        /// Item type for Realms: an identifier and a full name.
        /// </summary>
        public class Realm
        {
            public string Id { get; set; }
            public string FullName { get; set; }
        }

        public bool SkipFirstFactorValidationIsSelected
        {
            get { return _clientSettings.SkipFirstFactorValidation; }
            set
            {
                _clientSettings.SkipFirstFactorValidation = value;
                // VpnType is computed from this flag, so its binding is refreshed rather than this
                // property's own.
                Notify(() => VpnType);
                IsDirty = true;
            }
        }

        public bool RadiusChallengeIsSelected
        {
            get { return _clientSettings.UseRadiusChallenge; }
            set
            {
                // The challenge flag feeds all four warnings and VpnType, so each of them is
                // refreshed.
                _clientSettings.UseRadiusChallenge = value;
                Notify(() => RadiusChallengeIsSelected);
                Notify(() => Warning1);
                Notify(() => Warning2);
                Notify(() => Warning3);
                Notify(() => Warning4);
                Notify(() => VpnType);
                IsDirty = true;
            }
        }

        /// <summary>
        /// Encodes the two flags as 0 to 3: skipping the first factor adds 2 and RADIUS challenge
        /// adds 1. For example, skip on with challenge off gives 2.
        /// </summary>
        public int VpnType
        {
            get
            {
                if (!SkipFirstFactorValidationIsSelected)
                {
                    if (!RadiusChallengeIsSelected)
                        return 0;
                    else
                        return 1;
                }
                else
                {
                    if (!RadiusChallengeIsSelected)
                        return 2;
                    else
                        return 3;
                }
            }

            set
            {
                // Each value sets both flags through their setters, which notify and mark the
                // model dirty. Any value outside 0 to 3 matches no branch and changes nothing.
                if (value == 0)
                {
                    SkipFirstFactorValidationIsSelected = false;
                    RadiusChallengeIsSelected = false;
                }

                if (value == 1)
                {
                    SkipFirstFactorValidationIsSelected = false;
                    RadiusChallengeIsSelected = true;
                }

                if (value == 2)
                {
                    SkipFirstFactorValidationIsSelected = true;
                    RadiusChallengeIsSelected = false;
                }

                if (value == 3)
                {
                    SkipFirstFactorValidationIsSelected = true;
                    RadiusChallengeIsSelected = true;
                }
            }
        }

        /// <summary>
        /// Returns null when there is nothing to warn about. The text appears only when SMS OTP
        /// requests are on without RADIUS challenge.
        /// </summary>
        public string Warning1
        {
            get
            {
                if (!RadiusChallengeIsSelected && RequestSmsOtpIsChecked)
                {
                    return "Warning (SMS): A user may be able to log in without entering a password if this setting is used incorrectly. Consult the relevant integration guide.";
                }
                return null;
            }
        }

        public string Warning2
        {
            get
            {
                // All four conditions must hold: no challenge, PIN not enforced, mobile auth on
                // and compound mobile off.
                if (!RadiusChallengeIsSelected && !_mobilePinEnforced && AuthMobileIsChecked && !AuthMobileCompoundIsChecked)
                {
                    return "Warning (Mobile): Mobile Application PINs are not currently enforced. A user could log in without entering a password or PIN.";
                }
                return null;
            }
        }

        public string Warning3
        {
            get
            {
                // Hard tokens must be on, with neither compound mode nor RADIUS challenge.
                if (!RadiusChallengeIsSelected && AuthHardTokensIsChecked && !AuthHardTokensCompoundIsChecked)
                {
                    return "Warning (Hard Token): A user may be able to log in without entering a password if the RADIUS client does not check the credentials by itself. Consult the relevant integration guide.";
                }
                return null;
            }
        }

        /// <summary>
        /// Informational note returned whenever RADIUS challenge is on, and null otherwise.
        /// </summary>
        public string Warning4 => RadiusChallengeIsSelected ? "The client must support Access-Challenge response and must be correctly configured." : null;

        private bool NameInUse()
        {
            // With no subscriber this returns false. With several subscribers, the result is the
            // last handler's return value, as for any multicast delegate.
            return OnCheckNameInUse != null && OnCheckNameInUse(this, new EventArgs());
        }

        private bool IpAddressInUse()
        {
            return OnCheckIpAddressInUse != null && OnCheckIpAddressInUse(this, new EventArgs());
        }

        /// <summary>
        /// The handler returns true when the value is in use by another client.
        /// </summary>
        public delegate bool CheckInUseEventHandler(object sender, EventArgs e);
    }
}
