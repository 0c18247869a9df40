/*
 * Requests the web application's URI once with the process's default credentials and discards the
 * response. The URI comes from the IIS helper, built from the registration info. Every outcome
 * other than a completed response becomes a Warning result rather than an exception, including
 * when no URI can be determined, a web error, or any other exception.
 */
using System;
using WELVALIA.Installer.Shared.Tasks;
using WELVALIA.Installer.Shared.Utilities;
using WELVALIA.Utilities.Collections;
using NLog;
using System.Net;
using System.Net.Security;

namespace WELVALIA.Installer.Shared.PostApply
{
    public class WarmUpWebAppTask : PostApplyTaskBase
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        private readonly string _appName;
        private readonly WebAppRegistrationInfo _regInfo;

        public WarmUpWebAppTask(string appName, WebAppRegistrationInfo regInfo)
        {
            _appName = appName;
            _regInfo = regInfo;
        }

        public override string Title
        {
            get { return String.Format("Web application warm-up for {0}", _appName); }
        }

        protected override TaskBase.ResultWrapper ExecuteInternal()
        {
            try
            {
                Option<Uri> warmUpUri = IisHelper.DetermineWebAppUri(_regInfo);
                if (!warmUpUri.HasValue)
                {
                    Logger.Trace("No warm-up URI could be determined for web application {0}", _appName);
                    return TaskBase.Warning("No warm-up URI could be determined for the web application.");
                }

                Logger.Trace("Warm-up URI: {0}", warmUpUri.Value);
                WebRequest webReq = WebRequest.Create(warmUpUri.Value);

                // Require a valid server certificate for this request because default credentials are sent.
                HttpWebRequest httpReq = webReq as HttpWebRequest;
                if (httpReq != null)
                {
                    // The certificate is accepted only when there are no SSL policy errors. A
                    // self-signed or name-mismatched certificate therefore makes GetResponse fail
                    // with a WebException, which ends as a warning.
                    httpReq.ServerCertificateValidationCallback = (sender, certificate, chain, sslPolicyErrors) => { return sslPolicyErrors == SslPolicyErrors.None; };
                }

                webReq.UseDefaultCredentials = true;
                // The 15000 ms timeout bounds the wait for the response. A timeout also surfaces
                // as a WebException and so becomes a warning.
                webReq.Timeout = 15000;
                using (WebResponse webResp = webReq.GetResponse())
                {
                    // nothing else to do here.  the using block handles closing the response
                }

                return Success;
            }
            catch (WebException err)
            {
                Logger.Warn(err, "Error while attempting to warm web application {0} up", _appName);
                try
                {
                    // A WebException may carry an error response, such as a 401 or 500 page, and
                    // disposing it releases the connection. Response can be null, and a using
                    // block accepts a null resource.
                    using (err.Response)
                    {
                        // nothing else to do here.  the using block handles closing the response
                    }
                }
                catch (Exception err2)
                {
                    Logger.Error(err2, "Unexpected error while trying to close error response");
                }
                return TaskBase.Warning("Unable to warm up web application");
            }
            catch (Exception ex)
            {
                Logger.Error(ex, String.Format("Unexpected error while attempting to warm web application {0} up", _appName));
                return TaskBase.Warning("Unable to warm up web application");
            }
        }
    }
}
