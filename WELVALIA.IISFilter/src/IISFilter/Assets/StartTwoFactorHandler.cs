/*
 * Serves a JSON endpoint that starts two-factor authentication for the signed-in user and tells
 * the login page which input modes to show. ProcessRequest hands off to StartTwoFactor.
 * StartTwoFactor checks that a two-factor environment exists and that the request is authenticated
 * with a username. It then collects the client IP and component values through
 * StartTwoFactorWrapper.CollectData and calls the environment's authenticator. The returned method
 * flags decide the push and one-time-password label texts, and a push challenge id is kept in
 * session storage. Every failure path, including unexpected exceptions, still yields a
 * StartTwoFactorResponse whose ErrorType and ErrorMessage describe the problem.
 */
using System;
using System.Web;
using System.Web.SessionState;
using WELVALIA.ExternalComponentCommon;
using WELVALIA.IISFilter.TFA;
using WELVALIA.Services.Connector;
using WELVALIA.Services.Interfaces;
using WELVALIA.Services.Interfaces.DTOs;
using Newtonsoft.Json;
using NLog;
using WELVALIA.IISFilter.Environment;

namespace WELVALIA.IISFilter.Assets
{
    /// <summary>
    /// Response body serialized by ToJson; Json.NET writes public fields under their own names, so
    /// the lower-case field names become the JSON property names as they stand.
    /// </summary>
    [Serializable]
    public class StartTwoFactorResponse
    {
        public bool credentialPush;

        public string pushIdenticon;

        public string text_otp_header;

        public string text_otp_description;

        public string text_otp_edit_hint;

        public string text_push_header;

        public string text_push_description;

        public string text_push_enter_otp_button;

        [JsonConverter(typeof(Helper.JsonStringEnumConverter))]
        public AuthenticationErrorType ErrorType;
        
        /// <summary>
        /// Starts empty rather than null, so a successful response serializes an empty string
        /// instead of null.
        /// </summary>
        public string ErrorMessage = string.Empty;

        public StartTwoFactorResponse()
        {
        }

        /// <summary>
        /// Used for every failure path; the push and label fields stay at their defaults, false and
        /// null.
        /// </summary>
        public StartTwoFactorResponse(AuthenticationErrorType errorType, string errorMessage)
        {
            ErrorMessage = errorMessage;
            ErrorType = errorType;
        }

        public string ToJson()
        {
            return JsonConvert.SerializeObject(this);
        }
    }


    /// <summary>
    /// IRequiresSessionState gives the handler read/write access to ASP.NET session state while
    /// ProcessRequest runs.
    /// </summary>
    public class StartTwoFactorHandler : IHttpHandler, IRequiresSessionState
    {
        private static readonly Logger Logger = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Always answers with JSON, errors included, because StartTwoFactor catches its own
        /// exceptions and turns them into an error response.
        /// </summary>
        public void ProcessRequest(HttpContext context)
        {
            var response = StartTwoFactor(context).ToJson();

            context.Response.ContentType = "application/json";
            context.Response.Write(response);
        }

