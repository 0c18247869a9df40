/*
 * Describes a component starting up as a statistics event named component_startup. It records the
 * operating system version, runtime version, bitness and application version as strings. Each
 * property reads and writes through the base event's GetProperty and AddProperty under a fixed
 * key, so the values live in the event's property store rather than in fields.
 */
using System;
using System.Reflection;
using System.Linq;

namespace WELVALIA.Services.Connector.Statistics
{
    /// <summary>
    /// Represents the startup of a WELVALIA plugin/component.
    /// </summary>
    public class ComponentStartupEvent : StatsEvent
    {
        private const string OsVersionKey = "os_version";
        private const string RuntimeVersionKey = "runtime_version";
        private const string BitnessKey = "os_bitness";
        private const string AppVersionKey = "app_version";

        /// <summary>
        /// The setters are private, so these four values come only from the constructor.
        /// </summary>
        public string OsVersion
        {
            get { return (string)GetProperty(OsVersionKey); }
            private set { AddProperty(OsVersionKey, value); }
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

        public ComponentStartupEvent(WelvaliaComponents component)
            : base("component_startup", component)
        {
            OsVersion = Environment.OSVersion.ToString();

            RuntimeVersion = Environment.Version.ToString();

            Bitness = Utilities.OsBitness.Description;

            // Single throws unless the executing assembly carries exactly one
            // AssemblyInformationalVersionAttribute, so a build without it cannot construct this
            // event.
            var a = (AssemblyInformationalVersionAttribute)Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyInformationalVersionAttribute), true).Single();
            AppVersion = a.InformationalVersion;
        }
    }
}
