/*
 * Restarts the Windows service named adfssrv. A failed restart is logged as a warning and the task
 * still reports Success, so the remaining install or uninstall tasks continue.
 */
using System;
using WELVALIA.Installer.Shared.Tasks;
using WELVALIA.Utilities;
using NLog;

namespace WELVALIA.Installer.Shared.PostApply
{
    internal class RestartADFS3Task : PostApplyTaskBase
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public override string Title
        {
            get { return "AD FS - restart"; }
        }

        protected override TaskBase.ResultWrapper ExecuteInternal()
        {
            Logger.Info("Executing AD FS service restart");
            try
            {
                ServiceUtils.RestartService("adfssrv");
            }
            catch (Exception ex)
            {
                Logger.Warn(ex, "Unable to restart AD FS service");
            }
            return Success;
        }
    }
}
