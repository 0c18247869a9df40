/*
 * Test double for IAuthenticator that never calls a service and answers from fixed user names, one
 * fixed IP and one fixed OTP, throwing or delaying the way the real authenticator's callers must
 * cope with.
 */
using System.Threading;
using WELVALIA.Utilities.Collections;
using WELVALIA.Utilities.Network;
using NLog;

namespace WELVALIA.ExternalComponentCommon.TFA
{
    public class StubbedAuthenticator : IAuthenticator
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public WELVALIA.Services.Interfaces.DTOs.TwoFactorAuthenticationTypes StartTwoFactorAuthenticationNoSend(string username, string ip, WELVALIA.Services.Interfaces.WhitelistComponent wlComponent)
        {
            // Delegates to the sending variant with PushComponent.NONE and keeps only the flags,
            // so both methods follow the same fixed rules.
            return StartTwoFactorAuthentication(username, ip, wlComponent, WELVALIA.Services.Interfaces.PushComponent.NONE).TwoFaTypes;
        }


        public WELVALIA.Services.Interfaces.DTOs.Start2FaResult StartTwoFactorAuthentication(string username, string ip, WELVALIA.Services.Interfaces.WhitelistComponent wlComponent, WELVALIA.Services.Interfaces.PushComponent pushComponent)
        {
            var extractedUsername = DomainHelper.ExtractUsername(username);
            Logger.Debug("Starting 2FA for user {0} (with original username {1}) with ip {2} from component {3}", extractedUsername, username, ip, wlComponent);
            // The checks run in order. The first fixed user always gets Application, even from the
            // fixed IP. Any other user from that IP is WhiteListed, including the second fixed
            // user, who is rejected with a user-account exception only from other addresses.
            // Everyone else gets None.
            if (extractedUsername == "alice")
                return new WELVALIA.Services.Interfaces.DTOs.Start2FaResult(WELVALIA.Services.Interfaces.DTOs.TwoFactorAuthenticationTypes.Application, null, null);
            else if (ip == "1.1.1.1")
                return new WELVALIA.Services.Interfaces.DTOs.Start2FaResult(WELVALIA.Services.Interfaces.DTOs.TwoFactorAuthenticationTypes.WhiteListed, null, null);

            else if (extractedUsername == "bob")
                throw new ExternalComponentUserAccountException("This user account may not be used");
            return new WELVALIA.Services.Interfaces.DTOs.Start2FaResult(WELVALIA.Services.Interfaces.DTOs.TwoFactorAuthenticationTypes.None, null, null);
        }


        public AuthenticationResult Authenticate(string username, string credential, WELVALIA.Services.Interfaces.MrkComponent mrkComponent)
        {
            var extractedUsername = DomainHelper.ExtractUsername(username);
            Logger.Debug("Authenticating an OTP for user {0} (with original username {1}), mrk component: {2}", extractedUsername, username, mrkComponent);
            // Blocks the calling thread for three seconds on every call before checking.
            Thread.Sleep(3000);

            // Only this one user with this one six-digit code succeeds; every other pair fails
            // with a fixed message.
            if (extractedUsername == "alice" && credential == "123456")
                return new AuthenticationResult(true);
            return new AuthenticationResult(false, new Some<string>("OTP is not valid"));
        }

        public AuthenticationResult CheckPushChallenge(string username, string pushChallengeId)
        {
            // Every push check fails outright and is never reported as pending.
            return new AuthenticationResult(false, false, new Some<string>("pushChallengeId is not valid"));
        }
    }
}
