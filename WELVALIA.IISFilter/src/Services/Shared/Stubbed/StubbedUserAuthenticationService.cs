/*
 * A fake two-factor authentication service whose answers depend only on fixed usernames, one
 * whitelisted IP and one OTP. Every start and type-query method goes through
 * StartTwoFactorAuthenticationInternal. The variants without push information pass its result
 * through FilterAuthenticationTypesForComponentsWithoutPush, while the no-send and push variants
 * return it unfiltered. Authenticate and CheckPushChallenge each succeed for a single hardcoded
 * username and give a negative result for everyone else.
 */
using WELVALIA.Services.Interfaces.DTOs;
using WELVALIA.Services.Interfaces.Exceptions;
using WELVALIA.Services.Interfaces.Services;

using NLog;
using NLog.Fluent;

namespace WELVALIA.Services.Shared.Stubbed
{
    public class StubbedUserAuthenticationService : RetryableStubbedService, IUserAuthenticationService
    {
        public StubbedUserAuthenticationService()
        {
            Logger.Info("Initialising stubbed user authentication service");
        }

        public TwoFactorAuthenticationTypes StartTwoFactorAuthentication(string username, string ip, Interfaces.WhitelistComponent wlComponent)
        {
            return FilterAuthenticationTypesForComponentsWithoutPush(
                StartTwoFactorAuthenticationInternal(username, ip, wlComponent).TwoFaTypes);
        }

        public TwoFactorAuthenticationTypes StartTwoFactorAuthenticationNoSend(string username, string ip, Interfaces.WhitelistComponent wlComponent)
        {
            return StartTwoFactorAuthenticationInternal(username, ip, wlComponent).TwoFaTypes;
        }

        /// <summary>
        /// Ignores pushComponent and returns the unfiltered result, so any Push flag passes through
        /// unchanged.
        /// </summary>
        public Start2FaResult StartTwoFactorAuthenticationWithPush(string username, string ip, Interfaces.WhitelistComponent wlComponent, Interfaces.PushComponent pushComponent)
        {
            return StartTwoFactorAuthenticationInternal(username, ip, wlComponent);
        }

        /// <summary>
        /// The checks run in order: the first two username rules win over the whitelisted IP, and
        /// the IP wins over the last two username rules. An unlisted user from any other IP gets
        /// None.
        /// </summary>
        public Start2FaResult StartTwoFactorAuthenticationInternal(string username, string ip, Interfaces.WhitelistComponent wlComponent)
        {
            Logger.Trace("Starting stubbed two-factor authentication for user: {0} with ip {1} from component {2}",
                            username, ip, wlComponent);

            if (username == "alice")
            {
                return new Start2FaResult(TwoFactorAuthenticationTypes.Application);
            }

            if (username == "bob")
            {
                // This username is treated as unknown and throws, even when it comes from the
                // whitelisted IP.
                throw new WelvaliaUserNotFoundException();
            }

            if (ip == "1.1.1.1")
            {
                return new Start2FaResult(TwoFactorAuthenticationTypes.WhiteListed);
            }

            if (username == "charlie")
            {
                return new Start2FaResult(TwoFactorAuthenticationTypes.Application | TwoFactorAuthenticationTypes.TextMessage);
            }

            if (username == "derp")
            {
                return new Start2FaResult(TwoFactorAuthenticationTypes.TextMessage);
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

        /// <summary>
        /// Goes through StartTwoFactorAuthentication with no IP and WhitelistComponent.NONE, so the
        /// result is already push-filtered even when reached from GetAuthenticationTypesWithPush.
        /// The second filter in GetAuthenticationTypes therefore changes nothing.
        /// </summary>
        public TwoFactorAuthenticationTypes GetAuthenticationTypesInternal(string username)
        {
            return StartTwoFactorAuthentication(username, null, Interfaces.WhitelistComponent.NONE);
        }

        public AuthResult Authenticate(string username, string otp, string computername, string callerName, string machineName, Interfaces.MrkComponent? mrkComponent)
        {
            Logger.Trace("Stubbed authentication for user: {0}", username);

            // Only one username with this exact OTP authenticates; every other case returns a
            // default AuthResult with Authenticated left unset.
            if(username == "alice" && otp == "123456")
            {
                return new AuthResult {Authenticated = true};
            }

            return new AuthResult();
        }

        public PushChallengeRes CheckPushChallenge(string username, string pushChallengeId)
        {
            Logger.Trace("Stubbed push authentication for user {0} challenge id: {1}", username, pushChallengeId);

            // Only this username's push challenges are authorized; for every other user the result
            // stays NoChange, so their challenge never completes. It is the same username that
            // StartTwoFactorAuthenticationInternal treats as not found.
            if (username == "bob")
            {
                return PushChallengeRes.Authorized;
            }

            return PushChallengeRes.NoChange;
        }

        public string GetPushChallengeOfflineCacheKey(string pushChallengeId)
        {
            // Stubbed service is never offline, do nothing
            return null;
        }

        private TwoFactorAuthenticationTypes FilterAuthenticationTypesForComponentsWithoutPush(TwoFactorAuthenticationTypes orig)
        {
            // Request does not provide push component info. Make certain we do not return push option
            // or we might end up with push challenge not being completed removing ability to challenge with
            // OTP (as it may confuse RADIUS / ADFS / other non push aware components).
            if ((orig & TwoFactorAuthenticationTypes.Push) > 0)
            {
                // Clearing Push from Push|TextMessage leaves TextMessage. Clearing it from Push
                // alone leaves None, which the next step replaces with Application so that an OTP
                // option remains.
                orig &= ~TwoFactorAuthenticationTypes.Push;
                if (orig == TwoFactorAuthenticationTypes.None)
                {
                    orig |= TwoFactorAuthenticationTypes.Application;
                }
            }

            return orig;
        }

        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();   
    }
}
