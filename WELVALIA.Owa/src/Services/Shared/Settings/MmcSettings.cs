using System;
using System.Collections.Generic;
using System.Linq;
using WELVALIA.Services.Interfaces;
using WELVALIA.Services.Interfaces.DTOs;
using WELVALIA.Services.Interfaces.Services;
using WELVALIA.Services.Interfaces.StringEnums;

namespace WELVALIA.Services.Shared.Settings
{
    /// <summary>
    /// Generic access to raw settings of any component scope.
    /// </summary>
    public class MmcSettings
    {
        private readonly ISettingsService _settings;

        public MmcSettings(ISettingsService settings)
        {
            _settings = settings;
        }

        public void Set(SettingsScope component, string key, string value)
        {
            _settings.SetSetting(component.GetStringValue(), key, value);
        }

        public List<Setting> GetSettingsForComponent(string componentName)
        {
            return _settings.GetSettings(componentName);
        }

        /// <summary>
        /// Gets a list of all components based on the SettingsScope StringEnums
        /// </summary>
        public List<string> GetComponents()
        {
            // Lists the string value of every SettingsScope member, in enum order.
            var type = new List<SettingsScope>((SettingsScope[])Enum.GetValues(typeof(SettingsScope)));
            return type.Select(x => x.GetStringValue()).ToList();
        }
    }
}
