/*
 * Serves one JSON request from the web login screen. HandleRequest picks a private method by the
 * request's method name; that method reads parameters, calls IAuthenticator and returns a result
 * filtered for the UI. State between requests lives in the session through the callbacks.
 * StartTwoFactorAuthentication stores a push challenge id that CheckPushChallenge reads later. A
 * successful authentication either logs the user in or stores a self-enrollment key for
 * SelfEnroll. The expected order is: start, then Authenticate, CheckPushChallenge or
 * MakeAssertion, then optionally SelfEnroll.
 */
using WELVALIA.Constants;
using WELVALIA.ExternalComponentCommon;
using WELVALIA.ExternalComponentCommon.TFA;
using WELVALIA.Services.Interfaces.ApiDTOs;
using WELVALIA.Services.Interfaces.DTOs;
using WELVALIA.Utilities.CustomizationLoader;
using WELVALIA.Utilities.Translations;
using Newtonsoft.Json.Linq;
using NLog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace WELVALIA.ExternalComponentCommon.WebLoginScreen
{
    public class WebLoginScreenHandler
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Session key that holds the push challenge id between StartTwoFactorAuthentication and
        /// CheckPushChallenge.
        /// </summary>
        private static readonly string sessionDataKey_PushChallengeId = "ESETSECAUTH_pushChallengeId";

        /// <summary>
        /// Session key written by HandleAuthenticated and read by SelfEnroll.
        /// </summary>
        private static readonly string sessionDataKey_SelfEnrollmentKey = "ESETSECAUTH_selfEnrollmentKey";

        /// <summary>
        /// Static, so a single logo object is shared by every handler instance.
        /// </summary>
        private static readonly WELVALIA.Utilities.CustomizationImage customLogo = new WELVALIA.Utilities.CustomizationImage(WELVALIAConstants.CustomizationFile_Logo);

        private UserAndRealm user;

        private ParamsFromUi paramsFromUi;

        private IAuthenticator authenticator;

        private IWebLoginScreenHandlerCallbacks callbacks;

        public WebLoginScreenHandler(UserAndRealm user, ParamsFromUi paramsFromUi, IAuthenticator authenticator, IWebLoginScreenHandlerCallbacks callbacks)
        {
            this.user = user;
            this.paramsFromUi = paramsFromUi;
            this.authenticator = authenticator;
            this.callbacks = callbacks;
        }

        public object HandleRequest()
        {
            try
            {
                Logger.Trace("Handling web login screen request");
                Logger.Trace("User: {0}", user);
                Logger.Trace("Method: {0} (user: {1})", paramsFromUi.GetMethod(), user);
                // An unknown method name throws a plain Exception, which the outer catch turns
                // into the generic internal error text.
                switch (paramsFromUi.GetMethod())
                {
                    case "StartTwoFactorAuthentication":
                        return StartTwoFactorAuthentication();
                    case "Authenticate":
                        return Authenticate();
                    case "CheckPushChallenge":
                        return CheckPushChallenge();
                    case "MakeAssertion":
                        return MakeAssertion();
                    case "MakeCredentialOptions":
                        return MakeCredentialOptions();
                    case "SelfEnroll":
                        return SelfEnroll();
                    case "GetResources":
                        return GetResources();
                    case "CheckPhoneNumber":
                        return CheckPhoneNumber();
                    default:
                        Logger.Trace("Invalid method: {0}", paramsFromUi.GetMethod());
                        throw new Exception("Invalid method: " + paramsFromUi.GetMethod());
                }
            }
            catch (ExternalComponentException e)
            {
                Logger.Error(e, "ExternalComponentException thrown while handling web login screen request");
                throw; // just propagate, so that its plain text message is visible in the UI
            }
            catch (Exception e)
            {
                Logger.Error(e, "Exception thrown while handling web login screen request");
                // Any other failure is replaced by fixed text, including a null Value in the
                // settings calls or a malformed parameter in ParamsFromUi.
                throw new ExternalComponentException("An internal server error has occurred. Please try again.");
            }
        }

        private StartTwoFactorResult StartTwoFactorAuthentication()
        {
            bool confirmingEnrollment = paramsFromUi.GetParam<bool>("confirmingEnrollment", false);
            bool sendSms = paramsFromUi.GetParam<bool>("sendSms", false);
            bool sendPush = paramsFromUi.GetParam<bool>("sendPush", false);
            // Enabled.Value throws if the setting is null, which ends as the generic error.
            bool isEnabled = GetComponentSettings().Enabled.Value;
            Logger.Trace("Component enabled: {0}", isEnabled);
            // A disabled component logs the user in with no second factor and returns early,
            // without touching either session value.
            if (!isEnabled)
            {
                Logger.Debug("Component disabled - logging in (user: {0})", user);
                callbacks.LogIn();
                return ResultUtils.CreateResultWithout2FA();
            }
            string userIp = callbacks.GetUserIp();
            Logger.Trace("IP: {0} (user: {1})", userIp, user);
            Logger.Trace("Starting 2FA (user: {0})", user);
            StartTwoFactorResult result = authenticator.StartTwoFactorAuthentication(user, userIp, sendSms, sendPush, callbacks.GetComponentType(), confirmingEnrollment);
            // A user allowed without 2FA is logged in here, but the method still continues.
            // FilterForUi repeats the same check, so the UI gets the bare whitelisted result.
            if (ResultUtils.AllowsWithout2FA(result, GetComponentSettings().AllowNon2FaUsers.Value))
            {
                Logger.Debug("Allowed, logging in (user: {0})", user);
                callbacks.LogIn();
            }
            Logger.Trace("Removing push challenge id (user: {0})", user);
            // Cleared before it is possibly set again, so an id from an earlier attempt can't be
            // checked after a new start.
            callbacks.RemoveSessionValue(sessionDataKey_PushChallengeId);
            // The id is stored only when push is among the successful types, after a null check on
            // those types.
            if (result.SuccessfulTwoFaTypes != null && result.SuccessfulTwoFaTypes.SoftTokensPush)
            {
                Logger.Trace("Setting push challenge id (user: {0})", user);
                callbacks.SetSessionValue(sessionDataKey_PushChallengeId, result.PushChallengeId);
            }
            Logger.Trace("Removing self-enrollment key (user: {0})", user);
            // A new start also drops any self-enrollment key left over from a previous
            // authentication.
            callbacks.RemoveSessionValue(sessionDataKey_SelfEnrollmentKey);
            // Passing false keeps the offline cache key out of every result sent to the web UI.
            return ResultUtils.FilterForUi(result, GetComponentSettings().AllowNon2FaUsers.Value, false);
        }

        private AuthResult Authenticate()
        {
            // A missing otp reaches the authenticator as null.
            string otp = paramsFromUi.GetParam<string>("otp", null);
            bool generateSelfEnrollmentKey = paramsFromUi.GetParam<bool>("generateSelfEnrollmentKey", false);
            Logger.Trace("Authenticating, generateSelfEnrollmentKey={0} (user: {1})", generateSelfEnrollmentKey, user);
            AuthResult result = authenticator.Authenticate(user, otp, callbacks.GetComponentType(), generateSelfEnrollmentKey);
            if (result.Authenticated)
            {
                HandleAuthenticated(generateSelfEnrollmentKey, result.SelfEnrollmentKey);
            }
            return ResultUtils.FilterForUi(result);
        }

        private PushChallengeResult CheckPushChallenge()
        {
            bool generateSelfEnrollmentKey = paramsFromUi.GetParam<bool>("generateSelfEnrollmentKey", false);
            string pushChallengeId = callbacks.GetSessionValue(sessionDataKey_PushChallengeId);
            // The id is null when no start has run in this session, or after a successful
            // authentication has removed it.
            if (pushChallengeId == null)
            {
                Logger.Trace("Unable to get pushChallengeId from session (user: {0})", user);
                throw new ExternalComponentException("Your session has expired.");
            }
            Logger.Trace("Checking push challenge, generateSelfEnrollmentKey={0} (user: {1})", generateSelfEnrollmentKey, user);
            PushChallengeResult result = authenticator.CheckPushChallenge(user, pushChallengeId, callbacks.GetComponentType(), generateSelfEnrollmentKey);
            Logger.Trace("Push result: {0} (user: {1})", result.Result, user);
            // Only Authorized completes the login; any other outcome is returned to the UI without
            // changing the session.
            if (result.Result == Services.Interfaces.DTOs.PushChallengeRes.Authorized)
            {
                HandleAuthenticated(generateSelfEnrollmentKey, result.SelfEnrollmentKey);
            }
            return ResultUtils.FilterForUi(result);
        }

        private AuthResult MakeAssertion()
        {
            string clientResponse = paramsFromUi.GetParam<string>("clientResponse", null);
            bool generateSelfEnrollmentKey = paramsFromUi.GetParam<bool>("generateSelfEnrollmentKey", false);
            Logger.Trace("Make FIDO assertion, generateSelfEnrollmentKey={0} (user: {1})", generateSelfEnrollmentKey, user);
            AuthResult result = authenticator.MakeAssertion(user, clientResponse, callbacks.GetComponentType(), generateSelfEnrollmentKey);
            if (result.Authenticated)
            {
                HandleAuthenticated(generateSelfEnrollmentKey, result.SelfEnrollmentKey);
            }
            return ResultUtils.FilterForUi(result);
        }

        private string MakeCredentialOptions()
        {
            Logger.Trace("Make FIDO credential options (user: {0})", user);
            // The second argument is always null from this screen.
            return authenticator.MakeCredentialOptions(user, null, callbacks.GetComponentType());
        }

        private SelfEnrollment_Result SelfEnroll()
        {
            // The JSON value is converted straight into the DTO; a missing parameter gives null.
            SelfEnrollment_UserInput userInput = paramsFromUi.GetParam<SelfEnrollment_UserInput>("userInput", null);
            Logger.Trace("Self-enrollment (user: {0})", user);
            // The key is null unless an earlier authentication in this session asked for one; it
            // is passed on either way.
            string selfEnrollmentKey = callbacks.GetSessionValue(sessionDataKey_SelfEnrollmentKey);
            Logger.Trace("Self-enrollment, self-enrollment key provided: {0} (user: {1})", selfEnrollmentKey != null, user);
            return ResultUtils.FilterForUi(authenticator.SelfEnroll(user, selfEnrollmentKey, userInput, callbacks.GetComponentType()));
        }

        private PhoneNumberResult CheckPhoneNumber()
        {
            string phoneNumber = paramsFromUi.GetParam<string>("phoneNumber", null);
            string twoLetterIsoRegionName = paramsFromUi.GetParam<string>("twoLetterIsoRegionName", null);
            return authenticator.CheckPhoneNumber(phoneNumber, twoLetterIsoRegionName);
        }

        private object GetResources()
        {
            Strings strings = new Strings();
            // The string tables are reloaded from the assembly on every request. GetAllStrings
            // then picks entries using the caller's preferred languages.
            StringsLoader.LoadStrings(Assembly.GetExecutingAssembly(), "login_screens", strings);
            JObject resources = TranslationsUtils.StringsToJsonObject(strings.GetAllStrings(callbacks.GetPreferredLanguages()));
            List<LoadedImagePart> parts = null;
            // Without logo support, Image is null in the anonymous result.
            if (callbacks.CustomLogoSupported())
            {
                parts = customLogo.GetImageData();
            }
            return new
            {
                Resources = resources,
                Image = parts
            };
        }

        private Services.Interfaces.ApiDTOs.ComponentSettings GetComponentSettings()
        {
            // Settings are fetched anew on every call, so StartTwoFactorAuthentication may ask for
            // them up to three times.
            return authenticator.GetComponentSettings(callbacks.GetComponentType(), callbacks.GetComponentRegistrationAdditionalParams());
        }

        /// <summary>
        /// Removes the push challenge id so it can't be checked again. The method then either logs
        /// the user in or stores the self-enrollment key, never both. A request that asks for a key
        /// therefore leaves the user logged out until a later step.
        /// </summary>
        private void HandleAuthenticated(bool generateSelfEnrollmentKey, string selfEnrollmentKey)
        {
            Logger.Debug("Authenticated (user: {0})", user);
            Logger.Trace("Removing push challenge id (user: {0})", user);
            callbacks.RemoveSessionValue(sessionDataKey_PushChallengeId);
            if (!generateSelfEnrollmentKey)
            {
                Logger.Debug("Authenticated, logging in (user: {0})", user);
                callbacks.LogIn();
            }
            else
            {
                Logger.Trace("Authenticated, setting self-enrollment key (user: {0})", user);
                callbacks.SetSessionValue(sessionDataKey_SelfEnrollmentKey, selfEnrollmentKey);
            }
        }
    }
}
