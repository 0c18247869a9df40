/*
 * Immutable pairing of a web application's root folder with its IIS application pool;
 * SharePointPrereq reads the pool's process model identity.
 */
using Microsoft.Web.Administration;

namespace WELVALIA.Installer.Shared.Prerequisites.WebApps
{
    public class WebAppModel
    {
        public readonly string WebRoot;
        public readonly ApplicationPool Pool;

        public WebAppModel(string webRoot, ApplicationPool pool)
        {
            WebRoot = webRoot;
            Pool = pool;
        }
    }
}
