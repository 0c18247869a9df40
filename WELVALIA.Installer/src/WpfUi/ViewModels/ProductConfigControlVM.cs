/*
 * Exposes product configuration entries, held in a dictionary keyed by ConfigEntry, as bindable
 * properties for a wizard page. SetConfig takes over the caller's dictionary, and SetValidation
 * supplies messages for each entry. A Visible_ property needs both the key to be present and the
 * entry's Visible flag; Value_ properties read and write the dictionary directly, and Validation_
 * properties read the messages. The selected database type, looked up in DbTypesList, decides
 * whether the connection string and its example are shown.
 */
using WELVALIA.Installer.Shared;
using WELVALIA.Installer.Shared.Enums;
using WELVALIA.Installer.WpfUi.Utility;
using WELVALIA.Services.Interfaces;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;

namespace WELVALIA.Installer.WpfUi.ViewModels
{
    public class ProductConfigControlVM : BaseViewModel, IWizardControlVM
    {
        public event EventHandler MoveNext;
        public event EventHandler MoveBack;

        /// <summary>
        /// After SetConfig this is the caller's own dictionary, so edits made through the Value_
        /// setters reach the caller without copying back.
        /// </summary>
        private Dictionary<ConfigEntry, string> config = new Dictionary<ConfigEntry, string>();
        /// <summary>
        /// Maps entries to validation messages; an entry without a message reads as an empty
        /// string.
        /// </summary>
        private Dictionary<ConfigEntry, string> validation = new Dictionary<ConfigEntry, string>();
        /// <summary>
        /// SetConfig invokes this directly, so it must be assigned before the first SetConfig call,
        /// or a NullReferenceException is thrown.
        /// </summary>
        public Action<Dictionary<ConfigEntry, string>> ConfigChanged;

        public ProductConfigControlVM()
        {
            MoveNextCommand = new RelayCommand(() =>
            {
                RaiseEvent(MoveNext);
            });
            MoveBackCommand = new RelayCommand(() =>
            {
                RaiseEvent(MoveBack);
            });
            // The three database choices. Value_DbType must hold one of these Key values for a
            // match, and the comparison is case-sensitive.
            dbTypesList = new List<DbTypeUiData>();

            dbTypesList.Add(new DbTypeUiData { Key = "sqlite", DisplayName = "Local SQLite", ConnectionStringNeeded = false });
            dbTypesList.Add(new DbTypeUiData { Key = "mssql", DisplayName = "Microsoft SQL Server", ConnectionStringNeeded = true, ExampleConnectionStringResource = "mssql" });
            dbTypesList.Add(new DbTypeUiData { Key = "postgresql", DisplayName = "PostgreSQL", ConnectionStringNeeded = true, ExampleConnectionStringResource = "postgresql" });
        }
        public RelayCommand MoveNextCommand { get; set; }
        public RelayCommand MoveBackCommand { get; set; }

        /// <summary>
        /// Drops the old validation messages along with the old values, then refreshes every
        /// binding before handing the new dictionary to ConfigChanged.
        /// </summary>
        public void SetConfig(Dictionary<ConfigEntry, string> config)
        {
            this.config = config;
            validation = new Dictionary<ConfigEntry, string>();
            NotifyAll();
            ConfigChanged(this.config);
        }
        /// <summary>
        /// Replaces the messages rather than merging them, so an entry missing from the new
        /// dictionary loses its message.
        /// </summary>
        public void SetValidation(Dictionary<ConfigEntry, string> validation)
        {
            this.validation = validation;
            NotifyAll();
        }
        public Dictionary<ConfigEntry, string> GetConfig()
        {
            return config;
        }
        /// <summary>
        /// Checks the Visible flag on the dictionary's own keys and is true when at least one
        /// visible entry is present; an empty dictionary gives false.
        /// </summary>
        public bool HasSomeConfig()
        {
            return config.Keys.Where(configEntry => configEntry.Visible).ToList().Count > 0;
        }


