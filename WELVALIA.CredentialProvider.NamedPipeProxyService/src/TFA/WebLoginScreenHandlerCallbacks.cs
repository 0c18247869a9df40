/*
 * Implements the callbacks a web login screen handler uses to reach request context: client IP,
 * component type and a session dictionary. The session is the caller's own dictionary, not a copy,
 * so every set or remove is visible to the caller after the handler runs. LogIn records
 * authentication in that session. It then reports the login with the usage scenario, provider type
 * and SID given at construction.
 */
using System;
using System.Collections.Generic;
using WELVALIA.CredentialProvider.NamedPipeProxyService.DTOs;
using WELVALIA.CredentialProvider.NamedPipeProxyService.Util;
using WELVALIA.Services.Connector;
using WELVALIA.Services.Interfaces.DTOs;

namespace WELVALIA.CredentialProvider.NamedPipeProxyService.TFA {
    internal class WebLoginScreenHandlerCallbacks : ExternalComponentCommon.WebLoginScreen
        .IWebLoginScreenHandlerCallbacks {
        private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();

        private static readonly string sessionDataKey_Authenticated = "authenticated";
        public static readonly string sessionDataKey_OfflineCacheKey = "offline_cache_key";

        private Dictionary<string, string> session;
        private string ip;
        private string componentType;
        private CredentialProviderUsageScenario cpUsageScenario;
        private CredentialProviderType cpType;
        private string userSid;

        public WebLoginScreenHandlerCallbacks(Dictionary<string, string> session, string ip, string componentType,
            CredentialProviderUsageScenario cpUsageScenario, CredentialProviderType cpType, string userSid) {
            this.session = session;
            this.ip = ip;
            this.componentType = componentType;
            this.cpUsageScenario = cpUsageScenario;
            this.cpType = cpType;
            this.userSid = userSid;
        }

        public string GetUserIp() {
            return ip;
        }

        public string GetComponentType() {
            return componentType;
        }

        public string GetSessionValue(string key) {
            Logger.Trace("Getting session value: {0}", key);
            string result = null;
            // TryGetValue leaves result null when the key is absent, so a missing key reads as
            // null.
            session.TryGetValue(key, out result);
            Logger.Trace("Session value: {0}={1}", key, result);
            return result;
        }

        public void SetSessionValue(string key, string value) {
            Logger.Trace("Setting session value: {0}={1}", key, value);
            // The indexer adds a missing key or overwrites an existing one.
            session[key] = value;
        }

        public void RemoveSessionValue(string key) {
            Logger.Trace("Removing session value: {0}", key);
            // Removing an absent key does nothing.
            session.Remove(key);
        }

        private const string trueStr = "true";

        public void LogIn() {
            Logger.Trace("Logging in");
            // Stored as the string true because the session holds only strings.
            SetSessionValue(sessionDataKey_Authenticated, trueStr);
            CpUsageScenarioFixing.RegisterUserLoggedIn(cpUsageScenario, cpType, userSid);
        }

        public bool IsLoggedIn() {
            Logger.Trace("Logging in");
            throw new Exception("Not supported");
        }

        public Dictionary<string, string> GetComponentRegistrationAdditionalParams() {
            // No extra registration parameters are supplied.
            return null;
        }

        public bool CustomLogoSupported() {
            return false;
        }

        public string[] GetPreferredLanguages() {
            // English is always the only preferred language.
            return new string[] {"en"};
        }
    }
}
