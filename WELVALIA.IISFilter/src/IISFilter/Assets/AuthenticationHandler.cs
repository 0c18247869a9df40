/*
 * Handles the JSON call that checks a user's second factor and returns the outcome as an
 * AuthenticationResponse. Authenticate first requires an active two-factor environment, a
 * signed-in request and a username. It then checks either an "otp" query value or a push challenge
 * whose id StartTwoFactorHandler stored in session under "alrilix_pushChallengeId". That id must
 * already be in session before a push check can succeed. Final outcomes are sent as statistics
 * events, a success logs the session in and clears the stored id, and ProcessRequest writes the
 * serialized result.
 */
using System;
using System.Web;
using System.Web.SessionState;
using WELVALIA.ExternalComponentCommon.TFA;
using WELVALIA.IISFilter.Environment;
using WELVALIA.IISFilter.Helper;
using WELVALIA.Services.Connector;
using WELVALIA.Services.Interfaces;
using WELVALIA.Services.Interfaces.StringEnums;
using WELVALIA.Services.Shared.Settings;
using WELVALIA.Services.Shared.Statistics.Auth;
using Newtonsoft.Json;
using NLog;

namespace WELVALIA.IISFilter.Assets
{
    /// <summary>
    /// Body of every reply from this endpoint. Its public fields become the JSON keys the client
    /// reads.
    /// </summary>
    [Serializable]
    public class AuthenticationResponse
    {
        public bool Authenticated;
        /// <summary>
        /// Null on early exits and faults, which use the three-argument constructor. Otherwise it
        /// copies the service's value, where true tells the client to keep polling.
        /// </summary>
        public bool? PushAskAgain;
        /// <summary>
        /// Written as the enum name rather than its number.
        /// </summary>
        [JsonConverter(typeof(JsonStringEnumConverter))]
        public AuthenticationErrorType ErrorType;
        /// <summary>
        /// Both constructors overwrite this default with whatever message they are given.
        /// </summary>
        public string ErrorMessage = string.Empty;

        /// <summary>
        /// Used for early exits and faults. It sets no polling hint, so PushAskAgain serializes as
        /// null.
        /// </summary>
        public AuthenticationResponse(bool authenticated, AuthenticationErrorType errorType, string errorMessage)
        {
            Authenticated = authenticated;
            ErrorMessage = errorMessage;
            ErrorType = errorType;
            PushAskAgain = null;
        }

        public AuthenticationResponse(bool authenticated, bool? pushAskAgain, AuthenticationErrorType errorType, string errorMessage)
        {
            Authenticated = authenticated;
            PushAskAgain = pushAskAgain;
            ErrorMessage = errorMessage;
            ErrorType = errorType;
        }


        /// <summary>
        /// Serializes this instance's public fields with default Json.NET settings.
        /// </summary>
        public string ToJson()
        {
            return JsonConvert.SerializeObject(this);
        }
    }


    /// <summary>
    /// JSON endpoint that checks a one-time code or a push challenge and marks the session as
    /// logged in on success.
    /// </summary>
    public class AuthenticationHandler : IHttpHandler, IRequiresSessionState
    {
        private static readonly Logger Logger = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Authenticate turns its own exceptions into a Fault response, so errors there still
        /// produce a JSON body rather than an error page.
        /// </summary>
        public void ProcessRequest(HttpContext context)
        {

            var response = Authenticate(context).ToJson();

            context.Response.ContentType = "application/json";
            context.Response.Write(response);
        }


