/*
 * Extends the startup event with the OWA version, stored as a string in the property bag and
 * parsed back into a Version on read.
 */
using System;

namespace WELVALIA.Services.Shared.Statistics.Owa
{
    public class OwaStartupEvent : ComponentStartupEvent
    {
        private const string OwaVersionKey = "owa_version";
        public Version OwaVersion
        {
            // A new Version is parsed on every read, so each call returns a separate object equal
            // to the stored value.
            get { return new Version((string)GetProperty(OwaVersionKey)); }
            set { AddProperty(OwaVersionKey, value.ToString());}
        }

        public OwaStartupEvent(Version version) : base(WelvaliaComponents.IisFilterPlugin)
        {
            if (version == null)
                version = new Version(0, 0, 0, 0);

            OwaVersion = version;
        }
    }
}
