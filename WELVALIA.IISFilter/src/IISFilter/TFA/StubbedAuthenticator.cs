/*
 * Has the same IAuthenticator shape as the real adapter but wraps the shared stubbed authenticator
 * for the two-factor calls. The SID and primary SMTP address lookups do no directory or cache
 * work. Each returns its input unchanged after a trace log, so the SID or address itself is used
 * as the username.
 */
using WELVALIA.ExternalComponentCommon.TFA;
using WELVALIA.Services.Interfaces;
using WELVALIA.Services.Interfaces.DTOs;
using NLog;

namespace WELVALIA.IISFilter.TFA
{
    public class StubbedAuthenticator : IAuthenticator
    {
        private readonly ExternalComponentCommon.TFA.StubbedAuthenticator authenticator;

        private static readonly Logger Logger = NLog.LogManager.GetCurrentClassLogger();

        public StubbedAuthenticator()
        {
            authenticator = new ExternalComponentCommon.TFA.StubbedAuthenticator();
        }

        public Start2FaResult StartTwoFactorAuthentication(string username, string ip, WhitelistComponent wlComponent, PushComponent pushComponent)
        {
            return authenticator.StartTwoFactorAuthentication(username, ip, wlComponent, pushComponent);
        }

        public TwoFactorAuthenticationTypes StartTwoFactorAuthenticationNoSend(string username, string ip, WhitelistComponent wlComponent)
        {
            return authenticator.StartTwoFactorAuthenticationNoSend(username, ip, wlComponent);
        }

        public AuthenticationResult Authenticate(string username, string credential, MrkComponent mrkComponent)
        {
            return authenticator.Authenticate(username, credential, mrkComponent);
        }

        public AuthenticationResult CheckPushChallenge(string username, string pushChallengeId)
        {
            return authenticator.CheckPushChallenge(username, pushChallengeId);
        }

        public string SidToUsername(string sid)
        {
            Logger.Trace("Returning SID for SID {0} -> Username", sid);
            // Example: input "S-1-5-21-100" comes back as the username "S-1-5-21-100", and null
            // comes back as null. The real adapter instead maps empty input to null and looks the
            // value up.
            return sid;
        }

        public string PrimarySmtpAddressToUsername(string primarySmtpAddress)
        {
            Logger.Trace("Returning primary SMTP address for primary SMTP address {0} -> Username", primarySmtpAddress);
            return primarySmtpAddress;
        }
    }
}
