/*
 * Holds the chosen integration mode in a config dictionary that SetConfig takes and GetConfig
 * returns as the same instance. The mode is stored under ComputerConfig.entry_Integration_Mode as
 * the string value of the IntegrationMode enum and converted in both directions through
 * StringEnums. SetConfig refreshes all bindings after replacing the dictionary.
 */
using System;
using System.Collections.Generic;
using WELVALIA.Installer.Shared;
using WELVALIA.Installer.Shared.Config;
using WELVALIA.Installer.WpfUi.Utility;
using WELVALIA.Services.Interfaces;
using WELVALIA.Services.Interfaces.StringEnums;

namespace WELVALIA.Installer.WpfUi.ViewModels
{
    public class IntegrationModeControlVM : BaseViewModel, IWizardControlVM
    {
        private Dictionary<ConfigEntry, string> config = new Dictionary<ConfigEntry, string>();

        public IntegrationModeControlVM()
        {
            this.MoveNextCommand = new RelayCommand(() => { this.RaiseEvent(this.MoveNext); });
            this.MoveBackCommand = new RelayCommand(() => { this.RaiseEvent(this.MoveBack); });
        }

        public event EventHandler MoveNext;
        public event EventHandler MoveBack;

        public RelayCommand MoveNextCommand { get; set; }
        public RelayCommand MoveBackCommand { get; set; }

        public void SetConfig(Dictionary<ConfigEntry, string> config)
        {
            this.config = config;
            this.NotifyAll();
        }

        public Dictionary<ConfigEntry, string> GetConfig()
        {
            return this.config;
        }

        public bool HasSomeConfig()
        {
            // Any entry counts, visible or not.
            return this.config.Count > 0;
        }

        public IntegrationMode IntegrationMode
        {
            get
            {
                if (this.config.ContainsKey(ComputerConfig.entry_Integration_Mode))
                {
                    return StringEnums.GetEnumFromStringValue<IntegrationMode>(config[ComputerConfig.entry_Integration_Mode]);
                }

                // With no entry the page reports ActiveDirectory, but nothing is written to config until
                // the mode is set.
                return IntegrationMode.ActiveDirectory;
            }
            set
            {
                // Raises no PropertyChanged; the value goes straight into the shared dictionary,
                // where the caller sees it.
                config[ComputerConfig.entry_Integration_Mode] = StringEnums.GetStringValue(value);
            }
        }
    }
}
