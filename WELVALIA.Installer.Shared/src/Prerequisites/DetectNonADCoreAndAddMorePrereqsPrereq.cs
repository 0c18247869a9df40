using WELVALIA.Installer.Shared.Tasks;

namespace WELVALIA.Installer.Shared.Prerequisites
{
    /// <summary>
    /// Core detection that always succeeds, adds no prerequisites and never reports an existing Core.
    /// </summary>
    public class DetectNonADCoreAndAddMorePrereqsPrereq : DetectCoreAndAddMorePrereqsPrereqBase
    {
        /// <summary>
        /// Executes the task and reports task status.
        /// </summary>
        protected override TaskBase.ResultWrapper ExecuteInternal()
        {
            // Used where Active Directory is absent, so nothing is detected and no extra checks
            // are queued.
            return TaskBase.Success;
        }

        public override bool CoreInstalled => false;
    }
}