        /// <summary>
        /// Checks run in order: environment, sign-in state, username, then the factor. Each early
        /// exit returns before any session storage is read or changed.
        /// </summary>
        private static AuthenticationResponse Authenticate(HttpContext context)
        {
            try
            {
                var env = TwoFactorModule.Environment;
                if (env == null)
                {
                    Logger.Error("Two-factor authentication not enabled for this application");

                    return new AuthenticationResponse(false, AuthenticationErrorType.NoEnvironment, "Two-factor authentication not enabled for this application");
                }

                if (!context.Request.IsAuthenticated)
                {
                    Logger.Trace("No user is authenticated for current request - session expired");

                    return new AuthenticationResponse(false, AuthenticationErrorType.SessionExpired, "Your session has expired.");
                }

                // The request context is the handle passed to session storage and the session
                // manager below, so both act on this user's session.
                var requestContext = env.CreateRequestContext(context);
                var username = requestContext.Username;
                if (string.IsNullOrEmpty(username))
                {
                    Logger.Trace("Unable to extract username from request - session expired");

                    return new AuthenticationResponse(false, AuthenticationErrorType.SessionExpired, "Your session has expired.");
                }

                // An OTP takes precedence. The push value is only a flag, because the challenge id
                // itself comes from the session.
                var otp = context.Request.QueryString["otp"];
                var pushChallengeIdStr = context.Request.QueryString["push"];

                AuthenticationResult authenticationResult = null;

                if (!string.IsNullOrEmpty(otp))
                {
                    
                    // GetMrkComponent runs before the call. An environment key it does not know
                    // therefore throws before any code is checked, and the outer catch returns
                    // Fault.
                    authenticationResult = env.Authenticator.Authenticate(username, otp, GetMrkComponent(env));
                }

                else if(!string.IsNullOrEmpty(pushChallengeIdStr))
                {
                    var pushChallengeId = env.SessionStorage.Get(requestContext, "alrilix_pushChallengeId");
                    // A missing id means no push was started in this session or it was already
                    // completed or cleared.
                    if (pushChallengeId == null)
                    {
                        Logger.Trace("Unable to get pushChallengeId from session");

                        return new AuthenticationResponse(false, AuthenticationErrorType.PushSessionExpired, "Your session has expired.");
                    }

                    // With PushAskAgain true, the id stays in session for the next poll. With
                    // false, it is removed below. With null, nothing changes here, though a
                    // success still clears it further down.
                    authenticationResult = env.Authenticator.CheckPushChallenge(username, pushChallengeId);
                    // Keeps the id while the client should keep polling, and drops it once the
                    // service says not to ask again.
                    if (authenticationResult.PushAskAgain.HasValue)
                    {
                        if (!authenticationResult.PushAskAgain.Value)
                        {
                            env.SessionStorage.Remove(requestContext, "alrilix_pushChallengeId");
                        }
                    }
                }

                else
                {
                    Logger.Trace("No OTP supplied");

                    // Returns ErrorType None with Authenticated false. The client tells this case
                    // apart only by the message text.
                    return new AuthenticationResponse(false, AuthenticationErrorType.None, "No OTP supplied");
                }

                // Telemetry records only final outcomes, meaning success or a result with no
                // further polling. Pending push polls are not counted.
                if (authenticationResult.Authenticated || !(authenticationResult.PushAskAgain??false))
                {
                    // Telemetry
                    try
                    {
                        // Example: a failed OTP has PushAskAgain null, so it counts as final and
                        // reaches this block, while a push poll with PushAskAgain true skips it.
                        // Telemetry errors are caught below, so they never change the reply.
                        if (env is Environment.SharePoint.ISharePointMarker)
                        {
                            // This env is based upon IIS, but runs within SharePoint, and elevation is required
                            var elevation = new SharePointElevation();
                            elevation.RunElevated(
                                ()=>SendUserAuthenticationStatsEvent(env, username, authenticationResult)
                            );
                        }
                        else if (env is Environment.INeedElevation)
                        {
                            // One of the IIS modes, this should also be elevated
                            TwoFactorModule.RunAsStartupIdentity(
                                () => SendUserAuthenticationStatsEvent(env, username, authenticationResult)
                            );
                        }
                        else
                        {
                            // Otherwise, do it without elevation
                            SendUserAuthenticationStatsEvent(env, username, authenticationResult);
                        }
                    }
                    catch (Exception telemetryEx)
                    {
                        // A telemetry failure is only logged, and authentication carries on to the
                        // login step.
                        Logger.WarnException("Error while sending telemetry.", telemetryEx);
                    }
                }
                
                // Login happens only after telemetry has been attempted. A success on either the
                // OTP or the push path reaches this branch.
                if (authenticationResult.Authenticated)
                {
                    // Marking the session as logged in is what lets later requests pass the
                    // filter.
                    env.SessionManager.LogIn(requestContext);

                    // push challenge id will be invalidated at the ESAR, so clear it form session
                    env.SessionStorage.Remove(requestContext, "alrilix_pushChallengeId");
                }

                // A missing failure description becomes an empty string, not null.
                return new AuthenticationResponse(authenticationResult.Authenticated, authenticationResult.PushAskAgain, AuthenticationErrorType.None, authenticationResult.FailureDescription.GetOrElse(() => string.Empty));
            }
            catch (Exception ex)
            {
                // Any exception lands here, including an unknown environment key or a null result
                // from the authenticator. The client gets only a generic Fault message.
                Logger.ErrorException("Exception thrown while attempting to authenticate", ex);
              
                return new AuthenticationResponse(false, AuthenticationErrorType.Fault, "An internal server error has occurred. Please close your browser and try again.");
            }
        }

