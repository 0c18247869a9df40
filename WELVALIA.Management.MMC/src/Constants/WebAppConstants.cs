/*
 * File names, a bin directory name and two major version numbers used to inspect a web application
 * deployment.
 */
namespace WELVALIA.Constants
{
    public static class WebAppConstants
    {
        public const string WebConfigName = "web.config";
        public const string SharePointApplicationDllName = "Microsoft.SharePoint.ApplicationPages.dll";
        public const string SharePointApplicationBinDirectoryName = "_app_bin";
        public const int SharePoint2013MajorVersionNumber = 15;
        public const int SharePoint2016MajorVersionNumber = 16;
    }
}
