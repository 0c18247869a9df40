/*
 * Runs the two-factor checks for each request on behalf of an environment. At the start and end of
 * a request it logs the 2FA session out on log-off URLs. After authentication it filters the path
 * and user through the environment's regexes, session manager and background login, then asks the
 * authenticator whether 2FA is needed. The request is then let through, logged in, held for a
 * background push, or sent to the OTP or error page. Background requests get a 403 instead of a
 * redirect.
 */
using System;
using System.Net;
using WELVALIA.ExternalComponentCommon;
using WELVALIA.IISFilter.Assets;
using WELVALIA.IISFilter.BackgroundLogin;
using WELVALIA.IISFilter.Context;
using WELVALIA.IISFilter.Environment;
using WELVALIA.IISFilter.Environment.SharePoint;
using WELVALIA.IISFilter.Helper;
using WELVALIA.ExternalComponentCommon.TFA;
using WELVALIA.Services.Connector;
using WELVALIA.Services.Interfaces.ApiDTOs;
using WELVALIA.Services.Interfaces.DTOs;
using WELVALIA.Utilities;
using WELVALIA.Utilities.Collections;
using NLog;
using System.Security.Principal;

namespace WELVALIA.IISFilter.Handler
{
	public class DefaultApplicationHandler : IApplicationHandler
	{
		private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

		private readonly IEnvironment environment;

		public DefaultApplicationHandler(IEnvironment environment)
		{
			this.environment = environment;
		}

		public void HandleBeginRequest(IRequestContext context)
		{
			LogOffSessionIfLogOutUrl(context);
		}

		public void HandleEndRequest(IRequestContext context)
		{
			LogOffSessionIfLogOutUrl(context);
		}

        /// <summary>
        /// Runs at both begin and end of request so a logout URL clears the 2FA session whichever
        /// stage sees it. Environments that keep the ALRILIX cookie through a login are skipped here.
        /// </summary>
        private void LogOffSessionIfLogOutUrl(IRequestContext context) //Explicit Sign Out Handler
        {
            String path = context.RelativePath;

            if (environment.ApplicationLogOffUrlRegex.IsMatch(path) && !environment.IsLoginPreservingAlrilixCookie(context))
            {
                // An ALRILIX cookie can exist without a resolved user key, so either condition
                // triggers the logout.
                if (context.UserKey != null || environment.SessionManager.AlrilixCookieExists(context)) //if the user is logged in or a ALRILIX cookie exists    
                {
                    Logger.Trace("Logging 2FA user out for {0}", path);
                    environment.SessionManager.LogOut(context);
                }

                // This is checked apart from the logout above, so a request with only the cookie
                // and no user key logs out without ending background whitelisting.
                if (context.UserKey != null)
                {
                    environment.BackgroundLogin.EndWhitelistingForBackgroundLogins(context);
                }
            }
        }

		private bool RunningInsideSharePoint()
		{
			return environment is ISharePointMarker;
		}
        private bool NeedsElevation()
        {
            return environment is WELVALIA.IISFilter.Environment.INeedElevation;
        }

		/// <summary>
		/// SharePoint runs the work through SharePointElevation.RunElevated, environments marked
		/// INeedElevation run it under the startup identity, and all others run it on the current
		/// identity.
		/// </summary>
		public void HandlePostAuthenticateRequest(IRequestContext context)
		{
            // Wrapping the work in one delegate lets each identity mode below run the same code.
            Action doWork = () =>
           {
               PostAuthenticateRequestWork(context);
           };

			// The SharePoint check comes first, so an environment that is both a SharePoint marker
			// and INeedElevation uses SharePoint elevation.
			if (RunningInsideSharePoint())
			{
				var elevation = new SharePointElevation();

				elevation.RunElevated(doWork);
			}
            else if (NeedsElevation())
            {
                TwoFactorModule.RunAsStartupIdentity(doWork);
            }
			else
			{
				doWork();
			}
		}

        private void PrintCurrentIdentity(string context)
        {
            var identity = WindowsIdentity.GetCurrent();

            if (identity != null)
            {
                Logger.Trace(context + ": Current Windows Identity = " + identity + " : " + identity.Name + ":" + identity.User);
            }
            else
            {
                Logger.Trace(context + ": Current Windows Identity is null.");
            }
        }

