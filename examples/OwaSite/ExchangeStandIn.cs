// Stand-in for the part of Exchange's OWA (a host not on this machine) that the OWA module reads:
// Exchange 2013 hands the module an identity carrying the user's SID in a Sid property, and
// ~/logoff.owa signs the user out.
using System;
using System.Configuration;
using System.Security.Principal;
using System.Web;
using System.Web.Security;

namespace OwaSite
{
    public class OwaIdentity : GenericIdentity
    {
        public OwaIdentity(string name, string sid) : base(name, "Forms")
        {
            Sid = sid;
        }

        public string Sid { get; private set; }
    }

    /// <summary>
    /// Registered before the OWA module: gives a forms-authenticated user the identity with the SID
    /// set for the user in appSettings ("Sid:" + user name), sends a request not logged on to the logon
    /// page, and handles the logoff URL.
    /// </summary>
    public class ExchangeStandInModule : IHttpModule
    {
        public void Init(HttpApplication application)
        {
            application.AuthenticateRequest += (s, e) =>
            {
                var context = application.Context;
                string sid = context.User != null && context.User.Identity.IsAuthenticated
                    ? ConfigurationManager.AppSettings["Sid:" + context.User.Identity.Name]
                    : null;
                if (sid != null)
                {
                    context.User = new GenericPrincipal(new OwaIdentity(context.User.Identity.Name, sid), new string[0]);
                }
                else if (!context.Request.IsAuthenticated && !VirtualPathUtility.ToAppRelative(context.Request.FilePath).StartsWith("~/auth/", StringComparison.OrdinalIgnoreCase))
                {
                    // Exchange's forms logon sends a request not logged on to the logon page before OWA's modules see it.
                    context.Response.Redirect(FormsAuthentication.LoginUrl + "?ReturnUrl=" + HttpUtility.UrlEncode(context.Request.Url.PathAndQuery), false);
                    application.CompleteRequest();
                }
            };
            application.PostAuthenticateRequest += (s, e) =>
            {
                var context = application.Context;
                if (VirtualPathUtility.ToAppRelative(context.Request.FilePath).Equals("~/logoff.owa", StringComparison.OrdinalIgnoreCase))
                {
                    FormsAuthentication.SignOut();
                    context.Response.Redirect(FormsAuthentication.LoginUrl, false);
                    application.CompleteRequest();
                }
            };
        }

        public void Dispose()
        {
        }
    }
}
