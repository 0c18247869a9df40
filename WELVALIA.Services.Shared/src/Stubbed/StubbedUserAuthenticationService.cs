/*
 * Answers two-factor authentication calls with results fixed by username, IP address, one-time
 * password and challenge ID. StartTwoFactorAuthenticationInternal holds the rules, and the public
 * start and type queries either pass its result on unchanged or run it through the push filter
 * first. The filter removes the Push flag and substitutes Sms when nothing else is left.
 * Authentication and push checks are single comparisons on the username and code, and no state is
 * kept between calls.
 */
using WELVALIA.Services.Interfaces;
using WELVALIA.Services.Interfaces.DTOs;
using WELVALIA.Services.Interfaces.Exceptions;
using WELVALIA.Services.Interfaces.Services;
using NLog;

namespace WELVALIA.Services.Shared.Stubbed
{
    public class StubbedUserAuthenticationService : RetryableStubbedService, IUserAuthenticationService
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public StubbedUserAuthenticationService()
        {
            Logger.Info("Initialising stubbed user authentication service");
        }

        #region stubbed methods

        public TwoFactorAuthenticationTypes StartTwoFactorAuthentication(string username, string ip, WhitelistComponent wlComponent)
        {
            return FilterAuthenticationTypesForComponentsWithoutPush(StartTwoFactorAuthenticationInternal(username, ip, wlComponent).TwoFaTypes);
        }

        public TwoFactorAuthenticationTypes StartTwoFactorAuthenticationNoSend(string username, string ip, WhitelistComponent wlComponent)
        {
            return StartTwoFactorAuthenticationInternal(username, ip, wlComponent).TwoFaTypes;
        }

        public Start2FaResult StartTwoFactorAuthenticationWithPush(string username, string ip, WhitelistComponent wlComponent, PushComponent pushComponent)
        {
            // pushComponent is not read; the full Start2FaResult from the internal rules is
            // returned as is.
            return StartTwoFactorAuthenticationInternal(username, ip, wlComponent);
        }
        
        public Start2FaResult StartTwoFactorAuthenticationInternal(string username, string ip, WhitelistComponent wlComponent)
        {
            Logger.Trace("Starting stubbed two-factor authentication for user: {0} with ip {1} from component {2}", username, ip, wlComponent);
            if (username == "alice")
            {
                return new Start2FaResult(TwoFactorAuthenticationTypes.Sms);
            }

            if (username == "bob")
            {
                throw new WelvaliaUserNotFoundException();
            }

            if (ip == "1.1.1.1")
            {
                return new Start2FaResult(TwoFactorAuthenticationTypes.Push);
            }

            if (username == "charlie")
            {
                return new Start2FaResult(TwoFactorAuthenticationTypes.Sms | TwoFactorAuthenticationTypes.Yubikey);
            }

            if (username == "derp")
            {
                return new Start2FaResult(TwoFactorAuthenticationTypes.Yubikey);
            }
            return new Start2FaResult(TwoFactorAuthenticationTypes.None);
        }

        public TwoFactorAuthenticationTypes GetAuthenticationTypes(string username)
        {
            return FilterAuthenticationTypesForComponentsWithoutPush(GetAuthenticationTypesInternal(username));
        }

        public TwoFactorAuthenticationTypes GetAuthenticationTypesWithPush(string username)
        {
            return GetAuthenticationTypesInternal(username);
        }

        public TwoFactorAuthenticationTypes GetAuthenticationTypesInternal(string username)
        {
            // the purpose of this method is to return the same thing as StartTwAuth. There is no real notion of usage type in WELVALIA, only CMA.
            return StartTwoFactorAuthentication(username, null, WhitelistComponent.None);
        }

        /// <summary>
        /// Only username "alice" with OTP "123456" is accepted; the computer, caller, machine and
        /// component arguments do not affect the result.
        /// </summary>
        public AuthResult Authenticate(string username, string otp, string computername, string callerName, string machineName, MrkComponent? mrkComponent)
        {
            Logger.Trace("Stubbed authentication for user: {0}", username);
            if (username == "alice" && otp == "123456")
            {
                return new AuthResult { Authenticated = true };
            }
            return new AuthResult();
        }
        #endregion

        /// <summary>
        /// The challenge ID is not read; "bob" is approved and every other user stays pending.
        /// </summary>
        public PushChallengeRes CheckPushChallenge(string username, string pushChallengeId)
        {
            Logger.Trace("Stubbed push authentication for user {0} challenge id: {1}", username, pushChallengeId);
            if (username == "bob")
            {
                return PushChallengeRes.Approved;
            }
            return PushChallengeRes.Pending;
        }

        /// <summary>
        /// Always null, whatever challenge ID is given.
        /// </summary>
        public string GetPushChallengeOfflineCacheKey(string pushChallengeId)
        {
            return null;
        }

        /// <summary>
        /// Examples: Push | Yubikey becomes Yubikey; Push alone becomes None after the bit is
        /// cleared and then Sms; Sms | Yubikey, which has no Push bit, comes back unchanged.
        /// </summary>
        private TwoFactorAuthenticationTypes FilterAuthenticationTypesForComponentsWithoutPush(
            TwoFactorAuthenticationTypes orig)
        {
            // Rules:
            // - Push is not enabled thru IIS for Mac/Firefox => If specified, remove push bit
            // - Push is the only auth type => If removed and no other auth type specified, set SMS

            if ((orig & TwoFactorAuthenticationTypes.Push) > 0)
            {
                orig &= ~TwoFactorAuthenticationTypes.Push;

                if (orig == TwoFactorAuthenticationTypes.None)
                {
                    orig |= TwoFactorAuthenticationTypes.Sms;
                }
            }

            return orig;
        }
    }
}