        private void PostAuthenticateRequestWork(IRequestContext requestContext)
		{
			// Each early return below leaves the request to the application untouched. To be
			// intercepted, the path must match an intercept pattern and no ignore pattern, the
			// request must be authenticated with a non-empty user key, and there must be no
			// existing 2FA session.
			String path = requestContext.RelativePath;

			if (!environment.UrlsToInterceptRegex.IsMatch(path))
			{
				Logger.Trace("Not intercepting: Path does not require 2FA for {0}", path);
				return;
			}

			if (environment.UrlsToIgnoreRegex.IsMatch(path))
			{
				Logger.Trace("Not intercepting: Path is in whitelist for {0}", path);
				return;
			}

			if (!requestContext.Request.IsAuthenticated)
			{
                Logger.Trace("Not intercepting: No user is authenticated for {0}", path); 
				return;
			}

			if (String.IsNullOrEmpty(requestContext.UserKey))
			{
				Logger.Trace("Not intercepting: no user key available for {0}", path);
				return; 
			}

			if (environment.SessionManager.IsLoggedIn(requestContext))
			{
				Logger.Trace("Not intercepting: User is already authenticated for {0}", path);

				environment.BackgroundLogin.StartWhitelistingForBackgroundLogins(requestContext);

                return; 
			}

			// Because of &&, IsWhitelistedForBackgroundLogins_AndProlong is called only for
			// background requests. Browser requests without a session always go on to the 2FA
			// check.
			if (environment.BackgroundLogin.IsBackgroundRequest(requestContext) 
				&& environment.BackgroundLogin.IsWhitelistedForBackgroundLogins_AndProlong(requestContext))
			{
				Logger.Trace("Not intercepting: User is whitelisted for background login for {0}", path);
				return;
			}

			Logger.Trace("Doing intercepting for {0}", path);

			UserAndRealm user = requestContext.User;

			Logger.Trace("User: {0}", user);

			try
			{
                var callbacks = new WebLoginScreenHandlerCallbacks(environment, requestContext);

                var authenticator = new AlrilixAuthenticator_External(new ComponentSettingsGetter_Simple(new ComponentRegistrationGetter_External(false)));
                ComponentSettings compSettings = authenticator.GetComponentSettings(callbacks.GetComponentType(), callbacks.GetComponentRegistrationAdditionalParams());
				// Enabled is read with .Value, so a null value throws InvalidOperationException,
				// which the general catch turns into a redirect to the error page.
				if (!compSettings.Enabled.Value)
				{
					Logger.Trace("Not intercepting: Environment is not enabled");
					return;
				}

				String ip = callbacks.GetUserIp();

				Logger.Trace("Data, IP: {0}, component type: {1} (user: {2})", ip, callbacks.GetComponentType(), user);

				StartTwoFactorResult result = authenticator.StartTwoFactorAuthentication(user, ip, false, false, callbacks.GetComponentType(), false);

				// When the result allows access without 2FA under the AllowNon2FaUsers setting,
				// the user gets a 2FA session and whitelisting at once.
				if (ResultUtils.AllowsWithout2FA(result, compSettings.AllowNon2FaUsers.Value))
				{
					Logger.Debug("Allowed, logging in (IP: {0}) (user: {1}) for {2}", ip, user, path);
					LogIn(environment, requestContext);

					return;
				}
			
				// Only users with push as a 2FA type get the push attempt. When it fails or is not
				// tried, control leaves the try block and reaches the OTP redirect.
				if (result.AllTwoFaTypes.SoftTokensPush)
				{
					Logger.Debug("Has push - user: {0}", user);

					if (TryBackgroundPush(requestContext, user, ip, callbacks.GetComponentType()))
					{
						Logger.Debug("Logging user in (based on background Push or whitelisting for background logins) - user: {0} for {1}", user, path);
						return;
					}
				}
			}
			catch (ExternalComponentException ex)
			{
				// The exception's DisplayableMessage becomes the page's error text. This catch
				// must stay before the general one, as C# requires.
				Logger.Error(ex, "ExternalComponentException thrown");
				Logger.Trace("Redirecting to error page - user: {0} for {1}", user, path);

				BackgroundAwareRedirect(() => ConstructErrorPageUrl(Option.Create(ex.DisplayableMessage)), requestContext);
				return;
			}
			catch (Exception ex)
			{
				Logger.Error(ex, "Exception thrown");
				Logger.Trace("Redirecting to error page - user: {0} for {1}", user, path);

				// Any other exception shows the fallback text from ConstructErrorPageUrl rather
				// than its own message.
				BackgroundAwareRedirect(() => ConstructErrorPageUrl(new None<string>()), requestContext);
				return;
			}

			Logger.Trace("Needs 2FA - user: {0} for {1}", user, path);
			// The request is captured so the OTP page URL carries the original path and query.
			BackgroundAwareRedirect(() => ConstructOtpPageUrl(requestContext.Request), requestContext);
		}

