/*
 * Detects Remote Web Access from DLL versions and returns a bootstrapper, or null if nothing
 * matches. Wssg.RemoteAccessSite.dll is checked first: versions 6.1, 6.2, 6.3 and 10.0 get the
 * current environment. Otherwise remote.dll version 6.0 gets the old environment.
 */
using WELVALIA.Services.Connector;
using WELVALIA.Services.Interfaces.ApiDTOs;
using WELVALIA.IISFilter.Environment;
using WELVALIA.IISFilter.Helper;
using WELVALIA.IISFilter.Identity;
using WELVALIA.IISFilter.Session;
using NLog;
using System;

namespace WELVALIA.IISFilter.Environment.RemoteWebAccess
{
    public static class RemoteWebAccessEnvironmentFactory
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public static IEnvironmentBootstrapper GetRemoteWebAccessEnvironmentBootstrapper()
        {
            Version webApplicationDllVersion = ApplicationDetectionHelper.GetWebApplicationDllVersion("Wssg.RemoteAccessSite.dll");
            if (webApplicationDllVersion != null)
            {
                // All four version branches build the same bootstrapper with useOldEnvironment
                // false; they differ only in the trace message.
                if (webApplicationDllVersion.Major == 6 && webApplicationDllVersion.Minor == 1)     // Windows SBS 2011
                {
                    Logger.Trace("Constructing {0} for Windows SBS 2011", "RemoteWebAccessBootstrapper");
                    return new RemoteWebAccessBootstrapper(webApplicationDllVersion, useOldEnvironment: false);
                }
                if (webApplicationDllVersion.Major == 6 && webApplicationDllVersion.Minor == 2)     // Windows Server 2012 Essentials
                {
                    Logger.Trace("Constructing {0} for Windows Server 2012 Essentials", "RemoteWebAccessBootstrapper");
                    return new RemoteWebAccessBootstrapper(webApplicationDllVersion, useOldEnvironment: false);
                }
                if (webApplicationDllVersion.Major == 6 && webApplicationDllVersion.Minor == 3)     // Windows Server 2012 R2 Essentials
                {
                    Logger.Trace("Constructing {0} for Windows Server 2012 R2 Essentials", "RemoteWebAccessBootstrapper");
                    return new RemoteWebAccessBootstrapper(webApplicationDllVersion, useOldEnvironment: false);
                }
                if (webApplicationDllVersion.Major == 10 && webApplicationDllVersion.Minor == 0)    // Windows Server 2016 Essentials
                {
                    Logger.Trace("Constructing {0} for Windows Server 2016 Essentials", "RemoteWebAccessBootstrapper");
                    return new RemoteWebAccessBootstrapper(webApplicationDllVersion, useOldEnvironment: false);
                }
            }

            // Reached when the first DLL is missing or its version is not listed, for example 6.4.
            Version webApplicationDllVersion2 = ApplicationDetectionHelper.GetWebApplicationDllVersion("remote.dll");
            if (webApplicationDllVersion2 != null && webApplicationDllVersion2.Major == 6 && webApplicationDllVersion2.Minor == 0)    // Windows SBS 2008
            {
                Logger.Trace("Constructing {0} for Windows SBS 2008", "RemoteWebAccessBootstrapper");
                return new RemoteWebAccessBootstrapper(webApplicationDllVersion2, useOldEnvironment: true);
            }

            // Null when neither DLL is found at a matching version.
            return null;
        }
    }
}
