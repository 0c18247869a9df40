/*
 * Adapts one HTTP request and its LoginState to the callbacks that the web login screen handler
 * calls. The screen keeps its own key/value data in the state's AlrilixLoginData dictionary and
 * sets Authenticated when login succeeds. It reads the client IP and the Accept-Language header
 * from the request. Both objects are held for the life of the instance, so each instance is tied
 * to one request and that request's login state.
 */
using System;
using System.Collections.Generic;
using System.Web;
using NLog;
using WELVALIA.ExternalComponentCommon;
using WELVALIA.ExternalComponentCommon.WebLoginScreen;
using WELVALIA.Services.Connector;

namespace WELVALIA.IdentityProvider.TFA
{
    /// <summary>
    /// Ties the web login screen to the configuration's login state in the browser session.
    /// </summary>
    internal class WebLoginScreenHandlerCallbacks : IWebLoginScreenHandlerCallbacks
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private readonly HttpRequestBase request;
        private readonly LoginState state;

        public WebLoginScreenHandlerCallbacks(HttpRequestBase request, LoginState state)
        {
            this.request = request;
            this.state = state;
        }

        public string GetUserIp()
        {
            return request.UserHostAddress;
        }

        public string GetComponentType()
        {
            return "identity_provider_connector";
        }

        public string GetSessionValue(string key)
        {
            Logger.Trace("Getting session value: {0}", key);
            string result = null;
            // TryGetValue leaves result null when the key is missing, so an absent key reads as
            // null instead of throwing.
            state.AlrilixLoginData.TryGetValue(key, out result);
            return result;
        }

        public void SetSessionValue(string key, string value)
        {
            Logger.Trace("Setting session value: {0}", key);
            // The indexer adds a new key or overwrites an existing one, so setting the same key
            // twice keeps only the last value.
            state.AlrilixLoginData[key] = value;
        }

        public void RemoveSessionValue(string key)
        {
            Logger.Trace("Removing session value: {0}", key);
            state.AlrilixLoginData.Remove(key);
        }

        public void LogIn()
        {
            Logger.Trace("Logging in");
            // The change only goes one way: nothing in this class ever sets Authenticated back to
            // false.
            state.Authenticated = true;
        }

        public bool IsLoggedIn()
        {
            return state.Authenticated;
        }

        public Dictionary<string, string> GetComponentRegistrationAdditionalParams()
        {
            return AdditionalParamsCreator.Create_IdentityProviderConnector();
        }

        public bool CustomLogoSupported()
        {
            return true;
        }

        public string[] GetPreferredLanguages()
        {
            // If the request has no Accept-Language header, the header lookup yields null and that
            // null is passed on unchanged.
            return TranslationsUtils.PreferredLanguagesFromAcceptLanguageHeader(request.Headers["Accept-Language"]);
        }
    }
}
