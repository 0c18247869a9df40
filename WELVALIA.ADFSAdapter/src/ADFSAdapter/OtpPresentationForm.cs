/*
 * Builds the HTML of the adapter's page from a SessionData and an optional error, in one of three
 * layouts: error only, a Continue button that submits itself, or the push and OTP sections. The
 * field names come from Adapter's constants. The hidden AuthMethod and Context inputs carry the
 * placeholders AD FS replaces, and the push script reads them back on every poll.
 */
using Microsoft.IdentityServer.Web.Authentication.External;
using System.Net;
using System.Text;
using WELVALIA.ExternalComponentCommon;

namespace WELVALIA.ADFSAdapter
{
    /// <summary>
    /// The sign-in form: the push approval (checked by a script that posts pushCheck and reads the
    /// <see cref="JsResponseForm"/> marker) and the OTP field, with the labels for the user's
    /// methods; an error above them. Without a session only the error is shown; when no second
    /// factor is needed the form submits itself. AD FS fills in %AuthMethod% and %Context%.
    /// </summary>
    class OtpPresentationForm : IAdapterPresentationForm
    {
        /// <summary>
        /// Polls once a second by posting pushCheck with the current AuthMethod and Context values
        /// to the form's action. It looks for the |ALRILIX_STATE:...| marker in the reply, submits
        /// the form on Authorized, tries again on Waiting and stops on anything else.
        /// </summary>
        private const string PushScript =
            "<script>(function () { var form = document.getElementById('loginForm');" +
            " function check() { var xhr = new XMLHttpRequest(); xhr.open('POST', form.action || window.location.href);" +
            " xhr.setRequestHeader('Content-Type', 'application/x-www-form-urlencoded');" +
            " xhr.onload = function () { var m = /\\|ALRILIX_STATE:(\\w+)\\|/.exec(xhr.responseText);" +
            " if (m && m[1] == 'Authorized') form.submit(); else if (m && m[1] == 'Waiting') setTimeout(check, 1000); };" +
            " xhr.send('pushCheck=1&AuthMethod=' + encodeURIComponent(form.AuthMethod.value) + '&Context=' + encodeURIComponent(form.Context.value)); }" +
            " setTimeout(check, 1000); })();</script>";

        private readonly SessionData session;
        private readonly string error;

        public OtpPresentationForm(SessionData session, string error)
        {
            this.session = session;
            this.error = error;
        }

        public string GetFormHtml(int lcid)
        {
            // autocomplete off keeps the browser from filling in an earlier one-time code.
            var html = new StringBuilder("<form method=\"post\" id=\"loginForm\" autocomplete=\"off\">");
            if (error != null)
            {
                // The error is HTML-encoded because it may be a core displayable message or AD FS
                // exception text.
                html.AppendFormat("<div id=\"error\" class=\"error\">{0}</div>", WebUtility.HtmlEncode(error));
            }
            if (session != null && session.secondFactorNotNeeded)
            {
                html.Append("<input id=\"submitButton\" type=\"submit\" value=\"Continue\" />");
            }
            else if (session != null)
            {
                // Either OTP kind counts, and the flag picks the wording of the push, button and
                // OTP texts.
                bool otpPossible = session.credentialOtpSms || session.credentialOtpGen;
                if (session.credentialPush)
                {
                    html.AppendFormat("<h2>{0}</h2><p>{1}</p><p id=\"identicon\">{2}</p>",
                        AuthenticationPageLabelCreator.CreateText_PushHeader(),
                        AuthenticationPageLabelCreator.CreateText_PushDescription(otpPossible),
                        WebUtility.HtmlEncode(session.pushIdenticon));
                    // This button only reveals the hidden OTP section and hides itself; it posts
                    // nothing.
                    html.AppendFormat("<input id=\"enterOtpButton\" type=\"button\" value=\"{0}\" onclick=\"document.getElementById('otpEntry').style.display='block'; this.style.display='none';\" />",
                        AuthenticationPageLabelCreator.CreateText_PushEnterOtpButton(otpPossible));
                }
                // When push is offered, the OTP section starts hidden so push is the default path;
                // otherwise it is shown straight away.
                html.AppendFormat("<div id=\"otpEntry\"{0}><h2>{1}</h2><p>{2}</p>", session.credentialPush ? " style=\"display:none\"" : "",
                    AuthenticationPageLabelCreator.CreateText_OtpHeader(otpPossible),
                    AuthenticationPageLabelCreator.CreateText_OtpDescription(session.credentialOtpSms, session.credentialOtpGen));
                // The hint receives the negated flag and the plain flag; for example, with push
                // only, otpPossible is false and the call is (true, false).
                html.AppendFormat("<input id=\"otp\" name=\"{0}\" type=\"text\" placeholder=\"{1}\" />", Adapter.OtpField,
                    AuthenticationPageLabelCreator.CreateText_OtpEditHint(!otpPossible, otpPossible));
                html.Append("<input id=\"submitButton\" type=\"submit\" value=\"Submit\" /></div>");
            }
            // Written in every layout, even without a session, because each post back to AD FS and
            // each script poll carries these two values.
            html.Append("<input id=\"authMethod\" type=\"hidden\" name=\"AuthMethod\" value=\"%AuthMethod%\" />");
            html.Append("<input id=\"context\" type=\"hidden\" name=\"Context\" value=\"%Context%\" />");
            html.Append("</form>");
            if (session != null && session.secondFactorNotNeeded)
            {
                // Posts immediately, so the Continue button is seen only when scripting is off.
                html.Append("<script>document.getElementById('loginForm').submit();</script>");
            }
            else if (session != null && session.credentialPush)
            {
                html.Append(PushScript);
            }
            return html.ToString();
        }

        public string GetFormPreRenderHtml(int lcid)
        {
            return null;
        }

        public string GetPageTitle(int lcid)
        {
            return "ALRILIX";
        }
    }
}
