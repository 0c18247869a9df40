/*
 * Returns a GenericBootstrapper for the application whose runner DLL is found, passing that DLL's
 * version. Any version is accepted. If the DLL is absent, it returns null.
 */
using WELVALIA.IISFilter.Environment;
using WELVALIA.IISFilter.Helper;
using NLog;
using System;

namespace WELVALIA.IISFilter.Environment.Generic
{
    public static class GenericEnvironmentFactory
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public static IEnvironmentBootstrapper GetGenericBootstrapper()
        {
            Version webApplicationDllVersion = ApplicationDetectionHelper.GetWebApplicationDllVersion("WELVALIA.Owa.Runner.dll");
            // Unlike the Dynamics CRM factory, no major-version check is applied here.
            if (webApplicationDllVersion != null)
            {
                Logger.Trace<string>("Constructing {0}", "GenericBootstrapper");
                return new GenericBootstrapper(webApplicationDllVersion);
            }
            return null;
        }
    }
}
