/*
 * Loads settings text, optionally only when the stored version differs from the given one, and
 * saves text. Both operations report a version, and the load result can indicate using a cached
 * copy.
 */
namespace WELVALIA.Core.Settings
{
    public interface ISettingsStorage
    {
        LoadResult Load(int? onlyDifferentVersionThan);
        SaveResult Save(string value);
    }

    public struct LoadResult
    {
        public bool UseCached;
        public string DataOrNull;
        public int? LoadedVersion;
    }

    public struct SaveResult
    {
        public int? LoadedVersion;
    }
}
