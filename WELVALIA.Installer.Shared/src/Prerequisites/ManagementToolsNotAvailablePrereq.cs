/*
 * Always fails with MessageText; there is no condition, so placing this check in a run blocks the
 * Management Tools path.
 */
using WELVALIA.Installer.Shared.Tasks;

namespace WELVALIA.Installer.Shared.Prerequisites
{
    public class ManagementToolsNotAvailablePrereq : PrerequisiteBase
    {
        /// <summary>
        /// Public and static, so the same text is reachable outside this check as well as being its
        /// failure message.
        /// </summary>
        public static readonly string MessageText = "Management Tools are available in Active Directory mode only.";

        public override string Title { get { return "Management Tools availability"; } }

        protected override TaskBase.ResultWrapper ExecuteInternal()
        {
            return Failure(MessageText);
        }
    }
}
