/*
 * Captures the running environment when an installer component starts: OS version and name,
 * runtime version, OS bitness and the executing assembly's informational version, together with
 * the caller's installation type and bootstrapper flag. Every value is written to the base event's
 * property store once, in the constructor, and read back through typed getters. The event uses the
 * named-event base constructor with the fixed name component_startup, so unlike the typed
 * installer events it gets no event_type property.
 */
using WELVALIA.Utilities;
using System;
using System.Linq;

namespace WELVALIA.Installer.Shared.Events
{
    public sealed class InstallerComponentStartupEvent : InstallerEvent
    {
        private const string OsVersionKey = "os_version";
        private const string OsNameKey = "os_name";
        private const string RuntimeVersionKey = "runtime_version";
        private const string BitnessKey = "os_bitness";
        private const string AppVersionKey = "app_version";
        private const string InstallationTypeKey = "installation_type";
        private const string BootstrapperUsedKey = "bootstrapper_used";

        public string OsVersion
        {
            get { return (string)GetProperty(OsVersionKey); }
            private set { AddProperty(OsVersionKey, value); }
        }

        public string OsName
        {
            get { return (string)GetProperty(OsNameKey); }
            private set { AddProperty(OsNameKey, value); }
        }

        public string RuntimeVersion
        {
            get { return (string)GetProperty(RuntimeVersionKey); }
            private set { AddProperty(RuntimeVersionKey, value); }
        }

        public string Bitness
        {
            get { return (string)GetProperty(BitnessKey); }
            private set { AddProperty(BitnessKey, value); }
        }

        public string AppVersion
        {
            get { return (string)GetProperty(AppVersionKey); }
            private set { AddProperty(AppVersionKey, value); }
        }

        public string InstallationType
        {
            get { return (string)GetProperty(InstallationTypeKey); }
            private set { AddProperty(InstallationTypeKey, value); }
        }

        public bool BootstrapperUsed
        {
            // This property is stored as a bool rather than a string, unlike the others here, so
            // the getter unboxes it directly.
            get { return ((bool)GetProperty(BootstrapperUsedKey)); }
            private set { AddProperty(BootstrapperUsedKey, value); }
        }

        public InstallerComponentStartupEvent(string installationType, bool bootstrapperUsed)
            : base("component_startup")
        {
            OsVersion = Environment.OSVersion.ToString();
            OsName = OperatingSystemInfo.OperatingSystemName;
            RuntimeVersion = Environment.Version.ToString();
            Bitness = OsBitness.Description;
            // Single throws unless exactly one AssemblyInformationalVersionAttribute is found, so
            // the constructor fails if the attribute is missing. GetExecutingAssembly returns the
            // assembly holding this class, so the version is that of this shared library, not of
            // the entry application.
            var appInfoVerAttr = (System.Reflection.AssemblyInformationalVersionAttribute)
                System.Reflection.Assembly.GetExecutingAssembly()
                    .GetCustomAttributes(
                        typeof(System.Reflection.AssemblyInformationalVersionAttribute), true).Single();

            AppVersion = appInfoVerAttr.InformationalVersion;
            InstallationType = installationType;
            BootstrapperUsed = bootstrapperUsed;
        }
    }
}
