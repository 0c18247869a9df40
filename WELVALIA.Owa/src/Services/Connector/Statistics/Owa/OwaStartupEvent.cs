/*
 * Extends the component startup event for the Outlook Web App plugin with the plugin version,
 * stored in its string form.
 */
using System;

namespace WELVALIA.Services.Connector.Statistics.Owa
{
    /// <summary>
    /// Represents the startup of the OWA plugin.
    /// </summary>
    public class OwaStartupEvent : ComponentStartupEvent
    {
        private const string OwaVersionKey = "owa_version";

        public Version OwaVersion
        {
            get { return new Version((string)GetProperty(OwaVersionKey)); }
            set { AddProperty(OwaVersionKey, value.ToString()); }
        }

        public OwaStartupEvent(Version version)
            : base(WelvaliaComponents.OutlookWebAppPlugin)
        {
            if (version == null)
                version = new Version(0,0,0,0);
            OwaVersion = version;
        }
    }
}
