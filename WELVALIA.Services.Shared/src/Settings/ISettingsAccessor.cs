namespace WELVALIA.Services.Shared.Settings
{
    /// <summary>
    /// Plain string access to settings by component scope and key; a missing setting reads as
    /// null.
    /// </summary>
    public interface ISettingsAccessor
    {
        string Get(string component, string key);

        void Set(string component, string key, string value);
    }
}
