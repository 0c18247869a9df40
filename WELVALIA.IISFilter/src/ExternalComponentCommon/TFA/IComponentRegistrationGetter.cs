/*
 * Contract for fetching a component's registration by its component type string and extra
 * key/value parameters.
 */
using WELVALIA.Services.Interfaces.ApiDTOs;
using System.Collections.Generic;

namespace WELVALIA.ExternalComponentCommon.TFA
{
    public interface IComponentRegistrationGetter
    {
        ComponentRegistration GetComponentRegistration(string componentType, Dictionary<string, string> additionalParams);
    }
}
