/*
 * Declares the service that registers components and manages their settings. Only
 * RegisterComponent and UnregisterComponent are WCF operations declaring WelvaliaFault; the New,
 * Internal, lookup and settings members are plain methods for in-process callers. The newer
 * register methods take the component type as a string and return a ComponentRegistration. Most
 * other members are keyed by component type, and some also by a computer key.
 */
using System.Collections.Generic;
using System.ServiceModel;
using WELVALIA.Services.Interfaces.ApiDTOs;
using WELVALIA.Services.Interfaces.Exceptions;

namespace WELVALIA.Services.Interfaces.Services
{
    [ServiceContract]
    public interface IComponentSettingsService : IRetryableService
    {
        /// <summary>
        /// MessageParameter renames scope on the wire, so callers send it as componentType although
        /// the code calls it scope; UnregisterComponent does the same.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        string RegisterComponent([MessageParameter(Name = "componentType")] SettingsScope scope, string callerName, string machineName, Dictionary<string, string> additionalParams);

        /// <summary>
        /// Adds componentState, a startup flag and a nullable settings version that the WCF
        /// RegisterComponent does not accept; RegisterComponentNewInternal has the same signature.
        /// </summary>
        ComponentRegistration RegisterComponentNew(string componentType, string callerName, string machineName, Dictionary<string, string> additionalParams, ComponentState componentState, bool componentStartup, long? getSettingsOnlyAfterVersion);

        ComponentRegistration RegisterComponentNewInternal(string componentType, string callerName, string machineName, Dictionary<string, string> additionalParams, ComponentState componentState, bool componentStartup, long? getSettingsOnlyAfterVersion);

        /// <summary>
        /// Takes a settings key in place of a caller name and has no additional parameters.
        /// </summary>
        ComponentRegistration RegisterInternalComponent(string componentType, string settingsKey, string machineName, bool componentStartup);

        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        void UnregisterComponent([MessageParameter(Name = "componentType")] SettingsScope scope, string callerName, string machineName, Dictionary<string, string> additionalParams);

        void UnregisterComponentNew(string componentType, string callerName, string machineName);

        int? GetHighestSeenCompatibility(string componentType, string callerName, string machineName);

        List<ComponentInfoWithSettings> GetComponentSettings(string componentType);

        List<OriginInfo> GetAllOrigins();

        void SetComponentSettings(string componentType, List<ComponentWithSettings> components);

        int GetComponentCount(string componentType);

        ComponentTypeStatistics GetComponentStatistics(string componentType, int? listsLimit);

        /// <summary>
        /// UnregisterComponentByKey narrows by both component type and key, while
        /// UnregisterAllComponentsByKey takes the key alone.
        /// </summary>
        void UnregisterComponentByKey(string componentType, string key);

        void UnregisterAllComponentsByKey(string key);

        string GetFidoOrigin_OrNull(string componentType, string computerKey);
        string GetComponentName_OrNull(string componentType, string computerKey);
    }
}
