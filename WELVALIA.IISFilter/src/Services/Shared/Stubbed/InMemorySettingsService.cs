/*
 * Keeps settings in a dictionary keyed by a (component, key) pair. A single lock guards every read
 * and write, so calls from several threads never touch the dictionary at the same time. The
 * constructor seeds sample RADIUS server, API consumer and OWA entries, and stores the list values
 * as JSON text. Reading a pair that was never set returns a setting with an empty value instead of
 * throwing.
 */
using System;
using System.Collections.Generic;
using WELVALIA.Services.Interfaces;
using WELVALIA.Services.Interfaces.DTOs;
using WELVALIA.Services.Interfaces.Services;
using WELVALIA.Services.Interfaces.StringEnums;
using WELVALIA.Services.Shared.Settings;
using Newtonsoft.Json;

namespace WELVALIA.Services.Shared.Stubbed
{
    public class InMemorySettingsService : RetryableStubbedService, ISettingsService
    {
        /// <summary>
        /// KeyValuePair equality compares both parts, so the same key under two different
        /// components gives two separate entries.
        /// </summary>
        private readonly Dictionary<KeyValuePair<string, string>, string> _settings =
            new Dictionary<KeyValuePair<string, string>, string>();
        /// <summary>
        /// GetSetting and SetSetting share this one lock object.
        /// </summary>
        private readonly object _settingsLock = new object();

        public InMemorySettingsService()
        {
            // Seeding happens inside the constructor, so the defaults exist before the first read.
            PopulateWithDefaults();
        }

        private void PopulateWithDefaults()
        {
            // Both sample servers below share these same client and attribute list instances.
            var radiusClients = new List<RadiusClientSettings>
            {
                new RadiusClientSettings("Bob", "10.0.0.100", "Blah2", 1, Guid.NewGuid().ToString(), "", false, false,false),
                new RadiusClientSettings("Susan", "192.168.137.130", "Blah", 1, Guid.NewGuid().ToString(), "", false, false,false),
            };

            var radiusAttributes = new List<RadiusAttributeSettings>
            {
                new RadiusAttributeSettings("1", "4", "NAS-IP-Address", "string", 1, 0, "10.0.0.100"),
                new RadiusAttributeSettings("1", "2", "User-Password", "string", 1, 0, ""),
            };

            var radiusServerSettings = new List<RadiusServerSettings>
            {
                new RadiusServerSettings
                {
                    Clients = radiusClients,
                    Attributes = radiusAttributes,
                    HostName = "radiushost.example",
                    SettingsKey = "radiushost.example"
                },
                new RadiusServerSettings
                {
                    Clients = radiusClients,
                    Attributes = radiusAttributes,
                    HostName = "FooBar",
                    SettingsKey = "FooBar"
                }
            };

            // The whole server list is stored as one JSON array string under the RADIUS
            // component's string value.
            var radiusSettingsJson = JsonConvert.SerializeObject(radiusServerSettings);
            SetSetting(ComponentType.RADIUS.GetStringValue(), "Servers", radiusSettingsJson);

            var apiConsumerSettings = new List<ApiConsumerSettings>
            {
                new ApiConsumerSettings
                {
                    ApiUsername = "testuser",
                    ApiPassword = "Password123",
                    Name = "InMemory Consumer"
                }
            };

            var apiConsumersJson = JsonConvert.SerializeObject(apiConsumerSettings);
            SetSetting(ComponentType.AuthApi.GetStringValue(), "api_consumers", apiConsumersJson);
            // This value is written as bool.TrueString, which is "True". The OWA flag below is
            // written as lowercase "true".
            SetSetting(ComponentType.AuthApi.GetStringValue(), "api_enabled", bool.TrueString);
            SetSetting(ComponentType.OWA.GetStringValue(), "AllowNon2FaUsers", "true");
        }

        public Setting GetSetting(string component, string key)
        {
            lock (_settingsLock)
            {
                try
                {
                    // The indexer throws KeyNotFoundException for a missing pair, and the catch
                    // below turns that into an empty value.
                    return new Setting(component, key, _settings[new KeyValuePair<string, string>(component, key)]);
                }
                catch (Exception)
                {
                    // Any exception produces an empty-string setting, not only a missing key, so a
                    // caller cannot tell an unset value from one stored as empty.
                    return new Setting(component, key, "");
                }
            }
        }

        public void SetSetting(string component, string key, string value)
        {
            lock (_settingsLock)
            {
                // Indexer assignment adds a new entry or overwrites an existing one, so setting
                // the same pair twice keeps the last value.
                _settings[new KeyValuePair<string, string>(component, key)] = value;
            }
        }
    }
}
