/*
 * Records a startup event for the AD FS plugin that carries the AD FS version. The version is
 * stored as a string property and parsed back into a new Version object on every read.
 */
using WELVALIA.Services.Interfaces.StringEnums;

namespace WELVALIA.Services.Shared.Statistics.ADFS
{
    public class ADFSStartupEvent : ComponentStartupEvent
    {
        private const string ADFSVersionKey = "adfs_version";

        public System.Version ADFSVersion
        {
            get { return new System.Version((string) GetProperty(ADFSVersionKey)); }
            set { AddProperty(ADFSVersionKey, value.ToString()); }
        }

        public ADFSStartupEvent(System.Version version) : base(WelvaliaComponents.AdfsPlugin)
        {
            if (version == null)
            {
                version = new System.Version(0, 0, 0, 0);
            }
            ADFSVersion = version;
        }
    }
}
