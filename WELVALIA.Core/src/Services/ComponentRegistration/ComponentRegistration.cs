/*
 * Tracks registered components by settings key. It covers lookup, registration with machine name,
 * state and extra parameters, conversion to a new key, unregistering, reading and writing
 * settings, version increments, counts and statistics.
 */
using System.Collections.Generic;
using WELVALIA.Core.Services.Security;
using WELVALIA.Services.Interfaces.ApiDTOs;
using WELVALIA.Utilities.Collections;



namespace WELVALIA.Core.Services.ComponentRegistration
{
    internal interface IComponentRegistration
    {
        string FindBySettingsKey(string settingsKey);
        /// <summary>
        /// Takes the same machine name, state and parameter arguments as RegisterNew, but in a
        /// different order, so check the argument order when calling either method.
        /// </summary>
        bool UpdateIfNeeded(string foundSettingsKey, MachineName machineName, ComponentState componentState, Dictionary<string, string> additionalParams);
        string ConvertToNewSettingsKey(string foundSettingsKey, string settingsKey);
        string RegisterNew(string settingsKey, MachineName machineName, Dictionary<string, string> additionalParams, ComponentState componentState);
        bool UnregisterBySettingsKey(string settingsKey);
        /// <summary>
        /// Returns the settings as an untyped object, while GetCurrentSettings returns the typed
        /// registration.
        /// </summary>
        object GetCurrentSettingsRaw(string foundSettingsKey);
        WELVALIA.Services.Interfaces.ApiDTOs.ComponentRegistration GetCurrentSettings(string foundSettingsKey, long? onlyAfterVersion);
        int? GetHighestSeenCompatibility(string foundSettingsKey);
        List<ComponentInfoWithSettings> GetComponents();
        ComponentInfoWithSettings GetComponent(string foundSettingsKey);
        void SetSettings(ComponentWithSettings component);
        int GetCount();
        ComponentTypeStatistics GetStatistics(int? listsLimit);
        void IncrementVersion(string settingsKey);
    }

    /// <summary>
    /// Declared in the same order as MachineNameDescriptionType in the Security namespace, so both
    /// enums give each name the same underlying value.
    /// </summary>
    public enum MachineNameDescriptionTypeSerializable
    {
        NONE,
        RUNNING_AS,
        INVITED_BY,
        AUTHENTICATION_SERVER_COMPUTER,
        USING_API
    }
}
