/*
 * Adapts the shared authenticator class of the same name to this filter's IAuthenticator; the four
 * two-factor calls pass straight through to the wrapped instance. The two lookups that turn a SID
 * or a primary SMTP address into a SAM account name put a cache in front of the authentication
 * service. Each cache key is a fixed prefix plus the input value, and each lookup returns null for
 * null or empty input.
 */
using System.Linq;
using WELVALIA.ExternalComponentCommon.TFA;
using WELVALIA.IISFilter.Helper;
using WELVALIA.Services.Connector;
using WELVALIA.Services.Interfaces;
using WELVALIA.Services.Interfaces.DTOs;
using WELVALIA.Services.Interfaces.Exceptions;
using NLog;

namespace WELVALIA.IISFilter.TFA
{
    public class AlrilixAuthenticator : IAuthenticator
    {
        /// <summary>
        /// One wrapped instance per adapter, created in the constructor and reused by every
        /// two-factor call.
        /// </summary>
        private readonly ExternalComponentCommon.TFA.AlrilixAuthenticator authenticator;

        private static readonly Logger Logger = NLog.LogManager.GetCurrentClassLogger();

        public AlrilixAuthenticator()
        {
            authenticator = new ExternalComponentCommon.TFA.AlrilixAuthenticator();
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
            // Null or empty input returns null before any cache or service access.
            if (string.IsNullOrEmpty(sid))
            {
                return null;
            }

            const string format = "User_SID_{0}";
            // Example: sid "S-1-5-21-100" gives the key "User_SID_S-1-5-21-100"; the prefix keeps
            // these entries apart from the SMTP-address entries.
            var ckey = string.Format(format, sid);

            // try to get from cache
            var fromCache = CacheHelper.Get<string>(ckey);
            // Only a non-empty cached value counts as a hit, so an empty cached result leads to a
            // fresh service lookup.
            if (!string.IsNullOrEmpty(fromCache))
            {
                Logger.Trace("Cached SID {0} -> Username = {1}", sid, fromCache);
                return fromCache;
            }

            // not in cache, do lookup
            var result = Connector.Instance.AuthenticationService.GetSamAccountNameBySid(sid);

            // set cache
            CacheHelper.Set(ckey, result);
            // The service result was cached just above exactly as returned; if it is empty, the
            // hit check above sends the next call back to the service.
            Logger.Trace("SID {0} -> Username = {1}", sid, result);

            return result;
        }

        public string PrimarySmtpAddressToUsername(string primarySmtpAddress)
        {
            if (string.IsNullOrEmpty(primarySmtpAddress))
            {
                return null;
            }

            const string format = "User_Primary_SMTP_Address_{0}";
            var ckey = string.Format(format, primarySmtpAddress);

            // try to get from cache
            var fromCache = CacheHelper.Get<string>(ckey);
            if (!string.IsNullOrEmpty(fromCache))
            {
                Logger.Trace("Cached primary SMTP address {0} -> Username = {1}", primarySmtpAddress, fromCache);
                return fromCache;
            }

            // not in cache, do lookup
            string result;

            // An ambiguous-result exception from the directory lookup is logged and mapped to
            // null. Nothing is cached in that case, so the next call repeats the lookup. Other
            // exceptions propagate to the caller.
            try
            {
                result = Connector.Instance.AuthenticationService.GetSamAccountNameByPrimarySmtpAddress(primarySmtpAddress);
            }
            catch(WelvaliaActiveDirectoryAmbiguousResultException ex)
            {
                Logger.ErrorException(ex.Message, ex);
                return null;
            }

            // set cache
            CacheHelper.Set(ckey, result);
            Logger.Trace("Primary SMTP address {0} -> Username = {1}", primarySmtpAddress, result);
            return result;
        }
    }
}
