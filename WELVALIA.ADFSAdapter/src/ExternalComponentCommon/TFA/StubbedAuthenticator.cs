/*
 * Test double for IAuthenticator that answers from fixed usernames, an IP address and a code
 * without calling any service. Like the real authenticator, it strips the domain from usernames
 * first.
 */
using System;
using System.Threading;
using WELVALIA.Services.Interfaces.DTOs;
using WELVALIA.Services.Interfaces;

using NLog;
using WELVALIA.Utilities.Collections;
using WELVALIA.Utilities.Network;

namespace WELVALIA.ExternalComponentCommon.TFA
{
    public class StubbedAuthenticator : IAuthenticator
    {

        private static readonly Logger Logger = NLog.LogManager.GetCurrentClassLogger();

        public Start2FaResult StartTwoFactorAuthentication(String username, String ip, WhitelistComponent wlComponent, PushComponent pushComponent)
        {
            String extractedUsername = DomainHelper.ExtractUsername(username);
            Logger.Debug("Starting 2FA for user {0} (with original username {1}) with ip {2} from component {3}",
                extractedUsername, username, ip, wlComponent);
            if (extractedUsername == "alice")
                return new Start2FaResult(TwoFactorAuthenticationTypes.Application, null, null);
            if (ip == "1.1.1.1")
                return new Start2FaResult(TwoFactorAuthenticationTypes.WhiteListed, null, null);
            if (extractedUsername == "bob")
                throw new ExternalComponentUserAccountException("This user account may not be used");
            return new Start2FaResult(TwoFactorAuthenticationTypes.None, null, null);
        }

        public TwoFactorAuthenticationTypes StartTwoFactorAuthenticationNoSend(String username, String ip, WhitelistComponent wlComponent)
        {
            // Passes PushComponent.NONE and keeps only the types, so it throws for the same user
            // and IP combinations as the start method.
            return StartTwoFactorAuthentication(username, ip, wlComponent, PushComponent.NONE).TwoFaTypes;
        }



        public AuthenticationResult Authenticate(String username, String credential, MrkComponent mrkComponent)
        {
            String extractedUsername = DomainHelper.ExtractUsername(username);


            Logger.Debug("Authenticating an OTP for user {0} (with original username {1}), mrk component: {2}", extractedUsername, username, mrkComponent);
            // Every call waits three seconds, whether the code is right or not.
            Thread.Sleep(3000);
            // Only alice with 123456 succeeds; anything else fails with a fixed message.
            if (extractedUsername == "alice" && credential == "123456")
                return new AuthenticationResult(true);

            Some<String> failureMessage = new Some<String>("OTP is not valid");
            return new AuthenticationResult(false, failureMessage);
        }

        public AuthenticationResult CheckPushChallenge(string username, string pushChallengeId)
        {
            Some<String> failureMessage = new Some<String>("pushChallengeId is not valid");
            // Every push check fails with PushAskAgain false.
            return new AuthenticationResult(false, false, failureMessage); 
        }
    }
}
