/*
 * Exposes the web console administrator's user name, password and confirmation as bindable
 * properties for a wizard page. They are read from a ConfigEntry dictionary and follow the same
 * SetConfig, SetValidation and Value_/Validation_ pattern as the product page. The credentials
 * status passed to SetConfig decides, through Specified, whether empty credentials mean the step
 * is skipped. The user setter clears the passwords and validation when the credentials become
 * unspecified, and NextButtonText follows Specified.
 */
using WELVALIA.Installer.Shared;
using WELVALIA.Installer.Shared.Enums;
using WELVALIA.Installer.WpfUi.Utility;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;

namespace WELVALIA.Installer.WpfUi.ViewModels
{
    public class WebAdminConfigControlVM : BaseViewModel, IWizardControlVM
    {
        public event EventHandler MoveNext;
        public event EventHandler MoveBack;

        private Dictionary<ConfigEntry, string> config = new Dictionary<ConfigEntry, string>();
        private Dictionary<ConfigEntry, string> validation = new Dictionary<ConfigEntry, string>();
        /// <summary>
        /// Set only through SetConfig; until then it holds the enum's default value.
        /// </summary>
        private WebConsoleAdminCredentialsStatus status;
        /// <summary>
        /// Called directly by SetConfig and by the user setter, so it must be assigned before
        /// either of them runs.
        /// </summary>
        public Action<Dictionary<ConfigEntry, string>> ConfigChanged;

        public WebAdminConfigControlVM()
        {
            MoveNextCommand = new RelayCommand(() =>
            {
                RaiseEvent(MoveNext);
            });
            MoveBackCommand = new RelayCommand(() =>
            {
                RaiseEvent(MoveBack);
            });
        }
        public RelayCommand MoveNextCommand { get; set; }
        public RelayCommand MoveBackCommand { get; set; }

        /// <summary>
        /// Keeps the caller's dictionary, drops stale validation and records the status, then
        /// refreshes all bindings before notifying the owner.
        /// </summary>
        public void SetConfig(Dictionary<ConfigEntry, string> config, WebConsoleAdminCredentialsStatus status)
        {
            this.config = config;
            validation = new Dictionary<ConfigEntry, string>();
            this.status = status;
            NotifyAll();
            ConfigChanged(this.config);
        }
        public void SetValidation(Dictionary<ConfigEntry, string> validation)
        {
            this.validation = validation;
            NotifyAll();
        }
        public Dictionary<ConfigEntry, string> GetConfig()
        {
            return config;
        }
        public bool HasSomeConfig()
        {
            return config.Keys.Where(configEntry => configEntry.Visible).ToList().Count > 0;
        }

        /// <summary>
        /// Depends only on the user entry; the password entries are not checked.
        /// </summary>
        public bool Visible_WebConsole
        {
            get
            {
                return config.ContainsKey(WebAdminConfig.entry_WebConsole_User) && WebAdminConfig.entry_WebConsole_User.Visible;
            }
        }
        public string Value_WebConsole_User
        {
            get
            {
                if (!config.ContainsKey(WebAdminConfig.entry_WebConsole_User))
                {
                    return "";
                }
                return config[WebAdminConfig.entry_WebConsole_User];
            }
            set
            {
                // The user name is stored first so that Specified sees the new value. For example,
                // with status Optional, changing the user from a name to "" makes Specified false.
                // That empties both passwords, clears the validation dictionary that SetValidation
                // received (not a copy of it), and reports the config through ConfigChanged. The
                // final NotifyAll then switches the button text to _Skip.
                config[WebAdminConfig.entry_WebConsole_User] = value;
                if (!Specified)
                {
                    // Clear password fields
                    Value_WebConsole_Password = "";
                    Value_WebConsole_Password_Confirm = "";
                    // Clear validation messages
                    validation.Clear();
                    // Call ConfigChanged on owner to remove validations
                    ConfigChanged(config);
                }
                NotifyAll();
            }
        }
        public string Validation_WebConsole_User
        {
            get
            {
                if (!validation.ContainsKey(WebAdminConfig.entry_WebConsole_User))
                {
                    return "";
                }
                return validation[WebAdminConfig.entry_WebConsole_User];
            }
        }

        public string Value_WebConsole_Password
        {
            get
            {
                if (!config.ContainsKey(WebAdminConfig.entry_WebConsole_Password))
                {
                    return "";
                }
                return config[WebAdminConfig.entry_WebConsole_Password];
            }
            set
            {
                // Each password write refreshes every binding, not only this one; clearing both
                // passwords in the user setter therefore causes two extra full refreshes.
                config[WebAdminConfig.entry_WebConsole_Password] = value;
                NotifyAll();
            }
        }
        public string Value_WebConsole_Password_Confirm
        {
            get
            {
                if (!config.ContainsKey(WebAdminConfig.entry_WebConsole_Password_Confirm))
                {
                    return "";
                }
                return config[WebAdminConfig.entry_WebConsole_Password_Confirm];
            }
            set
            {
                config[WebAdminConfig.entry_WebConsole_Password_Confirm] = value;
                NotifyAll();
            }
        }
        public string Validation_WebConsole_Password
        {
            get
            {
                if (!validation.ContainsKey(WebAdminConfig.entry_WebConsole_Password))
                {
                    return "";
                }
                return validation[WebAdminConfig.entry_WebConsole_Password];
            }
        }
        public string Validation_WebConsole_Password_Confirm
        {
            get
            {
                if (!validation.ContainsKey(WebAdminConfig.entry_WebConsole_Password_Confirm))
                {
                    return "";
                }
                return validation[WebAdminConfig.entry_WebConsole_Password_Confirm];
            }
        }

        /// <summary>
        /// Any status other than Optional counts as specified even with an empty user name. With
        /// Optional, a non-empty user name is needed.
        /// </summary>
        public bool Specified { get { return status != WebConsoleAdminCredentialsStatus.Optional || !string.IsNullOrEmpty(Value_WebConsole_User); } }

        /// <summary>
        /// The underscore marks the access key, so Alt+N or Alt+S triggers the button. The text
        /// only updates when NotifyAll runs, which happens after a user name change or a SetConfig
        /// call.
        /// </summary>
        public string NextButtonText
        {
            get
            {
                return Specified ? "_Next" : "_Skip";
            }
        }
    }
}
