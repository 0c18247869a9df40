/*
 * Records which installer component was chosen, as a ComponentSelected installer event that keeps
 * the name under the installer_component property key.
 */
using WELVALIA.Services.Interfaces.StringEnums;
using WELVALIA.Services.Shared.Statistics;

namespace WELVALIA.Installer.Shared.Events
{
    public class ComponentSelectedEvent : InstallerEvent
    {
        private const string ComponentNameKey = "installer_component";

        public string ComponentName
        {
            get { return (string)GetProperty(ComponentNameKey); }
            private set { AddProperty(ComponentNameKey, value); }
        }

        public ComponentSelectedEvent(string componentName)
            : base(InstallerEventTypes.ComponentSelected)
        {
            ComponentName = componentName;
        }
    }
}
