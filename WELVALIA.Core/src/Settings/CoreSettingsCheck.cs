/*
 * Decides which scope/key settings count as core configuration and enforces that split.
 * IsCoreSetting holds the rule, and the other three methods build on it. CheckCoreSetting rejects
 * a single pair. FilterScope trims one scope's map. Filter applies FilterScope to each scope and
 * drops any scope left with no keys.
 */
using WELVALIA.Services.Interfaces;
using WELVALIA.Services.Interfaces.StringEnums;
using WELVALIA.Utilities;
using NLog;
using System;
using System.Collections.Generic;
using System.Linq;

namespace WELVALIA.Core.Settings
{
  internal static class CoreSettingsCheck
  {
    private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

    /// <summary>
    /// Scope names are matched with string ==, so the match is exact and case-sensitive. Every
    /// listed scope is excluded for all keys. In the AuthApi scope only "api_consumers" and
    /// "invitations" are excluded: AuthApi with key "invitations" gives false, while AuthApi with
    /// any other key falls through to later checks and ends at true.
    /// </summary>
    public static bool IsCoreSetting(string scope, string key)
    {
      if (scope == SettingsScope.OWA.GetStringValue())
        return false; // not core config

      if (scope == SettingsScope.RADIUS.GetStringValue())
        return false; // not core config

      if (scope == SettingsScope.AuthApi.GetStringValue()) {
        if (key == "api_consumers")
          return false; // not core config

        if (key == "invitations")
          return false; // not core config
      }

      if (scope == SettingsScope.IISFilter.GetStringValue())
        return false; // not core config

      if (scope == SettingsScope.WindowsLocalCredentialProvider.GetStringValue())
        return false; // not core config

      if (scope == SettingsScope.ADFSAdapter.GetStringValue())
        return false; // not core config

      if (scope == SettingsScope.Components.GetStringValue())
        return false; // not core config

      if (scope == SettingsScope.ComponentTypesOptions.GetStringValue())
        return false; // not core config

      if (scope == SettingsScope.IdentityProviderConfigurations.GetStringValue())
        return false; // not core config

      return true;
    }

    /// <summary>
    /// Returns normally for a core pair. Otherwise it logs the message at error level and throws a
    /// plain Exception.
    /// </summary>
    public static void CheckCoreSetting(string scope, string key)
    {
      if (!IsCoreSetting(scope, key)) {
        string msg = $"Is not core setting: {scope}, {key}";
        Logger.Error(msg);
        throw new Exception(msg);
      }
    }

    /// <summary>
    /// Builds a new dictionary, so orig is left unchanged.
    /// </summary>
    public static IReadOnlyDictionary<string, string> FilterScope(string scope, IReadOnlyDictionary<string, string> orig)
    {
      return orig.Where(kv => IsCoreSetting(scope, kv.Key))
                 .ToDictionary(kv => kv.Key, kv => kv.Value);
    }

    public static IReadOnlyDictionary<string, IReadOnlyDictionary<string, string>> Filter(
        IReadOnlyDictionary<string, IReadOnlyDictionary<string, string>> orig)
    {
      // A scope whose keys are all excluded, such as one from the OWA scope, filters to an empty
      // map and is left out of the result entirely.
      return orig.Select(kv => new KeyValuePair<string, IReadOnlyDictionary<string, string>>(kv.Key, FilterScope(kv.Key, kv.Value)))
                 .Where(kv => kv.Value.Count > 0)
                 .ToDictionary(kv => kv.Key, kv => kv.Value);
    }
  }
}
