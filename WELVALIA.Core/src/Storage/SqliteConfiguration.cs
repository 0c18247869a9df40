/*
 * Option set StorageWrapper fills and passes to per-entity SQLite contexts.
 */
namespace WELVALIA.Core.Storage
{
	public class SqliteConfiguration
	{
		public bool initialize;
		public bool test;
		public bool prepareFile;
		public string directory;
		public string modelCacheKey;
	}
}
