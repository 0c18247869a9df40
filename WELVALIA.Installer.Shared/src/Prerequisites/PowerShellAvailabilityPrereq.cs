/*
 * Confirms that PowerShell can be launched and runs a command, by asking it to exit with a known
 * code and comparing the result.
 */
using System;
using WELVALIA.Installer.Shared.Tasks;
using WELVALIA.Installer.Shared.Utilities;
using WELVALIA.Utilities;
using NLog;

namespace WELVALIA.Installer.Shared.Prerequisites
{
    class PowerShellAvailabilityPrereq : PrerequisiteBase
    {
        private static readonly NLog.Logger Logger = LogManager.GetCurrentClassLogger();

        public override string Title { get { return "PowerShell availability"; } }

        protected override TaskBase.ResultWrapper ExecuteInternal()
        {
            // A non-zero, unusual value, so a match shows PowerShell actually executed the command
            // instead of returning some default code.
            var expectedExitCode = 284;
            var command = "exit " + expectedExitCode;

            try
            {
                ExternalCommandExecution.Result result = ExternalCommandExecution.Run_PowerShell(command);

                if (result.ExitCode != expectedExitCode)
                {
                    Logger.Error("Invalid exit code from PowerShell: {0}", result.ExitCode);
                    return Failure("PowerShell is not available");
                }
            }
            catch (Exception ex)
            {
                // A launch error or any other exception gives the same failure as a wrong exit
                // code.
                Logger.Error(ex, "PowerShell availability test failed");
                return Failure("PowerShell is not available");
            }

            return Success;
        }
    }
}
