using System.Security.Principal;
using WELVALIA.Installer.Shared.PostApply;

namespace WELVALIA.Installer.Shared.Utilities
{
    /// <summary>
    /// How the IIS filter is registered in one web application: its web root, pipeline, asset
    /// server, app pool account and the two web.config options. Fixed at construction.
    /// </summary>
    public class WebAppRegistrationInfo
    {
        public WebAppRegistrationInfo(string webRoot, ConfigureIisFilterTask.Pipeline pipeline, ConfigureIisFilterTask.AssetServer assetServer,
            SecurityIdentifier appPoolAccountSid, string appPoolAccountName, bool usesFakeFiles, bool usesSessionEnabling)
        {
            WebRoot = webRoot;
            Pipeline = pipeline;
            AssetServer = assetServer;
            AppPoolAccountSid = appPoolAccountSid;
            AppPoolAccountName = appPoolAccountName;
            UsesFakeFiles = usesFakeFiles;
            UsesSessionEnabling = usesSessionEnabling;
        }

        public string WebRoot { get; private set; }
        public ConfigureIisFilterTask.Pipeline Pipeline { get; private set; }
        public ConfigureIisFilterTask.AssetServer AssetServer { get; private set; }
        public SecurityIdentifier AppPoolAccountSid { get; private set; }
        public string AppPoolAccountName { get; private set; }
        public bool UsesFakeFiles { get; private set; }
        public bool UsesSessionEnabling { get; private set; }
    }
}
