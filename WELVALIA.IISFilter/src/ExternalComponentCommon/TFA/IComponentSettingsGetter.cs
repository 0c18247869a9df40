/*
 * Contract for fetching a component's settings by its component type string and extra key/value
 * parameters.
 */
using System.Collections.Generic;
using WELVALIA.Services.Interfaces.ApiDTOs;

namespace WELVALIA.ExternalComponentCommon.TFA
{
    public interface IComponentSettingsGetter
    {
        ComponentSettings GetComponentSettings(string componentType, Dictionary<string, string> additionalParams);
    }
}
