/*
 * Wraps an API consumer settings object so the UI edits it in place: every property getter and
 * setter passes straight through to the wrapped object, raises a change notification and marks the
 * model dirty. Both constructors register one validator that requires a name. The parameterless
 * constructor builds a blank settings object and sets MustValidate to false after registering that
 * validator.
 */
using WELVALIA.Management.MMC.UI.Validation;
using WELVALIA.Services.Interfaces.ApiDTOs;
using System;

namespace WELVALIA.Management.MMC.UI.ViewModels
{
    public class AuthApiCredentialsViewModel : ValidatedViewModel
    {
        public delegate bool CheckInUseEventHandler(object sender, EventArgs e);
        /// <summary>
        /// Setters write into this object rather than a copy, so the instance given to the
        /// constructor holds every edit as soon as it is made.
        /// </summary>
        private readonly ApiConsumerSettingsPublic _credentialSettings;

        public AuthApiCredentialsViewModel(ApiConsumerSettingsPublic credentialSettings)
        {
            _credentialSettings = credentialSettings;

            AddValidators();
        }

        public AuthApiCredentialsViewModel()
        {
            _credentialSettings = new ApiConsumerSettingsPublic();

            AddValidators();

            // The name validator is still registered; this flag is the only difference from the
            // other constructor.
            MustValidate = false;
        }

        void AddValidators()
        {
            // Returns the error text when Name is null or empty and null when it is valid; e.g.
            // Name "" yields the message, Name "x" yields null.
            this.AddValidator(() => this.Name, new CustomValidator(() =>
            {
                if(string.IsNullOrEmpty(this.Name))
                {
                    return "Please enter a name";
                }

                return null;
            }));
        }

        public string Name
        {
            get { return _credentialSettings.Name; }
            set {
                _credentialSettings.Name = value;
                Notify(() => Name);
                // There is no equality check, so every set marks the model dirty, even when the
                // value is unchanged.
                IsDirty = true;
            }
        }
        public string Username
        {
            get { return _credentialSettings.ApiUsername; }
            set
            {
                _credentialSettings.ApiUsername = value;
                Notify(() => Username);
                IsDirty = true;
            }
        }
        public string Password
        {
            get { return _credentialSettings.ApiPassword; }
            set
            {
                _credentialSettings.ApiPassword = value;
                Notify(() => Password);
                IsDirty = true;
            }
        }
        public bool isAvailable
        {
            // Read-only and true whenever a password is stored; the Password setter notifies only
            // Password, not this property.
            get { return (!string.IsNullOrEmpty(_credentialSettings.ApiPassword)); }
        }
        public bool EnabledForAuthApi
        {
            get { return _credentialSettings.EnabledForAuthApi; }
            set
            {
                _credentialSettings.EnabledForAuthApi = value;
                Notify(() => EnabledForAuthApi);
                IsDirty = true;
            }
        }
        public bool EnabledForManagementApi
        {
            get { return _credentialSettings.EnabledForManagementApi; }
            set
            {
                _credentialSettings.EnabledForManagementApi = value;
                Notify(() => EnabledForManagementApi);
                IsDirty = true;
            }
        }
    }
}
