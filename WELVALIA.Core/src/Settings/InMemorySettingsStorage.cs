/*
 * Holds the settings text in a field that starts as an empty string. Load ignores its version
 * argument, Save replaces the text, and both run under one lock.
 */
namespace WELVALIA.Core.Settings
{
    public class InMemorySettingsStorage : ISettingsStorage
    {
        private string _data = "";
        private readonly object _dataLock = new object();

        public LoadResult Load(int? onlyDifferentVersionThan = null)
        {
            lock (_dataLock)
            {
                return new LoadResult { DataOrNull = _data };
            }            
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
