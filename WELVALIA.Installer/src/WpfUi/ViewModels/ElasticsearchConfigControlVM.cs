/*
 * Edits Elasticsearch settings held in a dictionary keyed by ConfigEntry, which SetConfig takes
 * and GetConfig returns as the same instance. Each Value_ property reads its entry, giving an
 * empty string or false when the entry is absent, writes it back and notifies all bindings.
 * Validation_ properties show messages supplied through SetValidation. With status Optional and no
 * user name, the page counts as not specified: the Next button reads Skip, and clearing the user
 * name resets the other fields. ConfigChanged is called without a null check, so it must be
 * assigned before SetConfig or the user name setter runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELVALIA.Installer.Shared;
using WELVALIA.Installer.Shared.Config;
using WELVALIA.Installer.Shared.Enums;
using WELVALIA.Installer.WpfUi.Utility;

namespace WELVALIA.Installer.WpfUi.ViewModels
{
    public class ElasticsearchConfigControlVM : BaseViewModel, IWizardControlVM
    {
        /// <summary>
        /// Edits go straight into the dictionary passed to SetConfig, so the caller sees them
        /// without calling GetConfig.
        /// </summary>
        private Dictionary<ConfigEntry, string> config = new Dictionary<ConfigEntry, string>();
        private Dictionary<ConfigEntry, string> validation = new Dictionary<ConfigEntry, string>();
        private ElasticsearchConfigStatus status;
        private bool externalAccessInitialValue;

        public Action<Dictionary<ConfigEntry, string>> ConfigChanged;

        public ElasticsearchConfigControlVM()
        {
            this.MoveNextCommand = new RelayCommand(() => { this.RaiseEvent(this.MoveNext); });
            this.MoveBackCommand = new RelayCommand(() => { this.RaiseEvent(this.MoveBack); });
        }

        public event EventHandler MoveNext;
        public event EventHandler MoveBack;

        public RelayCommand MoveNextCommand { get; set; }
        public RelayCommand MoveBackCommand { get; set; }

        public void SetConfig(Dictionary<ConfigEntry, string> config, ElasticsearchConfigStatus status)
        {
            this.config = config;
            // Messages from an earlier validation are dropped when new config arrives.
            this.validation = new Dictionary<ConfigEntry, string>();
            this.status = status;
            // Remembers the external access flag as loaded so it can be restored when the user
            // name is cleared; reading it may also write "0" into a blank entry.
            externalAccessInitialValue = Value_Elasticsearch_External_Access;
            this.NotifyAll();
            ConfigChanged(this.config);
        }

        public void SetValidation(Dictionary<ConfigEntry, string> validation)
        {
            this.validation = validation;
            this.NotifyAll();
        }

        public Dictionary<ConfigEntry, string> GetConfig()
        {
            return this.config;
        }

        public bool HasSomeConfig()
        {
            // Only entries whose ConfigEntry is Visible count, so a config holding only hidden
            // entries gives false.
            return this.config.Keys.Where(configEntry => configEntry.Visible).ToList().Count > 0;
        }

        public string Value_Elasticsearch_User
        {
            get
            {
                if (this.config.ContainsKey(ElasticsearchConfig.entry_Elasticsearch_User_Name))
                {
                    return this.config[ElasticsearchConfig.entry_Elasticsearch_User_Name];
                }

                return "";
            }
            set
            {
                this.config[ElasticsearchConfig.entry_Elasticsearch_User_Name] = value;
                // Specified turns false only with status Optional and an empty name. Example: the
                // user clears the name, so external access returns to its loaded value, both
                // passwords are blanked, validation messages are cleared and the caller receives
                // the config.
                if (!this.Specified)
                {
                    this.Value_Elasticsearch_External_Access = externalAccessInitialValue;
                    this.Value_Elasticsearch_Password = "";
                    this.Value_Elasticsearch_Password_Confirm = "";
                    this.validation.Clear();
                    ConfigChanged(this.config);
                }

                // NotifyAll also refreshes Specified and NextButtonText, so the button can switch
                // between Next and Skip.
                this.NotifyAll();
            }
        }

        public bool Value_Elasticsearch_External_Access
        {
            get
            {
                if (this.config.ContainsKey(ElasticsearchConfig.entry_Elasticsearch_External_Access))
                {
                    var s = this.config[ElasticsearchConfig.entry_Elasticsearch_External_Access];
                    if (string.IsNullOrWhiteSpace(s))
                    {
                        // A blank entry is normalised to "0" in the config, but the result still
                        // comes from s, which was read earlier.
                        this.config[ElasticsearchConfig.entry_Elasticsearch_External_Access] = "0";
                    }

                    // Only "1" reads as true; "0", "true" or a blank entry give false.
                    return s == "1";
                }

                return false;
            }
            set
            {
                // Stored as the strings "1" and "0", the same form the getter reads.
                if (value)
                {
                    this.config[ElasticsearchConfig.entry_Elasticsearch_External_Access] = "1";
                }
                else
                {
                    this.config[ElasticsearchConfig.entry_Elasticsearch_External_Access] = "0";
                }

                this.NotifyAll();
            }
        }

        public string Value_Elasticsearch_Password
        {
            get
            {
                if (this.config.ContainsKey(ElasticsearchConfig.entry_Elasticsearch_Password))
                {
                    return this.config[ElasticsearchConfig.entry_Elasticsearch_Password];
                }

                return "";
            }
            set
            {
                this.config[ElasticsearchConfig.entry_Elasticsearch_Password] = value;
                this.NotifyAll();
            }
        }

        public string Value_Elasticsearch_Password_Confirm
        {
            get
            {
                if (this.config.ContainsKey(ElasticsearchConfig.entry_Elasticsearch_Password_Confirm))
                {
                    return this.config[ElasticsearchConfig.entry_Elasticsearch_Password_Confirm];
                }

                return "";
            }
            set
            {
                this.config[ElasticsearchConfig.entry_Elasticsearch_Password_Confirm] = value;
                this.NotifyAll();
            }
        }

        public string Validation_Elasticsearch_User
        {
            get
            {
                if (this.validation.ContainsKey(ElasticsearchConfig.entry_Elasticsearch_User_Name))
                {
                    return this.validation[ElasticsearchConfig.entry_Elasticsearch_User_Name];
                }

                return "";
            }
        }

        public string Validation_Elasticsearch_Password
        {
            get
            {
                if (this.validation.ContainsKey(ElasticsearchConfig.entry_Elasticsearch_Password))
                {
                    return this.validation[ElasticsearchConfig.entry_Elasticsearch_Password];
                }

                return "";
            }
        }

        public string Validation_Elasticsearch_Password_Confirm
        {
            get
            {
                if (this.validation.ContainsKey(ElasticsearchConfig.entry_Elasticsearch_Password_Confirm))
                {
                    return this.validation[ElasticsearchConfig.entry_Elasticsearch_Password_Confirm];
                }

                return "";
            }
        }

        public bool Specified
        {
            // Any status other than Optional always counts as specified. With
            // that status, a user name must be entered.
            get { return this.status != ElasticsearchConfigStatus.Optional || !string.IsNullOrEmpty(this.Value_Elasticsearch_User); }
        }

        public string NextButtonText {
            // The underscore marks the access key in WPF, so the button responds to Alt+N or
            // Alt+S.
            get { return this.Specified ? "_Next" : "_Skip"; }
        }
    }
}
