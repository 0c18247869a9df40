namespace WELVALIA.Core.Settings
{
    /// <summary>
    /// Keeps the settings text in memory. It starts as an empty string, so Load before any Save
    /// returns "".
    /// </summary>
    public class InMemorySettingsStorage : ISettingsStorage
    {
        private string _data = "";
        private readonly object _dataLock = new object();

        public string Load()
        {
            lock (_dataLock)
            {
                return _data;
            }            
        }

        public void Save(string value)
        {
            lock (_dataLock)
            {
                _data = value;    
            }            
        }
    }
}