		private void BackgroundAwareRedirect(Func<String> constructRedirectUrl, IRequestContext context)
		{
			Logger.Trace("Doing background aware redirect");

			// The URL delegate is invoked only for browser requests; background requests end with
			// a status code instead.
			if (environment.BackgroundLogin.IsBackgroundRequest(context))
			{
				Logger.Trace("Is background request, returning status code without redirect");

				context.Response.StatusCode = (int) HttpStatusCode.Forbidden;
				context.Response.StatusDescription = "2FA needed";
				context.Response.End();

				return;
			}

			Logger.Trace("Is request from browser, doing redirect");

			var redirectUrl = constructRedirectUrl();

			Logger.Trace("Redirecting to: {0}", redirectUrl);
			// With endResponse true the request is ended here, so no code after this call runs for
			// it.
			context.Response.Redirect(redirectUrl, endResponse: true);
		}

		private static String ConstructOtpPageUrl(System.Web.HttpRequest request)
		{
			String otpPage = AssetManager.Instance.UrlForPage(AssetManager.Instance.OtpPageName);

            // EscapeDataString encodes the whole path and query, so /sites/a?x=1 becomes
            // %2Fsites%2Fa%3Fx%3D1 and travels as a single query value.
            String returnPage = Uri.EscapeDataString(request.Url.PathAndQuery);

			return String.Format("{0}?{1}={2}", otpPage, AssetManager.Instance.ReturnUrlKey, returnPage);
		}

		private static String ConstructErrorPageUrl(Option<string> errorMessage)
		{
			String otpPage = AssetManager.Instance.UrlForPage(AssetManager.Instance.OtpPageName);
			// The lambda supplies the text used for the None passed by the general catch.
			var displayableMessage = Uri.EscapeDataString(errorMessage.GetOrElse(() => "Internal server error"));

			return String.Format("{0}?{1}={2}", otpPage, AssetManager.Instance.ErrorMessageUrlKey, displayableMessage);
		}

		/// <summary>
		/// Starts a push challenge and polls it once a second. It returns true if the push is
		/// authorised or the user becomes whitelisted meanwhile. Decline or do-not-ask-again stops
		/// the wait. Any other result keeps polling until the request's script timeout elapses,
		/// and the request thread is blocked during the wait.
		/// </summary>
		private bool TryBackgroundPush(IRequestContext context, UserAndRealm user, String ip, string componentType)
		{
			// Only background requests attempt a push here; browser requests return false at once
			// and fall through to the OTP redirect.
			if (environment.BackgroundLogin.IsBackgroundRequest(context))
			{
				Logger.Debug("Background request - user: {0}", user);

				// Unlike the first start call, this one passes true as its fourth argument. A push
				// is awaited only when SuccessfulTwoFaTypes reports SoftTokensPush.
				StartTwoFactorResult result = new AlrilixAuthenticator_External(new ComponentSettingsGetter_Simple(new ComponentRegistrationGetter_External(false))).StartTwoFactorAuthentication(user, ip, false, true, componentType, false);

				if (result.SuccessfulTwoFaTypes.SoftTokensPush)
				{
                    // With a ScriptTimeout of 110 seconds, the loop polls about 110 times, one
                    // second apart, plus the time each check takes.
                    DateTime deadline = DateTime.UtcNow.AddSeconds(context.Request.RequestContext.HttpContext.Server.ScriptTimeout);
                    while (DateTime.UtcNow < deadline)
                    {
                        PushChallengeResult result2 = new AlrilixAuthenticator_External(new ComponentSettingsGetter_Simple(new ComponentRegistrationGetter_External(false))).CheckPushChallenge(user, result.PushChallengeId, componentType, false);
                        if (result2.Result == PushChallengeRes.Authorized)
                        {
                            Logger.Debug("Logging user in based on push - user: {0}", user);
                            LogIn(environment, context);

                            return true;
                        }
                        // Unlike the Authorized branch, this branch returns true without calling
                        // LogIn.
                        if (environment.BackgroundLogin.IsWhitelistedForBackgroundLogins_AndProlong(context))
                        {
                            Logger.Debug("Whitelisted during waiting for push");
                            return true;
                        }
                        // Declined and DoNotAskAgain leave the loop and return false; any other
                        // result sleeps and polls again.
                        if (result2.Result == PushChallengeRes.Declined || result2.Result == PushChallengeRes.DoNotAskAgain)
                        {
                            Logger.Trace("Aborting wait for push");
                            break;
                        }

                        System.Threading.Thread.Sleep(TimeSpan.FromSeconds(1));
                    }
				}
                else
                {
                    Logger.Trace("Push not successful");
                }
			}

			// False covers non-background requests, a push that could not start, a decline and a
			// timed-out wait.
			return false;
		}

		/// <summary>
		/// Both the direct-allow path and the push path use this, so every success creates the
		/// session first and then starts whitelisting.
		/// </summary>
		private static void LogIn(IEnvironment environment, IRequestContext requestContext)
		{
			Logger.Trace("Logging in");

			environment.SessionManager.LogIn(requestContext);

			environment.BackgroundLogin.StartWhitelistingForBackgroundLogins(requestContext);
		}
    }
}
