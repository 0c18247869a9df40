using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using WELVALIA.Utilities.Network;
using System.DirectoryServices;
using WELVALIA.Utilities.Collections;

namespace WELVALIA.Owa.files
{
    /// <summary>
    /// Second-factor page. It checks the OTP, signs the user in and returns them to the page they
    /// came from.
    /// </summary>
    public class WebForm1 : System.Web.UI.Page
    {
        protected HtmlForm form1;
        protected Label OtpErrorLabel;
        protected Label OtpLabel;
        protected TextBox Otp;
        protected Button submitButton;
        protected Button cancelButton;
        protected Label ErrorLabel;

        protected string PageTitle = "SOLVEREN Secure Authentication";

        /// <summary>
        /// Gets the message of the exception to display, or a generic message when there is none
        /// </summary>
        protected string ErrorMessage
        {
            get
            {
                // A missing exception shows "An error has occurred".
                return TwoFactorModule.ExceptionToDisplay.GetOrElse(() => new Exception("An error has occurred")).Message;
            }
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            // An empty message means no exception is waiting to be shown.
            OtpErrorLabel.Text = TwoFactorModule.ExceptionToDisplay.GetOrElse(() => new Exception("")).Message;

            // default message when unhandled
            if (!string.IsNullOrEmpty(OtpErrorLabel.Text))
            {
                // The pending exception is cleared only when it had a message, so it is shown
                // once.
                OtpErrorLabel.Text = "An error has occurred.  " + OtpErrorLabel.Text;            

                // reset error message
                TwoFactorModule.ExceptionToDisplay = new None<Exception>();
            }
            

        }

        /// <summary>
        /// Handles the submit button clieck
        /// </summary>
        /// <param name="sender">The object that called it</param>
        /// <param name="e">The parameters</param>
        protected void submitButton_Click(object sender, EventArgs e)
        {
            HttpApplication context = HttpContext.Current.ApplicationInstance;
            string otp = Otp.Text;
            // An empty OTP is rejected here without calling the authentication service.
            if (string.IsNullOrEmpty(otp))
            {
                ErrorLabel.Text = "You have not entered an OTP. Please try again.";
                return;
            }

            //check OTP
            if (!TwoFactorModule.AuthenticateUser(context, otp))
            {
                // Set by the failed check just above on the shared authentication service.
                ErrorLabel.Text = AuthenticationServer.Instance.GetLastFailureDescription;
                return;
            }


            // log user in
            TwoFactorModule.LogUserIn(context);


            // redirect to original web page
            string originalUrl = Request.QueryString["return"];
            // Only a return target on this site is followed. Anything else sends the user to the
            // application root.
            if (!IsLocalUrl(originalUrl))
            {
                originalUrl = this.Page.ResolveUrl("~/");
            }
            Response.Redirect(originalUrl, true); // true causes the page to end immediately and a redirect is sent
        }

        /// <summary>
        /// Checks that a url points to this site, either as a local path or as an absolute url on the current host
        /// </summary>
        /// <param name="url">The url to check</param>
        /// <returns>True if the url stays on this site</returns>
        private bool IsLocalUrl(string url)
        {
            // Null or empty means no return target, so the caller falls back to the root.
            if (string.IsNullOrEmpty(url))
            {
                return false;
            }

            Uri absolute;
            // An absolute url must be http or https on the host of the current request. The port
            // is not compared.
            if (Uri.TryCreate(url, UriKind.Absolute, out absolute))
            {
                return (absolute.Scheme == Uri.UriSchemeHttp || absolute.Scheme == Uri.UriSchemeHttps)
                    && string.Equals(absolute.Host, Request.Url.Host, StringComparison.OrdinalIgnoreCase);
            }

            // Browsers may treat a backslash like a slash, so "/\host" could act as "//host".
            if (url.IndexOf('\\') >= 0)
            {
                return false;
            }

            // "//host/x" is protocol-relative and would leave the site. "/owa/" and "~/owa/" pass;
            // "owa/" does not.
            return (url.StartsWith("/") && !url.StartsWith("//")) || url.StartsWith("~/");
        }

        /// <summary>
        /// Redirects to logout when cancel is clieked
        /// </summary>
        /// <param name="sender">The object that called it</param>
        /// <param name="e">The parameters</param>
        protected void cancelButton_Click(object sender, EventArgs e)
        {
            // Cancelling goes to logoff rather than back to the password page.
            Response.Redirect(this.Page.ResolveUrl("~/auth/logoff.aspx"));
        }
    }
}
