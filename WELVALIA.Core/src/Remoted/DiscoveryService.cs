/*
 * Answers discovery calls with the server's informational version and a process id, and ignores
 * all the client's component and version arguments. The version is read once from the executing
 * assembly and cached in a static field.
 */
using System.Linq;
using System.Reflection;
using WELVALIA.Services.Interfaces;
using WELVALIA.Services.Interfaces.DTOs;
using WELVALIA.Services.Interfaces.Services;

namespace WELVALIA.Core.Remoted
{
    [WelvaliaExceptionErrorHandlingBehavior]
    public class DiscoveryService : IDiscoveryService
    {
        /// <summary>
        /// Null until first read. The lazy fill is not synchronized, so concurrent first calls may
        /// each read the attribute, but they store the same value.
        /// </summary>
        private static string _assemblyVersion;

        public ServiceDiscoveryInfo Discover(CompatibilityComponent? clientComponent, string componentType, string clientComponentVersion, int? clientComponentCompatibility)
        {
            // A process id is created on every call. Only the version is cached.
            return new ServiceDiscoveryInfo { ServerVersion = AssemblyVersion, ProcessId = Servers.ProcessId.CreateProcessId() };
        }

        private static string AssemblyVersion
        {
            get
            {
                if (_assemblyVersion == null)
                {
                    // Single() throws if the assembly has no such attribute or has more than one.
                    var attr = (AssemblyInformationalVersionAttribute)Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyInformationalVersionAttribute), true).Single();
                    _assemblyVersion = attr.InformationalVersion;
                }
                return _assemblyVersion;
            }
        }
    }
}
