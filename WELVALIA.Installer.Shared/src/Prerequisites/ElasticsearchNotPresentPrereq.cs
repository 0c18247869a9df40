/*
 * Fails when any of the known Elasticsearch service names is installed as a service on this
 * computer, and points the user to configure the existing instance in the Web Console. Otherwise
 * it succeeds.
 */
using WELVALIA.Installer.Shared.Tasks;
using WELVALIA.Utilities;
using System.Linq;
using NLog;

namespace WELVALIA.Installer.Shared.Prerequisites
{
	public class ElasticsearchNotPresentPrereq : PrerequisiteBase
	{
		private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

		public override string Title
		{
			get { return "Elasticsearch presence"; }
		}

		protected override ResultWrapper ExecuteInternal()
		{
			// Any stops at the first name that ServiceUtils reports as installed.
			bool elasticsearchPresent = global::WELVALIA.Constants.Installer.PossibleElasticsearchServiceNames.Any(ServiceUtils.ServiceInstalled);
			if (elasticsearchPresent)
			{
				Logger.Trace("Elasticsearch is already installed on this computer. You can configure the Authentication Server in the Web Console in 'Settings > Reports'.");
				return Failure("Elasticsearch is already installed on this computer. You can configure the Authentication Server in the Web Console in 'Settings > Reports'.");
			}

			return Success;
		}
	}
}
