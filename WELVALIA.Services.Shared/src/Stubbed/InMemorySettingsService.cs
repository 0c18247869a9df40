/*
 * Holds settings as strings keyed by a component name and a key, guarded by one lock, and fills
 * them in the constructor through the same SetSetting that callers use. The seed writes two RADIUS
 * servers as one JSON array, a JSON list of API consumers, an API enabled flag and a WELVALIA
 * flag. Reading any pair that is absent yields a Setting with an empty value rather than an error.
 */
using System;
using System.Collections.Generic;
using WELVALIA.Services.Interfaces;
using WELVALIA.Services.Interfaces.DTOs;
using WELVALIA.Services.Interfaces.Services;
using WELVALIA.Services.Shared.Settings;
using Newtonsoft.Json;

namespace WELVALIA.Services.Shared.Stubbed
{
  /// <summary>
  /// Settings store kept in process memory and seeded with sample RADIUS, API and WELVALIA settings on
  /// construction, so every new instance starts from the same data.
  /// </summary>
  public class InMemorySettingsService : RetryableStubbedService, ISettingsService
  {
    /// <summary>
    /// The key pairs the component with the setting name, and both strings must match for a hit, so
    /// the same setting name under two components is two separate entries.
    /// </summary>
    private readonly Dictionary<KeyValuePair<string, string>, string> _settings =
      new Dictionary<KeyValuePair<string, string>, string>();

    /// <summary>
    /// Both GetSetting and SetSetting take this lock, so reads and writes from several threads
    /// never overlap on the dictionary.
    /// </summary>
    private readonly object _settingsLock = new object();

    public InMemorySettingsService()
    {
      PopulateWithDefaults();
    }

    private void PopulateWithDefaults()
    {
      // Each client gets a new GUID string on every construction, so these values differ between
      // instances.
      var clients = new List<RadiusClientSettings>()
      {
        new RadiusClientSettings(
          "Bob",
          "10.0.0.100",
          "Blah2",
          AuthenticationType.Validate,
          Guid.NewGuid().ToString(),
          "",
          false,
          false,
          false),
        new RadiusClientSettings(
          "Susan",
          "192.168.137.130",
          "Blah",
          AuthenticationType.Validate,
          Guid.NewGuid().ToString(),
          "",
          false,
          false,
          false)
      };

      var attributes = new List<RadiusAttributeSettings>()
      {
        new RadiusAttributeSettings(
          "1",
          "4",
          "NAS-IP-Address",
          "string",
          AuthenticationType.Validate,
          0,
          "10.0.0.100"),
        new RadiusAttributeSettings(
          "1",
          "2",
          "User-Password",
          "string",
          AuthenticationType.Validate,
          0,
          ""),
      };
 
      // Both servers reference the same client and attribute lists, and serialisation writes a
      // full copy of those lists into each server's JSON.
      var servers = new List<RadiusServerSettings>()
      {
        new RadiusServerSettings() {Clients = clients, Attributes = attributes, HostName = "radiushost.example", SettingsKey = "radiushost.example"},
        new RadiusServerSettings() {Clients = clients, Attributes = attributes, HostName = "FooBar", SettingsKey = "FooBar"}
      };

            // Mock RADIUS.
            var mockRadiusSettings = JsonConvert.SerializeObject(servers);

      SetSetting(Interfaces.StringEnums.StringEnums.GetStringValue(ComponentType.Radius), "Servers", mockRadiusSettings);

      var apiConsumers = new List<ApiConsumerSettings>
      {
        new ApiConsumerSettings
        {
          ApiUsername = "testuser",
          ApiPassword = "Password123",
          Name = "InMemory Consumer"
        }
      };
      var strApiConsumers = JsonConvert.SerializeObject(apiConsumers);
      SetSetting(Interfaces.StringEnums.StringEnums.GetStringValue(ComponentType.Api), "api_consumers", strApiConsumers);
      // bool.ToString gives "True" with a capital letter, while the WELVALIA flag below is stored
      // as lowercase "true", so the two flags differ in case as stored text.
      SetSetting(Interfaces.StringEnums.StringEnums.GetStringValue(ComponentType.Api), "api_enabled", true.ToString());

      // Welvalia
      SetSetting(Interfaces.StringEnums.StringEnums.GetStringValue(ComponentType.Welvalia), "AllowNon2FaUsers", "true");
    }

    public Setting GetSetting(string component, string key)
    {
      lock (_settingsLock)
      {
        try
        {
          return new Setting(component, key, _settings[new KeyValuePair<string, string>(component, key)]);
        }
        catch (Exception)
        {
          // Any exception inside the try, a missing pair included, becomes an empty value, so
          // callers cannot tell an unset setting from one set to empty text.
          return new Setting(component, key, "");
        }
      }
    }

    public void SetSetting(string component, string key, string value)
    {
      lock (_settingsLock)
      {
        _settings[new KeyValuePair<string, string>(component, key)] = value;
      }
    }
  }
}
