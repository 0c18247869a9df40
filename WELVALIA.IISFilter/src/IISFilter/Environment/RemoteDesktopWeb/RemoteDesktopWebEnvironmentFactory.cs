/*
 * Finds the remote desktop portal by the version of its library and returns a bootstrapper only
 * for supported versions, otherwise null.
 */
using WELVALIA.Services.Connector;
using WELVALIA.Services.Interfaces.ApiDTOs;
using WELVALIA.IISFilter.Environment;
using WELVALIA.IISFilter.Helper;
using NLog;
using System;


namespace WELVALIA.IISFilter.Environment.RemoteDesktopWeb
{
    public static class RemoteDesktopWebEnvironmentFactory
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public static IEnvironmentBootstrapper GetRemoteDesktopWebBootstrapper()
        {
            // Major versions 6 and 10 of the portal library are accepted; others give null.
            Version webApplicationDllVersion = ApplicationDetectionHelper.GetWebApplicationDllVersion("tsportalwebpart.dll");
            if (webApplicationDllVersion != null)
            {
                // Only the major part is compared, so versions 10.0 and 10.5 are treated alike,
                // while 7 or 8 give null.
                switch (webApplicationDllVersion.Major)
                {
                    case 6:
                    case 10:
                        Logger.Trace<string>("Constructing {0}", "RemoteDesktopWebBootstrapper");
                        // The detected version is kept and later feeds the registration
                        // parameters.
                        return new RemoteDesktopWebBootstrapper(webApplicationDllVersion);
                }
            }
            return null;
        }
    }
}
