/*
 * Runs one PowerShell command and treats exit code 0 as proof that the command is available; any
 * other code fails with the caller's user-facing description. The constructor is protected, so
 * each command check is a subclass.
 */
using WELVALIA.Installer.Shared.Tasks;
using WELVALIA.Utilities;
using NLog;

namespace WELVALIA.Installer.Shared.Prerequisites
{
    class PowerShellCommandPrereq : PrerequisiteBase
    {
        private static readonly NLog.Logger Logger = LogManager.GetCurrentClassLogger();
        private readonly string _command;
        private readonly string _commandTitleForUser;

        protected PowerShellCommandPrereq(string command, string commandTitleForUser)
        {
            _command = command;
            _commandTitleForUser = commandTitleForUser;
        }

        /// <summary>
        /// The title is fixed regardless of _command; subclasses such as the AD FS check override
        /// it.
        /// </summary>
        public override string Title { get { return "PowerShell AD FS commands support"; } }

        protected override TaskBase.ResultWrapper ExecuteInternal()
        {
            // Exceptions from running PowerShell are not caught here, unlike in the availability
            // check.
            ExternalCommandExecution.Result result = ExternalCommandExecution.Run_PowerShell(_command);

            if (result.ExitCode != 0)
            {
                Logger.Info("PowerShell does not support: {0}", _command);
                return Failure(string.Format("PowerShell does not support {0}", _commandTitleForUser));
            }

            return Success;
        }
    }
}