        /// <summary>
        /// Sends one event tagged IISFILTER with the environment's name and version, the username
        /// and the pass or fail flag. The caller decides whether this runs elevated.
        /// </summary>
        private static void SendUserAuthenticationStatsEvent(IEnvironment environment, string username, AuthenticationResult authenticationResult)
        {
            var environmentName = environment.Config.Name;
            var environmentVersion = environment.Config.ApplicationVersion;
            var authEvent = new UserAuthenticationEvent(UserAuthEventType.IISFILTER, environmentName, environmentVersion, username, authenticationResult.Authenticated);
            Connector.Instance.StatisticsService.SendEvent(authEvent);
        }

        /// <summary>
        /// Keys must match CollectComponents. An unknown key throws and the caller turns it into a
        /// fault response.
        /// </summary>
        private static MrkComponent GetMrkComponent(IEnvironment env)
        {
            // Keys are compared with string ==, which is ordinal and case-sensitive. The first
            // match wins.
            if (env.Config.EnvironmentKey == WebAppKeys.Exchange.GetStringValue())
            {
                return MrkComponent.IIS_OWA;
            }

            if (env.Config.EnvironmentKey == WebAppKeys.ExchangeControlPanel.GetStringValue())
            {
                return MrkComponent.IIS_OWA_CtrlPanel;
            }

            if (env.Config.EnvironmentKey == WebAppKeys.Rwa.GetStringValue())
            {
                return MrkComponent.IIS_RWA;
            }

            if (env.Config.EnvironmentKey == WebAppKeys.SharePoint.GetStringValue())
            {
                return MrkComponent.IIS_Sharepoint;
            }

            if (env.Config.EnvironmentKey == WebAppKeys.Dynamics.GetStringValue())
            {
                return MrkComponent.IIS_Dynamics;
            }

            if (env.Config.EnvironmentKey == WebAppKeys.RdWeb.GetStringValue())
            {
                return MrkComponent.IIS_RDWEB;
            }

            // This key is a literal rather than a WebAppKeys value.
            if (env.Config.EnvironmentKey == "Generic")
            {
                return MrkComponent.IIS_GENERIC;
            }

            // Reached for any key not listed above, including a null key.
            throw new Exception(string.Format("Unhandled MRK component: {0}", env.Config.EnvironmentKey));
        }

        /// <summary>
        /// The handler keeps no instance fields, only a static logger, so one instance may serve
        /// several requests.
        /// </summary>
        public virtual bool IsReusable
        {
            get { return true; }
        }
    }
}
