/*
 * Registers the identity provider's URL routes, all served by DefaultController, where the first
 * path segment names the configuration. Routes are tried in the order they are added and the first
 * match wins, so fixed paths must come before the single-segment catch-all.
 */
using System.Web.Mvc;
using System.Web.Routing;

namespace WELVALIA.IdentityProvider
{
    /// <summary>
    /// The addresses of DefaultController: each configuration lives under its own path.
    /// </summary>
    public static class RouteConfig
    {
        public static void RegisterRoutes(RouteCollection routes)
        {
            // Must stay above the {configurationPath} route; otherwise "/webloginscreen.js" would
            // reach Status with configurationPath set to "webloginscreen.js".
            routes.MapRoute(null, "webloginscreen.js", new { controller = "Default", action = "Resources", name = "webloginscreen", extension = "js" });
            // The bare root has no configuration segment and goes to Info.
            routes.MapRoute(null, "", new { controller = "Default", action = "Info" });
            routes.MapRoute(null, "{configurationPath}", new { controller = "Default", action = "Status" });
            routes.MapRoute(null, "{configurationPath}/Auth/IdpInitiatedLogin", new { controller = "Default", action = "LoginToProxy" });
            routes.MapRoute(null, "{configurationPath}/Auth/IdpInitiatedLogin/{serviceProviderId}", new { controller = "Default", action = "LoginToSP" });
            // Route constraints must match the whole segment, so "/cfg/Auth/Login" reaches Login
            // while "/cfg/Auth/LoginX" matches no route here.
            routes.MapRoute(null, "{configurationPath}/Auth/{action}", new { controller = "Default" },
                new { action = "Login|LoginResponse|Logout|LogoutResponse|SingleLogout|IdpInitiatedLogout" });
            routes.MapRoute(null, "{configurationPath}/metadata/{action}", new { controller = "Default" },
                new { action = "ToIdentityProvider|ToServiceProviders" });
            // All three trailing segments are required and are passed to Certificate as to,
            // certificateType and fileType.
            routes.MapRoute(null, "{configurationPath}/Certificate/{to}/{certificateType}/{fileType}", new { controller = "Default", action = "Certificate" });
            routes.MapRoute(null, "{configurationPath}/webloginscreen_handler", new { controller = "Default", action = "WebLoginScreenHandler" });
            routes.MapRoute(null, "{configurationPath}/auth_finalize", new { controller = "Default", action = "AuthFinalize" });
        }
    }
}
