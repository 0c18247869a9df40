using System.Web;
using System.Web.Routing;
using WELVALIA.Constants;
using WELVALIA.Services.Connector;
using WELVALIA.Services.Connector.ConnectionConfig;
using WELVALIA.Utilities.Logging;

namespace ASP
{
    /// <summary>
    /// The site's application class (Global.asax; the compiled views name it): at start it
    /// connects to the core, as the other web components do, and registers the routes.
    /// </summary>
    public class global_asax : HttpApplication
    {
        protected void Application_Start()
        {
            WelvaliaLoggingConfiguration.ConfigureApplicationLogging("IdentityProvider", false);
            Connector.SetDefaultConfig(ConfigCreator.CreateForAuthComponents(DefaultComponentTypes.IDENTITY_PROVIDER_CONNECTOR, CompatibilityConstants.IDENTITY_PROVIDER_CONNECTOR));
            WELVALIA.IdentityProvider.RouteConfig.RegisterRoutes(RouteTable.Routes);
        }
    }
}