        /// <summary>
        /// True when any of the API port, domain port, database type or connection string entries
        /// is present and visible; the connection string counts here whatever database type is
        /// chosen.
        /// </summary>
        public bool Visible_Authentication_Server { get {
                return
                    (config.ContainsKey(ProductConfig.entry_Core_Port_Api) && ProductConfig.entry_Core_Port_Api.Visible) ||
                    (config.ContainsKey(ProductConfig.entry_Core_Port_Domain) && ProductConfig.entry_Core_Port_Domain.Visible) ||
                    (config.ContainsKey(ProductConfig.entry_DbType) && ProductConfig.entry_DbType.Visible) ||
                    (config.ContainsKey(ProductConfig.entry_DbConnectionString) && ProductConfig.entry_DbConnectionString.Visible);
            }
        }
        public bool Visible_Core_Port_Api
        {
            get
            {
                return (config.ContainsKey(ProductConfig.entry_Core_Port_Api) && ProductConfig.entry_Core_Port_Api.Visible);
            }
        }
        /// <summary>
        /// Getters return an empty string for a missing key, so bindings never hit a
        /// KeyNotFoundException. Setters add the key when it is missing, which can make the
        /// matching Visible_ property true. Among these setters, only the database type setter
        /// raises change notifications.
        /// </summary>
        public string Value_Core_Port_Api
        {
            get
            {
                if (!config.ContainsKey(ProductConfig.entry_Core_Port_Api))
                {
                    return "";
                }
                return config[ProductConfig.entry_Core_Port_Api];
            }
            set
            {
                config[ProductConfig.entry_Core_Port_Api] = value;
            }
        }
        /// <summary>
        /// A missing entry in the validation dictionary reads as no message.
        /// </summary>
        public string Validation_Core_Port_Api
        {
            get
            {
                if (!validation.ContainsKey(ProductConfig.entry_Core_Port_Api))
                {
                    return "";
                }
                return validation[ProductConfig.entry_Core_Port_Api];
            }
        }

