/*
 * One RADIUS server's host name, clients and attributes, serialised together as one entry of the
 * stored server list.
 */
using System.Collections.Generic;

namespace WELVALIA.Services.Shared.Settings
{
    public class RadiusServerSettings
    {
        public RadiusServerSettings()
        {
          
        }

        public List<RadiusClientSettings> Clients { get; set; }
        public List<RadiusAttributeSettings> Attributes;
        public string HostName { get; set; }
    }
}
