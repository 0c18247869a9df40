/*
 * Builds the statistics event that reports how one component's post-install task ended, turning
 * the task outcome into a success, warning or failure event type. The component name and message
 * live in the base event's property store under fixed keys, and the getters read back what the
 * private setters stored.
 */
using WELVALIA.Installer.Shared.Tasks;

namespace WELVALIA.Installer.Shared.Events
{
    public class ComponentPostInstallTaskResultEvent : InstallerEvent
    {
        private const string ComponentNameKey = "component";
        private const string MessageKey = "message";

        public string ComponentName
        {
            get { return (string)GetProperty(ComponentNameKey); }
            private set { AddProperty(ComponentNameKey, value); }
        }

        public string Message
        {
            get { return (string)GetProperty(MessageKey); }
            private set { AddProperty(MessageKey, value); }
        }

        private ComponentPostInstallTaskResultEvent(InstallerEventTypes eventType, string componentName, string message)
            : base(eventType)
        {
            ComponentName = componentName;
            Message = message;
        }

        /// <summary>
        /// Success, Warning and Failure each pick their own event type, and any other TaskOutcome
        /// value returns null. Callers must check the result before using it.
        /// </summary>
        public static ComponentPostInstallTaskResultEvent Create(string componentName, TaskOutcome outcome, string message)
        {
            switch (outcome)
            {
                case TaskOutcome.Success:
                    return new ComponentPostInstallTaskResultEvent(InstallerEventTypes.ComponentPostInstallTaskSuccess, componentName, message);
                case TaskOutcome.Warning:
                    return new ComponentPostInstallTaskResultEvent(InstallerEventTypes.ComponentPostInstallTaskWarning, componentName, message);
                case TaskOutcome.Failure:
                    return new ComponentPostInstallTaskResultEvent(InstallerEventTypes.ComponentPostInstallTaskFailure, componentName, message);
                default:
                    return null;
            }
        }
    }
}
