/*
 * Describes a server (host, port, version, compatibility level, last activity) as a plain settable
 * record. Builds the record for the running machine from its fully qualified domain name and the
 * executing assembly's version.
 */
using System;
using System.Reflection;
using WELVALIA.Utilities.Network;

namespace WELVALIA.Core.Servers
{
    public class StoredServerSerializable
    {
        public string Hostname { get; set; }
        public ushort Port { get; set; }
        public string Version { get; set; }
        public int DataCompatibility { get; set; }
        public DateTime LastActive { get; set; }
    }

    public static class ThisServerInfo
    {
        private static Version _assemblyVersion;

        public static string GetName()
        {
            return NetworkProperties.FullyQualifiedDomainName;
        }

        /// <summary>
        /// LastActive is set in UTC at the moment of the call, so each call yields a fresh
        /// timestamp.
        /// </summary>
        public static StoredServerSerializable Create(ushort port)
        {
            return new StoredServerSerializable
            {
                Hostname = GetName(),
                Port = port,
                Version = AssemblyVersion.ToString(4),
                DataCompatibility = 10,
                LastActive = DateTime.UtcNow
            };
        }

        /// <summary>
        /// Read from the executing assembly on first access, then reused from the static field.
        /// </summary>
        private static Version AssemblyVersion =>
            _assemblyVersion ?? (_assemblyVersion = Assembly.GetExecutingAssembly().GetName().Version);
    }
}
