/*
 * Keeps settings in memory in one dictionary keyed by (component, key) pairs, so a component acts
 * as a scope and each key is unique within it. The constructor seeds two RADIUS servers and an
 * AuthApi consumer list, each list stored as one JSON string under its scope, plus an AuthApi
 * enabled flag. All reads and writes go straight to that dictionary, and reading an absent key
 * yields an empty value rather than an error.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELVALIA.Services.Shared.Settings;
using WELVALIA.Services.Interfaces.DTOs;
using WELVALIA.Services.Interfaces.Services;
using Newtonsoft.Json;
using WELVALIA.Services.Interfaces;
using WELVALIA.Services.Interfaces.StringEnums;

namespace WELVALIA.Services.Shared.Stubbed
{
    public class InMemorySettingsService : RetryableStubbedService, ISettingsService
    {
        /// <summary>
        /// KeyValuePair is a struct compared by its fields, so two pairs built from equal component
        /// and key strings find the same entry; with no comparer given, matching is case-sensitive.
        /// </summary>
        private readonly Dictionary<KeyValuePair<string, string>, string> _settings = new Dictionary<KeyValuePair<string, string>, string>();

        public InMemorySettingsService()
        {
            PopulateWithDefaults();
        }

        public void PopulateWithDefaults()
        {
            var radiusClients = new List<RadiusClientSettings> {
              new RadiusClientSettings("Bob","10.0.0.100", "Blah2", 1, Guid.NewGuid().ToString(), String.Empty, false, false)
            , new RadiusClientSettings("Susan","192.168.137.130", "Blah", 1, Guid.NewGuid().ToString(), String.Empty, false, false)
            };
            var attributes = new List<RadiusAttributeSettings>();
            attributes.Add(new RadiusAttributeSettings("1", "4", "NAS-IP-Address", "string", 1, 0, "10.0.0.100"));
            attributes.Add(new RadiusAttributeSettings("1", "2", "User-Password", "string", 1, 0, ""));


            var radiusServers = new List<RadiusServerSettings>();
            // Both servers reference the same client and attribute lists, but serialization writes
            // them out in full under each server.
            radiusServers.Add(new RadiusServerSettings { Clients = radiusClients, Attributes = attributes, HostName = "radius1.example" });
            radiusServers.Add(new RadiusServerSettings { Clients = radiusClients, Attributes = attributes, HostName = "FooBar" });
            var radiusJson = JsonConvert.SerializeObject(radiusServers);
            // Readers get the whole server list back only by deserializing this single string.
            SetSetting(StringEnums.GetStringValue(SettingsScope.RADIUS), "Servers", radiusJson);

            var apiConsumers = new List<AuthApiConsumerSettings> { new AuthApiConsumerSettings { ApiUsername = "testuser", ApiPassword = "Password123", Name = "InMemory Consumer" } };
            var apiJson = JsonConvert.SerializeObject(apiConsumers);
            SetSetting(StringEnums.GetStringValue(SettingsScope.AuthApi), "api_consumers", apiJson);
            // bool.ToString yields "True" with a capital letter, so readers should parse the value
            // rather than compare it to lowercase text.
            SetSetting(StringEnums.GetStringValue(SettingsScope.AuthApi), "api_enabled", true.ToString());
        }

        public Setting GetSetting(string component, string key)
        {
            try
            {
                // A missing pair makes the indexer throw, which the catch turns into a Setting
                // with an empty value.
                return new Setting(component, key, _settings[new KeyValuePair<string, string>(component, key)]);
            }
            catch (Exception)
            {
                return new Setting(component, key, "");
            }
        }

        public void SetSetting(string component, string key, string value)
        {
            // Indexer assignment inserts or overwrites, so repeated calls with the same component
            // and key keep only the last value.
            _settings[new KeyValuePair<string, string>(component, key)] = value;
        }

        public List<Setting> GetSettings(string component)
        {
            // Scans every entry for an exact component match; an unknown component gives an empty
            // list, and order follows dictionary enumeration.
            return _settings.Where(setting => setting.Key.Key == component).Select(setting => new Setting(setting.Key.Key, setting.Key.Value, setting.Value)).ToList();
        }

        public List<string> GetComponents()
        {
            throw new NotImplementedException();
        }
    }
}
