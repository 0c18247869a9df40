using System.Text;
using System.Web;

namespace WELVALIA.IdentityProvider.Utils
{
    /// <summary>
    /// A form posted here from another site (the identity provider's or a service provider's
    /// page) comes without the session cookie; the page returned here posts the same form again
    /// to this site's own address, from this site, so the session is found.
    /// </summary>
    public static class RedirectToSelf
    {
        private const string RedirectedKey = "alrilix_redirected_to_self";

        /// <summary>
        /// The self-posting page for a POST not yet redirected; null for a GET or the second post.
        /// </summary>
        public static string CreateRedirectContent_OrNull(HttpRequestBase request, string url)
        {
            if (request.HttpMethod != "POST" || request.Form[RedirectedKey] != null)
            {
                return null;
            }

            var content = new StringBuilder();
            content.Append("<!DOCTYPE html><html><body onload=\"document.forms[0].submit()\"><form method=\"post\" action=\"")
                .Append(HttpUtility.HtmlAttributeEncode(url)).Append("\">");
            foreach (string key in request.Form.AllKeys)
            {
                AppendField(content, key, request.Form[key]);
            }
            AppendField(content, RedirectedKey, "1");
            content.Append("<noscript><input type=\"submit\" value=\"Continue\"/></noscript></form></body></html>");
            return content.ToString();
        }

        private static void AppendField(StringBuilder content, string name, string value)
        {
            content.Append("<input type=\"hidden\" name=\"").Append(HttpUtility.HtmlAttributeEncode(name))
                .Append("\" value=\"").Append(HttpUtility.HtmlAttributeEncode(value)).Append("\"/>");
        }
    }
}
