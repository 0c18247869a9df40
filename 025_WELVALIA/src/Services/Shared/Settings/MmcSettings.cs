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

        public void Set(ComponentType component, string key, string value)
        {
            _settings.SetSetting(component.GetStringValue(), key, value);
        }

        public List<Setting> GetSettingsForComponent(string componentName)
        {
            return _settings.GetSettings(componentName);
        }

        /// <summary>
        /// Gets a list of all components based on the ComponentType StringEnums
        /// </summary>
        public List<string> GetComponents()
        {
            // Lists the string value of every ComponentType member, in enum order.
            var type = new List<ComponentType>((ComponentType[])Enum.GetValues(typeof(ComponentType)));
            var result = type.Select(x => x.GetStringValue()).ToList();
            return result;
        }
    }
}
