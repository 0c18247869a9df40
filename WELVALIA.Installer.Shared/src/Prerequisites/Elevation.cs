/*
 * Holds two elevation checks built on UacHelper.CheckIfIsAdmin. The strict check passes only when
 * the process is an administrator right now. The looser check also passes when elevation is
 * possible or the process runs as a Windows service. In both, an exception's message becomes the
 * failure text.
 */
using System;
using WELVALIA.Installer.Shared.Tasks;
using WELVALIA.Installer.Shared.Utilities;

namespace WELVALIA.Installer.Shared.Prerequisites
{
    /// <summary>
    /// Checks to see if the installer is really elevated
    /// </summary>
    public class ElevatedProcessPrereq_ReallyElevatedNow : PrerequisiteBase
    {
        #region Prerequisite
        public override string Title
        {
            get { return "Installer elevation (currently elevated)"; }
        }

        protected override TaskBase.ResultWrapper ExecuteInternal()
        {
            try
            {
                var uacResult = UacHelper.CheckIfIsAdmin();
                switch (uacResult)
                {
                    // Only IS_ADMIN passes. CAN_BE_ADMIN and IN_WINDOWS_SERVICE fall to the
                    // default branch and fail.
                    case UacHelper.UacResult.IS_ADMIN:
                        return TaskBase.Success;
                    default:
                        {
                            return TaskBase.Failure("The installer is currently not running in Elevated mode. See documentation for more information.");
                        }
                }
            }
            catch (Exception ex)
            {
                // The exception's message is shown to the user as it is, and nothing is logged
                // here.
                return TaskBase.Failure(ex.Message);
            }
        }
        #endregion
    }

    /// <summary>
    /// Checks to see if the installer is currently elevated
    /// </summary>
    public class ElevatedProcessPrereq_ElevationPossible : PrerequisiteBase
    {
        #region Prerequisite
        public override string Title
        {
            get { return "Installer elevation"; }
        }

        protected override TaskBase.ResultWrapper ExecuteInternal()
        {
            try
            {
                var uacResult = UacHelper.CheckIfIsAdmin();
                switch (uacResult)
                {
                    case UacHelper.UacResult.IS_ADMIN:
                    // A Windows service or a process that can elevate counts as acceptable, so
                    // this check passes in more states than the strict one above.
                    case UacHelper.UacResult.IN_WINDOWS_SERVICE:
                    case UacHelper.UacResult.CAN_BE_ADMIN:
                        return TaskBase.Success;
                    default:
                        return TaskBase.Failure("The installer is not running in Elevated mode.");
                }
            }
            catch (Exception ex)
            {
                return TaskBase.Failure(ex.Message);
            }
        }
        #endregion
    }
}
