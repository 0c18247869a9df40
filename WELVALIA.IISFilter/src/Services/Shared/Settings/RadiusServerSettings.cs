/*
 * One RADIUS server entry with its host name, settings key, client list and attribute list,
 * serialized as an element of the stored server list.
 */
using System.Collections.Generic;

namespace WELVALIA.Services.Shared.Settings
{
    public class RadiusServerSettings
    {
        public List<RadiusAttributeSettings> Attributes;

        public RadiusServerSettings() {}

        public List<RadiusClientSettings> Clients { get; set; }
        public string HostName { get; set; }
        public string SettingsKey { get; set; }
    }
}
