/*
 * Renders the login response page as HTML: an empty error box, a `root` element and inline
 * scripts. The scripts embed the actions token and configuration path from ViewBag as JavaScript
 * strings and define `webloginscreen_`-prefixed callbacks. The page then loads
 * `webloginscreen.js`. Requests go as JSON to the configuration path's handler, a finished login
 * redirects to `auth_finalize`, and errors show in the error box.
 */
#pragma warning disable 1591

namespace ASP
{
    using System;
    using System.Dynamic;
    using System.Web;
    using System.Web.Helpers;
    using System.Web.Security;
    using System.Web.UI;
    using System.Web.WebPages;
    using System.Web.Mvc;
    using System.Web.Mvc.Ajax;
    using System.Web.Mvc.Html;
    using System.Web.Routing;
    using System.Runtime.CompilerServices;
    using Microsoft.CSharp.RuntimeBinder;
    
    #line 2 "Views\Default\LoginResponse.cshtml"
    
    #line default
    #line hidden
    using System.Web.Mvc.Razor;

    [global::System.Web.WebPages.PageVirtualPathAttribute("~/Views/Default/LoginResponse.cshtml")]
    public partial class _Page_Views_Default_LoginResponse_cshtml : System.Web.Mvc.WebViewPage<dynamic>
    {
        public _Page_Views_Default_LoginResponse_cshtml()
        {
        }
        /// <summary>
        /// Returns the running application cast to `global_asax`; the cast throws if the
        /// application is of another type.
        /// </summary>
        protected global_asax ApplicationInstance
        {
            get
            {
                return ((global_asax)(Context.ApplicationInstance));
            }
        }
        /// <summary>
        /// Writes the markup top to bottom, so the variables and callbacks exist before the final
        /// script tag is reached.
        /// </summary>
        public override void Execute()
        {


WriteLiteral("\r\n<div");

WriteLiteral(" id=\"webloginscreen_error\"");

WriteLiteral("></div>\r\n<div");

WriteLiteral(" id=\"root\"");

WriteLiteral("></div>\r\n\r\n<script");

WriteLiteral(" type=\"text/javascript\"");

WriteLiteral(">\r\n    var webLoginScreenActionsToken = \'");

#line 7 "Views\Default\LoginResponse.cshtml"
                               // `Write` HTML-encodes the value and writes nothing for null, which
                               // leaves an empty JavaScript string between the quotes.
                               Write(ViewBag.webLoginScreenActionsToken);

#line default
#line hidden

WriteLiteral("\';\r\n    var configurationPath = \'");

#line 8 "Views\Default\LoginResponse.cshtml"
                        // The path becomes the first URL segment; for example, `idp` gives
                        // `/idp/webloginscreen_handler` and `/idp/auth_finalize`.
                        Write(ViewBag.configurationPath);

#line default
#line hidden

WriteLiteral("\';\r\n</script>\r\n<script");

WriteLiteral(" type=\"text/javascript\"");

// `onRequest` needs `requestBody.parameters` to be an array, because it pushes the token there
// before the async POST. A 200 reply passes its `response` field, else its `error` field, else a
// generic message. Other statuses report the number, except status 0, which reports nothing.
// `onError` shows a non-empty message and hides the box otherwise.
WriteLiteral(">\r\n    function webloginscreen_createConfig() {\r\n        return { logoutSupported: f" +
"alse };\r\n    };\r\n\r\n    function webloginscreen_onRequest(requestBody, onResult, onError" +
") {\r\n        requestBody[\'parameters\'].push({ name: \'alrilix_web_login_screen_actions" +
"_token\', value: webLoginScreenActionsToken });\r\n        var req = new XMLHttpReques" +
"t();\r\n        req.onreadystatechange = function () {\r\n            if (this.ready" +
"State === 4) {\r\n                if (this.status === 200) {\r\n                    v" +
"ar result = JSON.parse(this.responseText);\r\n                    if (result[\'respons" +
"e\']) {\r\n                        onResult(result[\'response\']);\r\n                    } " +
"else if (result[\'error\']) {\r\n                        onError(result[\'error\']);\r\n    " +
"                } else {\r\n                        onError(\'An error occurred.\');\r\n     " +
"               }\r\n                }\r\n                else if (this.status !== 0) {\r\n" +
"                    onError(\'An error occurred: \' + this.status);\r\n                }" +
"\r\n            }\r\n        }\r\n        req.open(\'POST\', \"/\" + configurationPath + \"/" +
"webloginscreen_handler\", true);\r\n\r\n        req.send(JSON.stringify(requestBody));" +
"\r\n    };\r\n\r\n    function webloginscreen_onLoginComplete(onError) {\r\n        windo" +
"w.location = \"/\" + configurationPath + \"/auth_finalize\";\r\n    };\r\n\r\n    function" +
" webloginscreen_onLogout(onError) {\r\n    };\r\n\r\n    function webloginscreen_onError" +
"(err) {\r\n        if (err) {\r\n            document.getElementById(\'webloginscreen_err" +
"or\').innerText = err;\r\n            document.getElementById(\'webloginscreen_error\'" +
").style.visibility = \"visible\";\r\n        }\r\n        else {\r\n            document.g" +
"etElementById(\'webloginscreen_error\').innerText = \"\";\r\n            document.getE" +
"lementById(\'webloginscreen_error\').style.visibility = \"hidden\";\r\n        }\r\n    };" +
"\r\n</script>\r\n\r\n<script");

WriteLiteral(" type=\"text/javascript\"");

// `Href` resolves `~` against the application root; an application at the site root gets
// `/webloginscreen.js`.
WriteAttribute("src", Tuple.Create(" src=\"", 2149), Tuple.Create("\"", 2174)
            
            #line 58 "Views\Default\LoginResponse.cshtml"
, Tuple.Create(Tuple.Create("", 2155), Tuple.Create<System.Object, System.Int32>(Href("~/webloginscreen.js")
            
            #line default
            #line hidden
, 2155), false)
);

// The tag is left empty so the browser runs the file named in `src`.
WriteLiteral("></script>");

        }
    }
}
#pragma warning restore 1591
