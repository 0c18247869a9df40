/*
 * Always fails with a fixed message, so that adding or removing the Authentication Server on a
 * Standalone installation is blocked and the user is told to uninstall and reinstall instead.
 */
using WELVALIA.Installer.Shared.Tasks;

namespace WELVALIA.Installer.Shared.Prerequisites
{
    public class CannotChangeCorePrereq : PrerequisiteBase
    {
        #region Prerequisite
        public override string Title
        {
            get { return "Authentication Server change"; }
        }

        /// <summary>
        /// Executes the task and reports task status.
        /// </summary>
        protected override TaskBase.ResultWrapper ExecuteInternal()
        {
            // No check is made: whenever this task runs, the result is a failure.
            return TaskBase.Failure("It is not possible to add or remove Authentication Server in Standalone mode. To achieve this, perform an uninstallation and install Authentication Server together with the required components.");
        }
        #endregion
    }
}
