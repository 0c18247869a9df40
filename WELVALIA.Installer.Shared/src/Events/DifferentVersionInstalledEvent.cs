/*
 * Reports an installed version that differs. The version is stored as a string property and parsed
 * back into a new Version on every read.
 */
using System;

namespace WELVALIA.Installer.Shared.Events
{
    public class DifferentVersionInstalledEvent : InstallerEvent
    {
        private const string InstalledVersionKey = "installed_version";

        public Version InstalledVersion
        {
            get { return new Version((string) GetProperty(InstalledVersionKey)); }
            // Passing a null version throws here, because ToString is called on it.
            private set { AddProperty(InstalledVersionKey, value.ToString()); }
        }

        public DifferentVersionInstalledEvent(Version installedVersion)
            : base(InstallerEventTypes.DifferentVersionInstalled)
        {
            InstalledVersion = installedVersion;
        }
    }
}
