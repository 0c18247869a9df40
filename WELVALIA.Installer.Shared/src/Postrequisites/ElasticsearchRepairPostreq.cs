/*
 * Always fails with a fixed message; as the message states, deleted Elasticsearch config files are
 * not repaired automatically and the component must be reinstalled manually.
 */
using WELVALIA.Installer.Shared.Tasks;
using JetBrains.Annotations;

namespace WELVALIA.Installer.Shared.Postrequisites
{
    [UsedImplicitly]
    public class ElasticsearchRepairPostreq : PrerequisiteBase
    {
        public override string Title
        {
            get { return "Reporting Engine"; }
        }

        protected override TaskBase.ResultWrapper ExecuteInternal()
        {
            return Failure("Elasticsearch config files were deleted. This state cannot be automatically repaired. You need to reinstall Elasticsearch component manually.");
        }
    }
}
