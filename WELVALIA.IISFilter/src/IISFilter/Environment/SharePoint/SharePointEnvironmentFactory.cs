/*
 * Detects SharePoint by looking for Microsoft.SharePoint.ApplicationPages.dll in the _app_bin
 * folder under the application root. For the two recognised major versions it returns a
 * bootstrapper that builds SharePoint2013AndNewerEnvironment. Any other major version, or a
 * missing file, gives null, so EnvironmentFactory moves on to the next product.
 */
using WELVALIA.Constants;
using WELVALIA.Utilities;
using Microsoft.Win32;
using NLog;
using System;
using System.IO;
using System.Web;


namespace WELVALIA.IISFilter.Environment.SharePoint
{
    public class SharePointEnvironmentFactory
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public static IEnvironmentBootstrapper GetSharePointBootstrapper()
        {   
            // MapPath("~") goes through HttpContext.Current, so this probe needs a current HTTP
            // context.
            var device = new DllFileInfo(Path.Combine(Path.Combine(HttpContext.Current.Server.MapPath("~"), "_app_bin"), "Microsoft.SharePoint.ApplicationPages.dll"));

            if (device.Exists)
            {
                Version version = device.Version;

                // The major number comes from the DLL's version, and that version is also passed
                // on as the application version reported at registration.
                switch (version.Major)
                {
                    case WebAppConstants.SharePoint2013MajorVersionNumber:
                        Logger.Trace("Constructing SharePointBootstrapper for SharePoint2013Environment.");
                        // As 2013, 2016 and above share the same environment, the 2013 environment is constructed for them too.
                        return new SharePointBootstrapper((config, configManager) => new SharePoint2013AndNewerEnvironment(config, configManager), version);
                    case WebAppConstants.SharePoint2016MajorVersionNumber:
                        Logger.Trace("Constructing SharePointBootstrapper for SharePoint2016Environment.");
                        // As 2013, 2016 and above share the same environment, the 2013 environment is constructed for them too.
                        return new SharePointBootstrapper((config, configManager) => new SharePoint2013AndNewerEnvironment(config, configManager), version);
                }
            }

            return null;
        }
    }
}
