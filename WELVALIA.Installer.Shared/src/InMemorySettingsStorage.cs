/*
 * Holds the settings as one string under a lock: Save replaces it, and Load returns it while
 * ignoring the version argument.
 */
using WELVALIA.Core.Settings;

namespace WELVALIA.Installer.Shared
{
	class InMemorySettingsStorage : ISettingsStorage
	{
		private string _data = "";
		private readonly object _dataLock = new object();

		public LoadResult Load(int? onlyDifferentVersionThan = null)
		{
			LoadResult res;
			lock (_dataLock)
			{
				res = new LoadResult { DataOrNull = _data };
			}
			return res;
		}

		public SaveResult Save(string value)
		{
			lock (_dataLock)
			{
				_data = value;
			}
			return new SaveResult();
		}
	}
}
