/*
 * Builds the statistics event a component sends at startup, recording the OS version and name, the
 * runtime version, the OS bitness and the application version. Each value is kept in the base
 * event's property bag under a fixed key: setters call AddProperty, and getters cast the result of
 * GetProperty to string. The setters are private and only the constructor calls them, so each
 * instance holds the environment as it was when the event was built.
 */
using System;
using System.Linq;
using System.Reflection;

using WELVALIA.Services.Interfaces.DTOs;
using WELVALIA.Utilities;

namespace WELVALIA.Services.Shared.Statistics
{
    public class ComponentStartupEvent : StatsEvent
    {
        private const string OsVersionKey = "os_version";
        private const string OsNameKey = "os_name";
        private const string RuntimeVersionKey = "runtime_version";
        private const string BitnessKey = "os_bitness";
        private const string AppVersionKey = "app_version";

        public string OsVersion { get { return (string) GetProperty(OsVersionKey); } 
            private set { AddProperty(OsVersionKey, value); } }

        public string OsName { get { return (string)GetProperty(OsNameKey); }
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

        public ComponentStartupEvent(WelvaliaComponents component) : base("component_startup", component)
        {
            OsVersion = Environment.OSVersion.ToString();
            OsName = OperatingSystemInfo.OperatingSystemName;
            RuntimeVersion = Environment.Version.ToString();
            Bitness = OsBitness.Description;

            // Single throws unless exactly one informational version attribute is found.
            // GetExecutingAssembly reads the assembly that contains this constructor, not the
            // calling host's.
            var attr = (AssemblyInformationalVersionAttribute)Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyInformationalVersionAttribute), true).Single();
            AppVersion = attr.InformationalVersion;
        }
    }
}
