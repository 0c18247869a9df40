/*
 * Keeps settings from an ISettingsStorage as one JSON document mapping scope to key to JSON
 * string, and caches deserialized objects per scope/key beside it. Every public method takes
 * lockObj and calls Refresh first. Refresh passes the last known version to storage; when storage
 * reports UseCached, both maps are kept, and otherwise they are replaced and the parsed cache
 * emptied. Writing methods change the in-memory maps, then Save serializes the whole settings map
 * and records the version storage returns. The constructor performs the first load.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Dynamic;
using WELVALIA.Constants;
using WELVALIA.Services.Interfaces;
using WELVALIA.Services.Interfaces.StringEnums;
using Newtonsoft.Json;
using NLog;

namespace WELVALIA.Core.Settings
{
  public class JsonSettingsWithCaching
  {
    private readonly ISettingsStorage _storage;
    /// <summary>
    /// Null until the first successful load; handed to storage.Load so it can report that nothing
    /// has changed.
    /// </summary>
    private int? loadedVersion;

    // [scope][key] => JSON string
    private Dictionary<string, Dictionary<string, string>> settings;

    // [scope][key] => parsed object
    private Dictionary<string, Dictionary<string, object>> settingsParsed;

    private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

    /// <summary>
    /// Guards both maps and loadedVersion, which Refresh can replace at any call.
    /// </summary>
    object lockObj = new object();

    public JsonSettingsWithCaching(ISettingsStorage storage)
    {
      _storage = storage;
      Refresh();
    }

    /// <summary>
    /// The cached object is returned by reference, so caller changes show up in later reads until a
    /// reload. If the same scope/key was cached under another type, the cast throws
    /// InvalidCastException. A missing key yields a new T, which needs a parameterless constructor,
    /// and that instance is cached but not saved.
    /// </summary>
    public T GetCollection<T>(string scope, string key)
    {
      Logger.Trace("Getting collection: {0}/{1}", scope, key);

      lock (lockObj) {
        Refresh();

        // cached object
        object cachedObj = TwoLevelMapRead(settingsParsed, scope, key);
        // A cached null is not treated as a hit, so a stored JSON "null" is deserialized again on
        // every call.
        if (cachedObj != null) {
          Logger.Trace("Cached value found");
          return (T)cachedObj;
        }

        // json string 
        string jsonData = TwoLevelMapRead(settings, scope, key);
        if (jsonData == null)
          Logger.Trace("Value does not exist");
        else
          Logger.Trace("Value length: {0}", jsonData.Length);

        // deserialize
        T result = jsonData != null ? JsonConvert.DeserializeObject<T>(jsonData) : (T)Activator.CreateInstance(typeof(T));

        Logger.Trace("Writing to cache");
        TwoLevelMapWrite(settingsParsed, scope, key, (object)result);

        return (T)result;
      }
    }

    /// <summary>
    /// Keeps the caller's object itself in the parsed cache and its JSON in the string map, then
    /// saves the whole document.
    /// </summary>
    public void SetCollection<T>(string scope, string key, T value)
    {
      Logger.Trace("Setting collection: {0}/{1}", scope, key);

      lock (lockObj) {
        Refresh();

        // cache deserialized object
        TwoLevelMapWrite(settingsParsed, scope, key, (object)value);

        // serialize into json
        string jsonData = JsonConvert.SerializeObject(value);
        TwoLevelMapWrite(settings, scope, key, jsonData);

        Save();
      }
    }

    public string GetRawString(string scope, string key)
    {
      Logger.Trace("Getting raw string: {0}/{1}", scope, key);

      lock (lockObj) {
        Refresh();
        return TwoLevelMapRead(settings, scope, key);
      }
    }

    /// <summary>
    /// Writes only the string map before saving.
    /// </summary>
    public void SetRawString(string scope, string key, string value)
    {
      Logger.Trace("Setting raw string: {0}/{1}", scope, key);

      lock (lockObj) {
        Refresh();
        TwoLevelMapWrite(settings, scope, key, value);
        Save();
      }
    }

    /// <summary>
    /// Returns the live inner dictionary, not a copy. For an unknown scope it returns a fresh empty
    /// dictionary that is not stored.
    /// </summary>
    public Dictionary<string, string> GetAll(string scope)
    {
      Logger.Trace("Getting all: {0}", scope);

      lock (lockObj) {
        Refresh();

        Dictionary<string, string> scopeData;
        settings.TryGetValue(scope, out scopeData);
        if (scopeData == null)
          scopeData = new Dictionary<string, string>();

        return scopeData;
      }
    }

    /// <summary>
    /// Copies each inner map, so the result is detached from the cache.
    /// </summary>
    public IReadOnlyDictionary<string, IReadOnlyDictionary<string, string>> GetAll()
    {
      Logger.Trace("Getting all");

      lock (lockObj) {
        Refresh();
        return settings.ToDictionary(kv => kv.Key, kv => (IReadOnlyDictionary<string, string>)kv.Value.ToDictionary(kv2 => kv2.Key, kv2 => kv2.Value));
      }
    }

    public void RemoveScope(string scope)
    {
      Logger.Trace("Removing scope: {0}", scope);

      lock (lockObj) {
        Refresh();
        settings.Remove(scope);
        settingsParsed.Remove(scope);
        Save();
      }
    }

    /// <summary>
    /// Saves even when the scope or key did not exist.
    /// </summary>
    public void RemoveValue(string scope, string key)
    {
      Logger.Trace("Removing: {0}/{1}", scope, key);

      lock (lockObj) {
        Refresh();
        if (settings.ContainsKey(scope))
          settings[scope].Remove(key);
        if (settingsParsed.ContainsKey(scope))
          settingsParsed[scope].Remove(key);
        Save();
      }
    }

    public bool IsEmpty()
    {
      lock (lockObj) {
        Refresh();
        bool result = settings.Count == 0;
        Logger.Trace("Empty: {0}", result);
        return result;
      }
    }

    /// <summary>
    /// A null payload, or JSON that deserializes to null, leaves an empty settings map. The parsed
    /// cache is always rebuilt empty on reload because its objects may no longer match the new
    /// strings.
    /// </summary>
    void Refresh()
    {
      Logger.Trace("Refreshing cached data");
      var loadResult = _storage.Load(loadedVersion);

      if (loadResult.UseCached) {
        Logger.Trace("No change");
        return;
      }

      string rawJson = loadResult.DataOrNull;
      Logger.Trace("JSON string loaded: length={0}", rawJson?.Length ?? 0);

      var settings_ = rawJson != null ? JsonConvert.DeserializeObject<Dictionary<string, Dictionary<string, string>>>(rawJson) : null;

      Logger.Trace("JSON string deserialized");

      if (settings_ == null) {
        Logger.Info("Setting storage was empty on read.");
        settings_ = new Dictionary<string, Dictionary<string, string>>();
      }

      loadedVersion = loadResult.LoadedVersion;
      settings = settings_;
      settingsParsed =
        new Dictionary<string, Dictionary<string, object>>();

      Logger.Trace("Loaded version: {0}", loadedVersion);
    }

    void Save()
    {
      Logger.Trace("Saving");

      // Recording the version from this save lets the next Refresh get UseCached instead of
      // reloading data it just wrote.
      SaveResult saveResult = _storage.Save(JsonConvert.SerializeObject(settings));
      loadedVersion = saveResult.LoadedVersion;

      Logger.Trace("Saved, loaded version: {0}", loadedVersion);
    }

    static T TwoLevelMapRead<T>(Dictionary<string, Dictionary<string, T>> settings, string scope, string key)
    {
      // A read of an unknown scope returns the default value without adding the scope.
      if (!settings.ContainsKey(scope))
        return default(T);

      var scopeSettings = settings[scope];

      if (scopeSettings.ContainsKey(key))
        return scopeSettings[key];

      return default(T);
    }

    /// <summary>
    /// Creates the scope on demand and overwrites any existing value for the key.
    /// </summary>
    static void TwoLevelMapWrite<T>(Dictionary<string, Dictionary<string, T>> settings, string scope, string key, T value)
    {
      if (!settings.ContainsKey(scope))
        settings[scope] = new Dictionary<string, T>();

      settings[scope][key] = value;
    }
  }
}
