/*
 * A startup event for the IIS filter plugin that adds the OWA version as a string property; the
 * getter parses that string back into a Version.
 */
using WELVALIA.Services.Interfaces.DTOs;

namespace WELVALIA.Services.Shared.Statistics.Owa
{
    public class OwaStartupEvent : ComponentStartupEvent
    {
        private const string OwaVersionKey = "owa_version";

        public System.Version OwaVersion
        {
            get { return new System.Version((string)GetProperty(OwaVersionKey)); }
            set { AddProperty(OwaVersionKey, value.ToString()); }
        }

        public OwaStartupEvent(System.Version version)
            : base(WelvaliaComponents.IisFilterPlugin)
        {
            if (version == null)
                version = new System.Version(0, 0, 0, 0);
            OwaVersion = version;
        }
    }
}
