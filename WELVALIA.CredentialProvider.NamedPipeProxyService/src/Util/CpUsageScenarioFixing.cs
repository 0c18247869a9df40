using System.Collections.Generic;
using WELVALIA.CredentialProvider.NamedPipeProxyService.DTOs;

namespace WELVALIA.CredentialProvider.NamedPipeProxyService.Util {
    /// <summary>
    /// The credential provider reports a detected unlock when it only guesses one; it counts as an
    /// unlock only for a user who has logged on through this provider type since the service
    /// started, and as a standard logon otherwise.
    /// </summary>
    public static class CpUsageScenarioFixing {
        private static readonly HashSet<string> LoggedInUsers = new HashSet<string>();

        public static CredentialProviderUsageScenario Fix(CredentialProviderUsageScenario scenario, CredentialProviderType cpType, string userSid) {
            if (scenario != CredentialProviderUsageScenario.UnlockWorkstation_Detected) {
                return scenario;
            }
            lock (LoggedInUsers) {
                return userSid != null && LoggedInUsers.Contains(cpType + "|" + userSid)
                    ? CredentialProviderUsageScenario.UnlockWorkstation
                    : CredentialProviderUsageScenario.Standard;
            }
        }

        public static void RegisterUserLoggedIn(CredentialProviderUsageScenario scenario, CredentialProviderType cpType, string userSid) {
            if (userSid == null) {
                return;
            }
            lock (LoggedInUsers) {
                LoggedInUsers.Add(cpType + "|" + userSid);
            }
        }
    }
}
