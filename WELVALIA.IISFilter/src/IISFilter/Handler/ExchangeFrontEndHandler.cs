using System;
using WELVALIA.IISFilter.Context;
using WELVALIA.IISFilter.Environment;
using NLog;

namespace WELVALIA.IISFilter.Handler
{
    /// <summary>
    /// Handler for the Exchange front end. Its whole work happens at begin and end of request, so
    /// HandlePostAuthenticateRequest does nothing.
    /// </summary>
    public class ExchangeFrontEndHandler : IApplicationHandler
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        private readonly IEnvironment _env;

        public ExchangeFrontEndHandler(IEnvironment env)
        {
            _env = env;
        }

        public void HandleBeginRequest(IRequestContext context)
        {
            try
            {
                LogOffSessionIfLogOutUrl(context);
                ForceFullLoginAfterTimeout(context);
            }
            catch (System.Threading.ThreadAbortException) {}
            catch (Exception ex)
            {
                Logger.Error(ex, "HandleBeginRequest at front end.");
            }
        }

        public void HandleEndRequest(IRequestContext context)
        {
            try
            {
                LogOffSessionIfLogOutUrl(context);
                HandleSessionTimeout(context);
            }
            catch (System.Threading.ThreadAbortException) {}
            catch (Exception ex)
            {
                Logger.Error(ex, "HandleEndRequest at front end.");
            }
        }

        public void HandlePostAuthenticateRequest(IRequestContext context)
        {
            // NOTE: Empty -- doing nothing here.
        }

        /// <summary>
        /// Unlike the default handler, this logs out on every logoff URL, with no ALRILIX cookie or
        /// user checks.
        /// </summary>
        private void LogOffSessionIfLogOutUrl(IRequestContext context)
        {
            String path = context.RelativePath;

            if (_env.ApplicationLogOffUrlRegex.IsMatch(path))
            {
                _env.SessionManager.LogOut(context);
            }
        }

        /// <summary>
        /// Detect when Exchange wants to send a 302 redirect with authRedirect=true as part of failed form login.
        /// Instead, we skip showing the form, reuse login credentials and do a full auth to Active Directory.
        /// </summary>
        private void ForceFullLoginAfterTimeout(IRequestContext context)
        {
            // Compares the exact app-relative path with case-sensitive ordinal equality, so
            // "~/auth/Logon.aspx" does not match.
            if (context.RelativePath.Equals("~/auth/logon.aspx"))
            {
                var returnUrl = context.Request.QueryString["url"];
                if (returnUrl != null && returnUrl.EndsWith("authRedirect=true"))
                {
                    context.Response.Redirect("~/auth/logon.aspx", endResponse: true);
                }
            }
        }

        /// <summary>
        /// When a user's timeout-period is over, Exchange Management Console will replace the
        /// current logged in user with one originating from an otp-page context. This prevents
        /// sprious convering infinite otp-page redirect loops that might falsely have been granted
        /// otp-access.
        /// By identifying the 440 status code of the response, this handler will invalidate the
        /// web session, that is to say it will log off the user from 2FA perpective.
        /// Exchange Management Console has 20 min of timeout, while in OWA the user can roam without
        /// typing username and password in they will set 'This is a public or shared computer'.
        /// </summary>
        /// <param name="context"></param>
        private void HandleSessionTimeout(IRequestContext context)
        {
            // Responses for this handler are excluded from the 440 check, matched
            // case-insensitively at the end of the path.
            const string EXCEPTION = "/appcachemanifesthandler.ashx";

            String path = context.RelativePath;
            int status = context.Response.StatusCode;
            Logger.Trace("Checkig is session timeout: relativePath={0}, statusCode={1}", path, status);
            // Status 440 is the login-timeout code Exchange sends. This check runs at end of
            // request, after Exchange has set the status.
            if (!path.ToLowerInvariant().EndsWith(EXCEPTION) && status == 440)
            {                
                Logger.Trace("Logging 2FA user out for {0} (because 440 - login timeout)", path);
                _env.SessionManager.LogOut(context);
            }
        }
    }
}
