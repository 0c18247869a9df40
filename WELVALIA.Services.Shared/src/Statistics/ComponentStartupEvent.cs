/*
 * Builds a "component_startup" statistics event that records the host environment at the moment it
 * is constructed. Each property is a typed view over the base event's property bag: the private
 * setter writes the value with AddProperty under a fixed key, and the getter reads it back with
 * GetProperty and casts it to string. The constructor fills all five values in sequence, so an
 * instance carries the OS version, OS name, runtime version, bitness and application version as
 * soon as it exists. Subclasses such as OwaStartupEvent add their own keys to the same bag after
 * this constructor finishes.
 */
using System;
using System.Linq;
using System.Reflection;
using NLog;

// ReSharper disable CheckNamespace
namespace WELVALIA.Services.Shared.Statistics
// ReSharper restore CheckNamespace
{
    public class ComponentStartupEvent : StatsEvent
    {
        /// <summary>
        /// Key strings are what ends up in the sent event data, so renaming one changes the field
        /// name the receiving side sees.
        /// </summary>
        private const string OsVersionKey = "os_version";
        public string OsVersion
        {
            // The cast is a plain reference cast, so a non-string stored under this key would
            // throw InvalidCastException here rather than be converted.
            get { return (string)GetProperty(OsVersionKey); }
            private set {  AddProperty(OsVersionKey, value); }
        }

        private const string OsNameKey = "os_name";
        public string OsName
        {
            get { return (string)GetProperty(OsNameKey);}
            private set { AddProperty(OsNameKey, value); }
        }

        private const string RuntimeVersionKey = "runtime_version";
        public string RuntimeVersion
        {
            get { return (string)GetProperty(RuntimeVersionKey);}
            private set { AddProperty(RuntimeVersionKey, value); }
        }

        private const string BitnessKey = "os_bitness";
        public string Bitness
        {
            get { return (string)GetProperty(BitnessKey);}
            private set { AddProperty(BitnessKey, value); }
        }

        private const string AppVersionKey = "app_version";
        public string AppVersion
        {
            get { return (string)GetProperty(AppVersionKey); }
            private set { AddProperty(AppVersionKey, value); }
        }

        /// <summary>
        /// The setters are private, so these values can only come from this constructor and cannot
        /// be changed afterwards.
        /// </summary>
        public ComponentStartupEvent(WelvaliaComponents component) : base("component_startup", component)
        {
            OsVersion = Environment.OSVersion.ToString();
            OsName = Utilities.OperatingSystemInfo.OperatingSystemName;
            RuntimeVersion = Environment.Version.ToString();
            Bitness = Utilities.OsBitness.Description;

            // GetExecutingAssembly returns the assembly holding this code, not the calling
            // application's entry assembly, so the version comes from this library even when a
            // subclass is built elsewhere; Single() throws if that assembly carries no
            // informational version attribute or more than one.
            var executingAssembly = (AssemblyInformationalVersionAttribute) Assembly.GetExecutingAssembly().GetCustomAttributes(typeof (AssemblyInformationalVersionAttribute), true).Single();
            AppVersion = executingAssembly.InformationalVersion;
        }
    }
}
