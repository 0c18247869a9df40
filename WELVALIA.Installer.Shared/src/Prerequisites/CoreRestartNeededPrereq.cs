/*
 * Always returns a warning about restarting the Authentication Server service; it has no success
 * path, so adding this check to a run is what raises the warning.
 */
using WELVALIA.Installer.Shared.Tasks;

namespace WELVALIA.Installer.Shared.Prerequisites
{
    public class CoreRestartNeededPrereq : PrerequisiteBase
    {
        public override string Title { get { return "Authentication Server restart required"; } }
        protected override TaskBase.ResultWrapper ExecuteInternal()
        {
            return Warning("Authentication Server service needs to be restarted to finish installing Elasticsearch.");
        }
    }

}
