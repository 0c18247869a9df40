/*
 * Keeps the RADIUS server list, each server with its clients, loaded lazily from one JSON setting
 * and written back whole after every change. The first access through Servers or any lookup loads
 * the list under a lock, and Reload discards it and reads storage again. Client operations find
 * the server by settings key, edit its Clients list in place, and then SaveServerSettings
 * serializes all servers. Servers stored without a settings key get their host name as their key
 * when loaded.
 */
using System.Collections.Generic;
using System.Linq;
using WELVALIA.Services.Interfaces;
using WELVALIA.Services.Interfaces.Services;
using WELVALIA.Services.Interfaces.StringEnums;
using WELVALIA.Utilities.Collections;
using Newtonsoft.Json;
using NLog;

namespace WELVALIA.Services.Shared.Settings
{
    public class RadiusSettings
    {
        // each server has a list of clients it serves
        private readonly ISettingsService _settings;
        private List<RadiusServerSettings> _servers;
        /// <summary>
        /// Set once the list has been read and never cleared, so later changes in storage are seen
        /// only after Reload.
        /// </summary>
        private bool loaded;
        /// <summary>
        /// Held only while loading or reloading.
        /// </summary>
        private readonly object loadSyncObj = new object();
        public const string ServersSettingName = "Servers";
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public RadiusSettings(ISettingsService settings)
        {
            _settings = settings;
        }

        private void EnsureLoaded()
        {
            lock (loadSyncObj)
            {
                if (!loaded)
                {
                    ReloadInternal();
                }
            }
        }

        public void Reload()
        {
            // reload shared settings
            lock(loadSyncObj)
            {
                ReloadInternal();
            }
        }

        private void ReloadInternal()
        {
            var radiusServerSettings = Option.Create(_settings.GetSetting(StringEnums.GetStringValue(ComponentType.RADIUS), ServersSettingName));
            if (!radiusServerSettings.HasValue)
            {
                Logger.Debug("No servers configured.  Creating empty server list.");
                _servers = new List<RadiusServerSettings>();
            }
            else
            {
                Logger.Debug("Server list found.  Deserializing.");
                // The option wraps the setting object, whose own Value holds the JSON text, hence
                // the double Value.
                _servers = JsonConvert.DeserializeObject<List<RadiusServerSettings>>(radiusServerSettings.Value.Value);

                // Migrate old settings
                if (_servers != null)
                {
                    foreach (RadiusServerSettings clientSettings in _servers)
                    {
                        // Entries saved without a settings key are keyed by host name. The change
                        // lives only in memory until the next save writes it out.
                        if (clientSettings.SettingsKey == null)
                        {
                            clientSettings.SettingsKey = clientSettings.HostName;
                            Logger.Trace("Creating default settings key for server: {0}", clientSettings.HostName);
                        }
                    }
                }
            }

            loaded = true;
        }

        public List<RadiusServerSettings> Servers
        {
            get
            {
                EnsureLoaded();
                return _servers;
            }
        }

        /// <summary>
        /// Adds a placeholder client to the given server with a fresh GUID id, loopback address and
        /// empty secret, saves, and returns that same instance looked up by its id.
        /// </summary>
        public RadiusClientSettings NewClient(string serverSettingsKey)
        {
            var clients = GetClientListForServer(serverSettingsKey);

            var new_guid = System.Guid.NewGuid();

            string new_id = new_guid.ToString();

            clients.Add(new RadiusClientSettings { ClientName = "New Client", ClientIp = "127.0.0.1", SharedSecret = "", VendorId = 0, Id = new_id });
            SaveServerSettings();

            return GetClientById(new_id, serverSettingsKey); //return the newly added client
        }

        public void AddClient(RadiusClientSettings client, string settingsKey)
        {
            GetClientListForServer(settingsKey).Add(client);
            SaveServerSettings();
        }

        public List<RadiusClientSettings> GetClientListForServer(string settingsKey)
        {
            return FindServerSettings(settingsKey).Clients;
        }

        private RadiusServerSettings FindServerSettings(string settingsKey)
        {
            EnsureLoaded();

            var serv = _servers.Find(s => s.SettingsKey == settingsKey);

            if (serv == null)
            {
                Logger.Debug("No RADIUS settings found for settings key " + settingsKey);
                return null;
            }

            return serv;
        }

        public void RemoveClient(string id, string settingsKey)
        {
            var clients = GetClientListForServer(settingsKey);

            // FindIndex gives -1 when no client has the id. RemoveAt(-1) then throws
            // ArgumentOutOfRangeException, which is logged, and the save is skipped.
            int idx = clients.FindIndex(s => s.Id == id);

            try
            {
                clients.RemoveAt(idx);
                SaveServerSettings();
            }
            catch (System.ArgumentOutOfRangeException)
            {
                Logger.Error(string.Format("Could not remove selected RADIUS Client {0}", id));
            }
        }

        public void RemoveServer(string settingsKey)
        {
            EnsureLoaded();

            // As in RemoveClient, an unknown key gives index -1 and ends in the logged exception
            // without a save.
            int idx = _servers.FindIndex(s => s.SettingsKey == settingsKey);

            try
            {
                _servers.RemoveAt(idx);
                SaveServerSettings();
            }
            catch (System.ArgumentOutOfRangeException)
            {
                Logger.Error(string.Format("Could not remove selected RADIUS Server {0}", settingsKey ?? "NULL"));
            }
        }

        private void SaveServerSettings()
        {
            // Ensures the list has been loaded before it is serialized. The whole list then
            // overwrites the stored value.
            EnsureLoaded();
            var settingValue = JsonConvert.SerializeObject(_servers);
            _settings.SetSetting(StringEnums.GetStringValue(ComponentType.RADIUS), ServersSettingName, settingValue);
        }

        public void UpdateClient(RadiusClientSettings client, string settingsKey)
        {
            // Replaces by removing the entry with the same id and appending the given one, so the
            // updated client moves to the end of the list. If no entry matches, the remove only
            // logs and the client is still added.
            RemoveClient(client.Id, settingsKey);
            AddClient(client, settingsKey);
            SaveServerSettings();
        }

        public static List<RadiusAttributeSettings> EnabledCheckAttributesByVendorID(string vendorID, RadiusServerSettings radiusServerSettings)
        {
            // Filters one server's attributes to those with Enabled 1, AttrCategory 0 and exactly
            // the given vendor id string.
            return radiusServerSettings.Attributes.Where(attr => attr.Enabled == 1 && attr.AttrCategory == 0 && attr.VendorId == vendorID).ToList();
        }

        public RadiusClientSettings GetClientById(string clientId, string settingsKey)
        {
            // Returns null when no client on that server has the id.
            return GetClientListForServer(settingsKey).Find(s => s.Id == clientId);
        }
    }
}