        public bool Visible_Core_Port_Domain
        {
            get
            {
                return (config.ContainsKey(ProductConfig.entry_Core_Port_Domain) && ProductConfig.entry_Core_Port_Domain.Visible);
            }
        }
        public string Value_Core_Port_Domain
        {
            get
            {
                if (!config.ContainsKey(ProductConfig.entry_Core_Port_Domain))
                {
                    return "";
                }
                return config[ProductConfig.entry_Core_Port_Domain];
            }
            set
            {
                config[ProductConfig.entry_Core_Port_Domain] = value;
            }
        }
        public string Validation_Core_Port_Domain
        {
            get
            {
                if (!validation.ContainsKey(ProductConfig.entry_Core_Port_Domain))
                {
                    return "";
                }
                return validation[ProductConfig.entry_Core_Port_Domain];
            }
        }
        public bool Visible_DbType
        {
            get
            {
                return (config.ContainsKey(ProductConfig.entry_DbType) && ProductConfig.entry_DbType.Visible);
            }
        }
        public string Value_DbType
        {
            get
            {
                if (!config.ContainsKey(ProductConfig.entry_DbType))
                {
                    return "";
                }
                return config[ProductConfig.entry_DbType];
            }
            // The connection string field and its example both depend on the selected type, so
            // both are notified again. For example, switching from mssql to sqlite hides the
            // connection string because sqlite needs none.
            set
            {
                config[ProductConfig.entry_DbType] = value;
                Notify(() => Visible_DbConnectionString);
                Notify(() => Visible_DbConnectionStringExample);
            }
        }
        public string Validation_DbType
        {
            get
            {
                if (!validation.ContainsKey(ProductConfig.entry_DbType))
                {
                    return "";
                }
                return validation[ProductConfig.entry_DbType];
            }
        }
        public bool Visible_DbConnectionString
        {
            get
            {
                if (config.ContainsKey(ProductConfig.entry_DbConnectionString) && ProductConfig.entry_DbConnectionString.Visible)
                {
                    // SingleOrDefault gives null when Value_DbType matches no key, such as an
                    // empty or unknown value, and that hides the field; the keys in the list are
                    // distinct, so a value cannot match more than one of them.
                    DbTypeUiData myDbaType = DbTypesList.Where(x => x.Key == Value_DbType).SingleOrDefault();
                    if(myDbaType != null)
                    {
                        if(myDbaType.ConnectionStringNeeded == true)
                        {
                            return true;
                        }
                    }
                }
                return false;
            }
        }
        public string Value_DbConnectionString {
            get
            {
                if (!config.ContainsKey(ProductConfig.entry_DbConnectionString))
                {
                    return "";
                }
                return config[ProductConfig.entry_DbConnectionString];
            }
            set
            {
                config[ProductConfig.entry_DbConnectionString] = value;
            }
        }
        public string Validation_DbConnectionString
        {
            get
            {
                if (!validation.ContainsKey(ProductConfig.entry_DbConnectionString))
                {
                    return "";
                }
                return validation[ProductConfig.entry_DbConnectionString];
            }
        }
        /// <summary>
        /// One database choice for the page. Key is the value stored in the config,
        /// ConnectionStringNeeded decides whether the connection string field is shown, and a null
        /// ExampleConnectionStringResource hides the example.
        /// </summary>
        public class DbTypeUiData
        {
            public string Key { get; set; }
            public string DisplayName { get; set; }
            public bool ConnectionStringNeeded { get; set; }
            public string ExampleConnectionStringResource { get; set; }
        }
        public bool Visible_Radius_Port
        {
            get
            {
                return (config.ContainsKey(ProductConfig.entry_Radius_Port) && ProductConfig.entry_Radius_Port.Visible);
            }
        }
        public string Value_Radius_Port
        {
            get
            {
                if (!config.ContainsKey(ProductConfig.entry_Radius_Port))
                {
                    return "";
                }
                return config[ProductConfig.entry_Radius_Port];
            }
            set
            {
                config[ProductConfig.entry_Radius_Port] = value;
            }
        }
        public string Validation_Radius_Port
        {
            get
            {
                if (!validation.ContainsKey(ProductConfig.entry_Radius_Port))
                {
                    return "";
                }
                return validation[ProductConfig.entry_Radius_Port];
            }
        }
        /// <summary>
        /// The proxy section's visibility follows the server entry alone; the enabled, port, user
        /// and password entries are not checked.
        /// </summary>
        public bool Visible_Proxy
        {
            get
            {
                return (config.ContainsKey(ProductConfig.entry_Proxy_Server) && ProductConfig.entry_Proxy_Server.Visible);
            }
        }
        /// <summary>
        /// Reads "true" in any letter case as true; a missing entry or any other text, such as
        /// "yes" or "1", gives false. The setter always stores lowercase "true" or "false".
        /// </summary>
        public bool Value_Proxy_Enabled
        {
            get
            {
                if (!config.ContainsKey(ProductConfig.entry_Proxy_Enabled))
                {
                    return false;
                }
                return (String.Compare(config[ProductConfig.entry_Proxy_Enabled], "true", true) == 0);
            }
            set
            {
                config[ProductConfig.entry_Proxy_Enabled] = value ? "true" : "false";
            }
        }
        public string Value_Proxy_Server
        {
            get
            {
                if (!config.ContainsKey(ProductConfig.entry_Proxy_Server))
                {
                    return "";
                }
                return config[ProductConfig.entry_Proxy_Server];
            }
            set
            {
                config[ProductConfig.entry_Proxy_Server] = value;
            }
        }
        public string Value_Proxy_Port
        {
            get
            {
                if (!config.ContainsKey(ProductConfig.entry_Proxy_Port))
                {
                    return "";
                }
                return config[ProductConfig.entry_Proxy_Port];
            }
            set
            {
                config[ProductConfig.entry_Proxy_Port] = value;
            }
        }
        public string Validation_Proxy_Port
        {
            get
            {
                if (!validation.ContainsKey(ProductConfig.entry_Proxy_Port))
                {
                    return "";
                }
                return validation[ProductConfig.entry_Proxy_Port];
            }
        }
        public string Value_Proxy_User
        {
            get
            {
                if (!config.ContainsKey(ProductConfig.entry_Proxy_User))
                {
                    return "";
                }
                return config[ProductConfig.entry_Proxy_User];
            }
            set
            {
                config[ProductConfig.entry_Proxy_User] = value;
            }
        }
        public string Value_Proxy_Password
        {
            get
            {
                if (!config.ContainsKey(ProductConfig.entry_Proxy_Password))
                {
                    return "";
                }
                return config[ProductConfig.entry_Proxy_Password];
            }
            set
            {
                config[ProductConfig.entry_Proxy_Password] = value;
            }
        }

        /// <summary>
        /// Exposed both as this field and through DbTypesList; both refer to the same list, so a
        /// change made through either is seen by the other.
        /// </summary>
        public List<DbTypeUiData> dbTypesList;
        public List<DbTypeUiData> DbTypesList { get { return dbTypesList; } }

        /// <summary>
        /// True only when the selected type is found and has an example resource: mssql and
        /// postgresql have one, while sqlite and an unknown or empty type do not. Unlike the
        /// connection string field, this does not check whether the connection string entry is
        /// present.
        /// </summary>
        public bool Visible_DbConnectionStringExample
        {
            get
            {
                DbTypeUiData myDbaType = DbTypesList.Where(x => x.Key == Value_DbType).SingleOrDefault();
                return myDbaType != null && myDbaType.ExampleConnectionStringResource != null;
            }
        }
    }
}
