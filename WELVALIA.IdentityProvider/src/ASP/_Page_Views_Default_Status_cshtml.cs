/*
 * Renders a sign-in status page: a small script, then a login or logout form depending on whether
 * the request is authenticated, then one login form per service provider. Every form posts to a
 * path built from the application root, ViewBag.ConfigurationPath and an Auth action. Each link's
 * click is routed through submitForm, so following the link submits its form as a POST. All data
 * comes from ViewBag (Authenticated, UserName, ConfigurationPath, ServiceProviders), which must be
 * filled before Execute runs.
 */
namespace ASP
{
    using System;
    using System.IO;
    using System.Web;
    using System.Web.Caching;
    using System.Web.Configuration;
    using System.Web.Mvc;
    using System.Web.Routing;
    using WELVALIA.IdentityProvider;

    public class _Page_Views_Default_Status_cshtml : WebViewPage<object>
    {
        public _Page_Views_Default_Status_cshtml()
        {
        }

        /// <summary>
        /// The cast throws InvalidCastException if the running application object is not a
        /// global_asax.
        /// </summary>
        protected global_asax ApplicationInstance
        {
            get
            {
                return ((global_asax)(this.Context.ApplicationInstance));
            }
        }

        public override void Execute()
        {
            // submitForm cancels the link's own navigation and submits target.parentElement, so
            // each anchor must be a direct child of its form; wrapping the link text in another
            // element would break this.
            this.WriteLiteral("<script>\r\n    function submitForm(event) {\r\n        event.preventDefault()" +
                    ";\r\n        var target = event.target;\r\n        var parent = target.parentElement;\r\n" +
                    "        parent.submit();\r\n    }\r\n</script>\r\n\r\n");
            
            #line 10 "..\..\Views\Default\Status.cshtml"
  
    // Authenticated is read dynamically and must be a bool; it alone chooses between the login and
    // logout blocks.
    if (!ViewBag.Authenticated)
    {

            
            #line default
            #line hidden
            this.WriteLiteral("    <div><b>Not logged in</b></div>\r\n");
            this.WriteLiteral("    <div>\r\n        <form");
            
            #line 16 "..\..\Views\Default\Status.cshtml"
// The action value is the three parts joined in order: for an application at "/app/" and a
// configuration path "cfg" it is "/app/cfg/Auth/IdpInitiatedLogin". Parts flagged false are
// HTML-encoded; the literal flagged true is written as is.
WriteAttribute("action", Tuple.Create(" action=\"", 297), Tuple.Create("\"", 359)
            
            #line 16 "..\..\Views\Default\Status.cshtml"
, Tuple.Create(Tuple.Create("", 306), Tuple.Create<System.Object, System.Int32>(Href("~/"), 306), false)
, Tuple.Create(Tuple.Create("", 308), Tuple.Create<System.Object, System.Int32>(ViewBag.ConfigurationPath, 308), false)
, Tuple.Create(Tuple.Create("", 336), Tuple.Create("/Auth/IdpInitiatedLogin", 336), true)
);

            
            #line default
            #line hidden
            this.WriteLiteral(" method=\"post\"");
            this.WriteLiteral(">\r\n            <a");
            this.WriteLiteral(" href=\"\"");
            this.WriteLiteral(" onclick=\"submitForm(event);\"");
            this.WriteLiteral(">Log in</a>\r\n        </form>\r\n    </div>\r\n");
            
            #line 19 "..\..\Views\Default\Status.cshtml"
    }
    else
    {

            
            #line default
            #line hidden
            this.WriteLiteral("    <div><b>Logged in as:</b> ");
            
            #line 23 "..\..\Views\Default\Status.cshtml"
  // Write HTML-encodes the user name before output.
  Write(ViewBag.UserName);

            
            #line default
            #line hidden
            this.WriteLiteral("</div>\r\n");
            this.WriteLiteral("    <div>\r\n        <form");
            
            #line 24 "..\..\Views\Default\Status.cshtml"
// Built like the login action, but it ends in /Auth/IdpInitiatedLogout, e.g.
// "/app/cfg/Auth/IdpInitiatedLogout".
WriteAttribute("action", Tuple.Create(" action=\"", 563), Tuple.Create("\"", 626)
            
            #line 24 "..\..\Views\Default\Status.cshtml"
, Tuple.Create(Tuple.Create("", 572), Tuple.Create<System.Object, System.Int32>(Href("~/"), 572), false)
, Tuple.Create(Tuple.Create("", 574), Tuple.Create<System.Object, System.Int32>(ViewBag.ConfigurationPath, 574), false)
, Tuple.Create(Tuple.Create("", 602), Tuple.Create("/Auth/IdpInitiatedLogout", 602), true)
);

            
            #line default
            #line hidden
            this.WriteLiteral(" method=\"post\"");
            this.WriteLiteral(">\r\n            <a");
            this.WriteLiteral(" href=\"\"");
            this.WriteLiteral(" onclick=\"submitForm(event);\"");
            this.WriteLiteral(">Log out</a>\r\n        </form>\r\n    </div>\r\n");
            
            #line 27 "..\..\Views\Default\Status.cshtml"
    }

            
            #line default
            #line hidden
            this.WriteLiteral("\r\n<br />\r\n<br />\r\n\r\n<b>Log in to:</b>\r\n\r\n");
            
            #line 33 "..\..\Views\Default\Status.cshtml"
     // ServiceProviders must expose Count and an indexer; an empty list leaves only the "Log in
     // to:" heading.
     for (int i = 0; i < ViewBag.ServiceProviders.Count; i++)
    {
        // Each element is converted to RelyingParty at runtime, which fails if the list holds
        // another type.
        RelyingParty relyingParty = ViewBag.ServiceProviders[i];

            
            #line default
            #line hidden
            this.WriteLiteral("    <div>\r\n        <form");
            
            #line 36 "..\..\Views\Default\Status.cshtml"
// The provider's CreateId() result becomes the last path segment after the trailing slash, e.g.
// "/app/cfg/Auth/IdpInitiatedLogin/" followed by that id, and is encoded like the other dynamic
// parts.
WriteAttribute("action", Tuple.Create(" action=\"", 933), Tuple.Create("\"", 1025)
            
            #line 36 "..\..\Views\Default\Status.cshtml"
, Tuple.Create(Tuple.Create("", 942), Tuple.Create<System.Object, System.Int32>(Href("~/"), 942), false)
, Tuple.Create(Tuple.Create("", 944), Tuple.Create<System.Object, System.Int32>(ViewBag.ConfigurationPath, 944), false)
, Tuple.Create(Tuple.Create("", 972), Tuple.Create("/Auth/IdpInitiatedLogin/", 972), true)
, Tuple.Create(Tuple.Create("", 996), Tuple.Create<System.Object, System.Int32>(relyingParty.CreateId(), 996), false)
);

            
            #line default
            #line hidden
            this.WriteLiteral(" method=\"post\"");
            this.WriteLiteral(">\r\n            <a");
            this.WriteLiteral(" href=\"\"");
            this.WriteLiteral(" onclick=\"submitForm(event);\"");
            this.WriteLiteral(">");
            
            #line 37 "..\..\Views\Default\Status.cshtml"
              // DisplayName is HTML-encoded and serves as the link text.
              Write(relyingParty.DisplayName);

            
            #line default
            #line hidden
            this.WriteLiteral("</a>\r\n        </form>\r\n    </div>\r\n");
            
            #line 39 "..\..\Views\Default\Status.cshtml"
    }

            
            #line default
            #line hidden
        }
    }
}
