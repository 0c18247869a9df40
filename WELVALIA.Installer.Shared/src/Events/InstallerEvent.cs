/*
 * Base for installer statistics events. It tags each event with the
 * WelvaliaComponents.TwoFactorAdUpn component and with an installation identifier shared by every
 * event in the application domain.
 */
using WELVALIA.Services.Interfaces.StringEnums;
using WELVALIA.Services.Shared.Statistics;
using System;

namespace WELVALIA.Installer.Shared.Events
{
    public class InstallerEvent : StatsEvent
    {
        private const string EventTypeKey = "event_type";
        private const string InstallationIdKey = "installation_guid";

        public string Name { get; private set; }

        public Guid InstallationId
        {
            get { return new Guid((string)GetProperty(InstallationIdKey)); }
            private set { AddProperty(InstallationIdKey, value.ToString()); }
        }

        /// <summary>
        /// Created once, when the type is initialized. Every event raised in one run therefore
        /// carries the same installation_guid and can be grouped.
        /// </summary>
        private static readonly Guid InstanceInstallationId = Guid.NewGuid();

        protected InstallerEvent(string eventName)
            : base(eventName, WelvaliaComponents.TwoFactorAdUpn)
        {
            InstallationId = InstanceInstallationId;
            Name = eventName;
        }

        /// <summary>
        /// Typed events all use the base name installer and carry the enum's string value both as
        /// Name and as the event_type property. The protected constructor instead uses its given
        /// name for both and adds no event_type.
        /// </summary>
        public InstallerEvent(InstallerEventTypes eventType)
            : base("installer", WelvaliaComponents.TwoFactorAdUpn)
        {
            InstallationId = InstanceInstallationId;
            Name = StringEnums.GetStringValue(eventType);
            AddProperty(EventTypeKey, StringEnums.GetStringValue(eventType));
        }
    }
}
