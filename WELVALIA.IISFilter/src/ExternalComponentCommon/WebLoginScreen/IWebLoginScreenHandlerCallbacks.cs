/*
 * Callbacks that a web login screen handler uses to reach its host: the client IP, component type,
 * string session storage, login state, registration parameters and preferred languages.
 */
using System.Collections.Generic;
using System.Web;

namespace WELVALIA.ExternalComponentCommon.WebLoginScreen
{
    public interface IWebLoginScreenHandlerCallbacks
    {
        string GetUserIp();

        string GetComponentType();

        string GetSessionValue(string key);
        void SetSessionValue(string key, string value);
        void RemoveSessionValue(string key);

        void LogIn();
        bool IsLoggedIn();

        Dictionary<string, string> GetComponentRegistrationAdditionalParams();

        bool CustomLogoSupported();

        string[] GetPreferredLanguages();
    }
}
