/*
 * Whether Elasticsearch settings are required, optional or not asked for.
 */
namespace WELVALIA.Installer.Shared.Enums
{
	public enum ElasticsearchConfigStatus { Needed, Optional, None }
}