        private static StartTwoFactorResponse StartTwoFactor(HttpContext context)
        {
            try
            {
                var env = TwoFactorModule.Environment;
                if (env == null)
                {
                    Logger.Error("Two-factor authentication not enabled for this application");
                    return new StartTwoFactorResponse(AuthenticationErrorType.NoEnvironment, "Two-factor authentication not enabled for this application");
                }

                if (!context.Request.IsAuthenticated)
                {
                    Logger.Trace("No user is authenticated for current request - session expired");

                    return new StartTwoFactorResponse(AuthenticationErrorType.SessionExpired,
                        "Your session has expired.");
                }

                // The request context supplies the username and is also the key for the session
                // storage calls further down.
                var requestContext = env.CreateRequestContext(context);

                var username = requestContext.Username;
                if (string.IsNullOrEmpty(username))
                {
                    Logger.Trace("Unable to extract username from request - session expired");

                    return new StartTwoFactorResponse(AuthenticationErrorType.SessionExpired,
                        "Your session has expired.");
                }

                // Picks the client IP and the whitelist and push components that match this
                // environment's configuration key; see StartTwoFactorWrapper.CollectComponents.
                var s2fData = StartTwoFactorWrapper.CollectData(requestContext, env);

                Start2FaResult startTwoFactorResult = null;

                // The authenticator call runs on its own thread, and Join below blocks the request
                // thread until that thread ends, so the captured result is read only after it is
                // written. If the call throws, the exception is only logged there and
                // startTwoFactorResult stays null. The dereference after Join then throws, and the
                // outer catch answers with a Fault response.
                var backgroundThread = new System.Threading.Thread(() =>
                {
                    try
                    {
                        startTwoFactorResult = env.Authenticator.StartTwoFactorAuthentication(username, s2fData.Ip, s2fData.WhitelistComponent, s2fData.PushComponent);
                    }
                    catch (Exception threadEx)
                    {
                        Logger.ErrorException("Exception thrown while attempting to startTwoFactor", threadEx);
                    }
                });

                backgroundThread.Start();
                backgroundThread.Join();

                var types = startTwoFactorResult.TwoFaTypes;

                // Example: flags Application | ApplicationPush give otpOverText false, otpOverOta
                // true and pushSupported true.
                var otpOverText = types.IsSet(TwoFactorAuthenticationTypes.TextMessage);
                var otpOverOta = types.IsSet(TwoFactorAuthenticationTypes.Application) || types.IsSet(TwoFactorAuthenticationTypes.HardToken);
                var pushSupported = types.IsSet(TwoFactorAuthenticationTypes.ApplicationPush);

                var pushChallengeId = startTwoFactorResult.PushChallengeId;
                var pushIdenticon = startTwoFactorResult.PushIdenticon;
                // Push is offered only when there is a challenge id to store, so a push-capable
                // result without one falls back to the OTP options alone.
                if (pushSupported && pushChallengeId == null)
                {
                    Logger.Warn("No pushChallengeId, acting as if push was not enabled for user {0}", username);
                    pushSupported = false;
                }

                // Clear push challenge id from session, this should no longer be ressetable
                env.SessionStorage.Remove(requestContext, "alrilix_pushChallengeId");

                // Because any earlier id was removed just above, the session ends up holding
                // either this start's challenge id or none.
                if (pushSupported)
                {
                    env.SessionStorage.Set(requestContext, "alrilix_pushChallengeId", pushChallengeId);
                }

                // With no method flags at all, both OTP variants are switched on, so the texts
                // below describe text-message and application codes alike.
                if (types == TwoFactorAuthenticationTypes.NONE)
                {
                    otpOverText = true;
                    otpOverOta = true;
                }

                // With push only (both OTP flags false), the OTP header, push description and
                // enter-OTP button texts are built with false; text_push_header takes no flag.
                var response = new StartTwoFactorResponse()
                {
                    credentialPush = pushSupported,
                    pushIdenticon = pushIdenticon,
                    text_otp_header = AuthenticationPageLabelCreator.CreateText_OtpHeader(otpOverText || otpOverOta),
                    text_otp_description = AuthenticationPageLabelCreator.CreateText_OtpDescription(otpOverText, otpOverOta),
                    text_otp_edit_hint = AuthenticationPageLabelCreator.CreateText_OtpEditHint(otpOverText, otpOverOta),
                    text_push_header = AuthenticationPageLabelCreator.CreateText_PushHeader(),
                    text_push_description = AuthenticationPageLabelCreator.CreateText_PushDescription(otpOverText || otpOverOta),
                    text_push_enter_otp_button = AuthenticationPageLabelCreator.CreateText_PushEnterOtpButton(otpOverText || otpOverOta),
                   
                };

                return response;
            }
            catch (Exception ex)
            {
                // Catches everything from the steps above, including the NullReferenceException
                // from a missing background result, and gives the client only a generic message.
                Logger.ErrorException("Exception thrown while attempting to startTwoFactor", ex);
             
                return new StartTwoFactorResponse(AuthenticationErrorType.Fault, "An internal server error has occurred. Please close your browser and try again.");
            }
        }

        /// <summary>
        /// Returning true lets ASP.NET reuse one instance across requests; the class keeps no
        /// per-instance state, only the static logger.
        /// </summary>
        public virtual bool IsReusable
        {
            get { return true; }
        }
    }
}
