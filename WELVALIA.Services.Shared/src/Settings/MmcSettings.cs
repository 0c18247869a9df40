/*
 * Adapts an ISettingsService for a settings console. Set writes one value under a component's
 * string name, GetSettingsForComponent reads back the settings stored under a name, and
 * GetComponents lists a name for each ComponentType value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELVALIA.Services.Interfaces;
using WELVALIA.Services.Interfaces.DTOs;
using WELVALIA.Services.Interfaces.Services;
using WELVALIA.Services.Interfaces.StringEnums;

namespace WELVALIA.Services.Shared.Settings
{
    public class MmcSettings
    {
        private readonly ISettingsService _settings;

        public MmcSettings(ISettingsService settings)
        {
            _settings = settings;

        }

        public void Set(ComponentType component, string key, string value)
        {
            // The key is scoped by the enum's string value, so reading it back needs that same
            // string.
            _settings.SetSetting(StringEnums.GetStringValue(component), key, value);
        }

        public List<Setting> GetSettingsForComponent(string componentName)
        {
            return _settings.GetSettings(componentName);
        }

        public List<string> GetComponents()
        {
            // Enum.GetValues returns every declared ComponentType member, so a newly added member
            // appears here automatically.
            var types = new List<ComponentType>((ComponentType[])Enum.GetValues(typeof(ComponentType)));
            var result = types.Select(x => StringEnums.GetStringValue(x)).ToList();

            return result;
        }
    }
}
