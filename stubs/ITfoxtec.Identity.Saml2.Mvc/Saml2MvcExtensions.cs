// Stand-in for ITfoxtec.Identity.Saml2.Mvc (not served): turns an MVC request into the package's
// generic request, and a bound message or metadata into an MVC result.
using System.Web;
using System.Web.Mvc;

namespace ITfoxtec.Identity.Saml2.Mvc
{
    public static class Saml2MvcExtensions
    {
        public static Http.HttpRequest ToGenericHttpRequest(this HttpRequestBase request)
        {
            return new Http.HttpRequest
            {
                Method = request.HttpMethod,
                QueryString = request.Url.Query,
                Query = request.QueryString,
                Form = request.HttpMethod == "POST" ? request.Form : null
            };
        }

        /// <summary>
        /// The redirect binding answers with a redirect to the bound URL (the message in its query).
        /// </summary>
        public static ActionResult ToActionResult(this Saml2RedirectBinding binding)
        {
            return new RedirectResult(binding.RedirectLocation.OriginalString);
        }

        /// <summary>
        /// The post binding answers with the page that posts the message form.
        /// </summary>
        public static ActionResult ToActionResult(this Saml2PostBinding binding)
        {
            return new ContentResult { Content = binding.PostContent, ContentType = "text/html" };
        }

        public static ActionResult ToActionResult(this Saml2Metadata metadata)
        {
            return new ContentResult { Content = metadata.ToXml(), ContentType = "text/xml" };
        }
    }
}
