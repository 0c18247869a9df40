/*
 * Decides whether the daily statistics event should be sent. It starts from true and lets each
 * check clear the result: one when the executing assembly's informational version is exactly
 * "Desktop Build", the other when its version's major number is 0.
 */
using System;

using NLog;

using System.Diagnostics;
using System.Reflection;
using System.Linq;
namespace WELVALIA.Core.Statistics
{
    public class DailyEventCondition
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        private bool result;

        public bool ShouldSendDailyEvent()
        {
            // The result field is reset on every call, and both checks always run, so either one
            // alone makes the method return false.
            result = true;
            DisableIfDesktopBuild();
            DisableIfInvalidVersion();
            return result;
        }

        private void DisableIfDesktopBuild()
        {
            var infoVersion = (AssemblyInformationalVersionAttribute)Assembly.GetExecutingAssembly()
            .GetCustomAttributes(typeof(AssemblyInformationalVersionAttribute), true).SingleOrDefault();


            if (infoVersion?.InformationalVersion == "Desktop Build")
            {
                Logger.Trace("Not sending statistics - desktop build.");
                result = false;
            }
        }

        private void DisableIfInvalidVersion()
        {
            Version coreVersion = Assembly.GetExecutingAssembly().GetName().Version;
            if (coreVersion.Major == 0)
            {
                Logger.Trace("Not sending statistics - invalid version.");
                result = false;
            }
        }
    }
}
