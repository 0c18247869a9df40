/*
 * Keeps RADIUS client and attribute configuration for each server host name, stored as one JSON
 * list under the Servers key of the RADIUS settings scope. The constructor loads that list once.
 * Per-host lookups then go through FindOrCreateServerSettings, which adds and saves an empty entry
 * for any host name not yet present, so even read calls can write to the store. Each change edits
 * the in-memory lists and then rewrites the whole serialised list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NLog;
using WELVALIA.Services.Interfaces;
using WELVALIA.Services.Interfaces.DTOs;
using WELVALIA.Services.Interfaces.Services;
using WELVALIA.Services.Interfaces.StringEnums;
using WELVALIA.Utilities.Collections;
using System.Net;
using Newtonsoft.Json;

namespace WELVALIA.Services.Shared.Settings
{
    public class RadiusSettings
    {
        public const string ServersSettingName = "Servers";

        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        private readonly ISettingsService _settings;
        /// <summary>
        /// All servers' settings, loaded in the constructor. The per-host client and attribute
        /// lists this class hands out are these same objects, so editing them changes what the next
        /// save writes.
        /// </summary>
        private List<RadiusServerSettings> _servers;

       
        /// <summary>
        /// Initialise the settings class with all of the necessary properties
        /// </summary>
        public RadiusSettings(ISettingsService settings)
        {
            _settings = settings;

            // The Option wraps the stored Setting itself, so the JSON text below is
            // setting.Value.Value.
            var setting = Option.Create(_settings.GetSetting(SettingsScope.RADIUS.GetStringValue(), ServersSettingName));

            if (!setting.HasValue)
            {
                //Create a default collection
                Logger.Debug("No servers configured.  Creating empty server list.");
                _servers = new List<RadiusServerSettings>();

            }

            else 
            {
                Logger.Debug("Server list found.  Deserializing.");
                _servers = JsonConvert.DeserializeObject<List<RadiusServerSettings>>(setting.Value.Value);
            }
                  
        }

        public List<RadiusServerSettings> Servers
        {
            get { return _servers; }
        }

       
        /// <summary>
        /// Runs the client's own Validate first, then checks IP uniqueness on this host. If no
        /// client has the IP, or the same client (same Id) keeps its IP, it returns true. If a
        /// different client holds the IP, it throws RadiusClientConfigurationException. It never
        /// returns false.
        /// </summary>
        public bool VerifySettings(RadiusClientSettings settings, string hostname)
        {
            
            settings.Validate();

            var clinetexists = this.FindClientByServerAndIP(settings.ClientIp, hostname);

            if (clinetexists == null)
            {
                Logger.Debug(string.Format("Could not find a RADIUS Client with IP : {0}", settings.ClientIp));
                return true;
            }
            else if (clinetexists.Id != settings.Id)
            {
                string msg1 = string.Format("There is already an existing RADIUS Client with IP : {0}", settings.ClientIp);
                Logger.Error(msg1);
                throw new RadiusClientConfigurationException(msg1);

            }
            else
            {
                Logger.Debug(string.Format("Client IP was not changed", settings.ClientIp));
            }
         

            return true;

        }

        private RadiusClientSettings FindClientByServerAndIP(string ClientIP, string ServerHostname) {
            // Returns the first client on the host whose IP string matches exactly, or null.
            return GetClientListForServer(ServerHostname).Find(s => s.ClientIp == ClientIP);
        }


        /// <summary>
        /// Adds a placeholder client with a fresh GUID as its Id, saves, and returns that client by
        /// looking up the Id again.
        /// </summary>
        public RadiusClientSettings NewClient(string hostName)
        {
            var clients = GetClientListForServer(hostName);
            Guid g = Guid.NewGuid();
            string guid = g.ToString();

            clients.Add(new RadiusClientSettings(){ClientName = "New Client", ClientIp = "127.0.0.1", SharedSecret = "", VendorId = 0, Id = guid});
            this.SaveServerSettings();
            return GetClientById(guid, hostName);
        }

        /// <summary>
        /// No IP or Id uniqueness check is made here; VerifySettings is the separate IP-clash
        /// check.
        /// </summary>
        public void AddClient(RadiusClientSettings client, string hostName)
        {
        
            var clients = GetClientListForServer(hostName);
            clients.Add(client);
            this.SaveServerSettings();
        }
    

        public List<RadiusClientSettings> GetClientListForServer(string hostName)
        {
            var list = FindOrCreateServerSettings(hostName).Clients;
     
            return list;
        }

        /// <summary>
        /// An unknown host name gets a new entry with empty client and attribute lists, saved at
        /// once, so lists for a newly created host are never null.
        /// </summary>
        private RadiusServerSettings FindOrCreateServerSettings(string hostName)
        {
            var setting = _servers.Find(s => s.HostName == hostName);

            if (setting == null)
            {
                Logger.Debug("No RADIUS settings found for host " + hostName + ".  Creating default settings.");
                setting = new RadiusServerSettings()
                {
                    Attributes = new List<RadiusAttributeSettings>(),
                    Clients = new List<RadiusClientSettings>(),
                    HostName = hostName,
                };

                _servers.Add(setting);

                this.SaveServerSettings();

            }

            return setting;
        }

        /// <summary>
        /// An unknown id gives index -1; RemoveAt throws ArgumentOutOfRangeException, which is
        /// logged, and no save happens.
        /// </summary>
        public void RemoveClient(string id, string hostname) {
            var list = GetClientListForServer(hostname);
            var index = list.FindIndex(s => s.Id == id);

            try {
                list.RemoveAt(index);
                this.SaveServerSettings();
            }
            catch (ArgumentOutOfRangeException)
            {
                Logger.Error(string.Format("Could not remove selected RADIUS Client {0}",id));
            }
        }

        private void SaveServerSettings()
        {
            _settings.SetSetting(SettingsScope.RADIUS.GetStringValue(), ServersSettingName, JsonConvert.SerializeObject(_servers));
         
        }

        /// <summary>
        /// Replaces by Id through remove then append, so an updated client moves to the end of the
        /// list. If the Id isn't found, the client is still added.
        /// </summary>
        public void UpdateClient(RadiusClientSettings client, string hostname) {
            this.RemoveClient(client.Id, hostname);
            this.AddClient(client, hostname);
            SaveServerSettings();
          
        }

        /// <summary>
        /// Returns the host's entry, creating and saving an empty one for an unknown machine name.
        /// </summary>
        public RadiusServerSettings ServerSettingsByMachineName(string machinename)
        {
            var settings = FindOrCreateServerSettings(machinename);

            if (settings == null)
            {
                Logger.Debug("No settings configured for machine name {0}.  The service will fail to start.", machinename);
                return new RadiusServerSettings();
            }
            
            return settings;
        }

        /// <summary>
        /// Returns the RADIUS clients whose IP matches the host name or one of the IPv4 addresses of the given host
        /// </summary>
        public List<RadiusClientSettings> ClientsFiltered(IPHostEntry client, string serverHostname)
        {
            // Only IPv4 addresses of the resolved host are compared. A client matches when its
            // stored IP text equals the host's name or the text of any of those addresses.
            var addressList = Array.FindAll(client.AddressList, a => a.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork);

            IEnumerable<string> clientIPList = addressList.Select(x => x.ToString());

            return GetClientListForServer(serverHostname).Where(rcs => rcs.ClientIp == client.HostName || clientIPList.Contains(rcs.ClientIp)).ToList();

      
        }

        public List<RadiusAttributeSettings> EnabledCheckAttributesByVendorID(string vendorID, string serverHostname) {

            // Keeps attributes with Enabled equal to 1, AttrCategory equal to 0 and this exact
            // VendorId string.
            return GetAttributesForServer(serverHostname).Where(attr => attr.Enabled == 1 && attr.AttrCategory == 0 && attr.VendorId == vendorID).ToList();
         
        }

        private List<RadiusAttributeSettings> GetAttributesForServer(string serverHostname)
        {
            var list = this.FindOrCreateServerSettings(serverHostname).Attributes;

            return list;
        }

        /// <summary>
        /// Replaces the host's whole attribute list, creating the host entry if needed, and saves.
        /// The passed list object itself is stored, not copied.
        /// </summary>
        public void UpdateServerSettings(string hostName, List<RadiusAttributeSettings> attributes) {
            var settings = ServerSettingsByMachineName(hostName);
            settings.Attributes = attributes;
            SaveServerSettings();
        }

        /// <summary>
        /// Takes the host name and attributes from the given object; its Clients are not used.
        /// </summary>
        public void UpdateServerSettings(RadiusServerSettings settings)
        {
            UpdateServerSettings(settings.HostName, settings.Attributes);
        }

        public RadiusClientSettings GetClientById(string clientId, string hostName)
        {
   
            // Null when no client on this host has this Id.
            RadiusClientSettings s = GetClientListForServer(hostName).Find(c => c.Id == clientId);
       
            return s;
        }

        public RadiusClientSettings GetClientByName(string clientName, string hostName)
        {

            // Returns the first client with this name, or null. Names need not be unique, since
            // NewClient gives every placeholder the name "New Client".
            RadiusClientSettings s = GetClientListForServer(hostName).Find(c => c.ClientName == clientName);

            return s;
        }
    }
}
