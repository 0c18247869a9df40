/*
 * Builds the statistics event for one prerequisite check's result, choosing the event type from
 * the task outcome and storing the prerequisite name and message as properties. The constructor is
 * private, so instances come only from Create.
 */
using WELVALIA.Installer.Shared.Tasks;

namespace WELVALIA.Installer.Shared.Events
{
    public class PrerequisiteResultEvent : InstallerEvent
    {
        private const string PrerequisiteNameKey = "installer_prerequisite";
        private const string MessageKey = "message";

        public string PrerequisiteName
        {
            get { return (string)GetProperty(PrerequisiteNameKey); }
            private set { AddProperty(PrerequisiteNameKey, value); }
        }

        public string Message
        {
            get { return (string)GetProperty(MessageKey); }
            private set { AddProperty(MessageKey, value); }
        }

        private PrerequisiteResultEvent(InstallerEventTypes eventType, string prerequisiteName, string message): base(eventType)
        {
            PrerequisiteName = prerequisiteName;
            Message = message;
        }

        /// <summary>
        /// Example: Create("X", TaskOutcome.Warning, m) builds a PrerequisiteWarning event with
        /// PrerequisiteName X and Message m. An outcome outside Success, Warning and Failure
        /// returns null, and no event is built.
        /// </summary>
        public static PrerequisiteResultEvent Create(string prerequisiteName, TaskOutcome outcome, string message)
        {
            switch (outcome)
            {
                case TaskOutcome.Success:
                    return new PrerequisiteResultEvent(InstallerEventTypes.PrerequisiteSuccess, prerequisiteName, message);
                case TaskOutcome.Warning:
                    return new PrerequisiteResultEvent(InstallerEventTypes.PrerequisiteWarning, prerequisiteName, message);
                case TaskOutcome.Failure:
                    return new PrerequisiteResultEvent(InstallerEventTypes.PrerequisiteFailure, prerequisiteName, message);
                default:
                    return null;
            }
        }
    }
}
