using WELVALIA.Core.Settings;

namespace WELVALIA.Core.Settings
{
    public class ObfuscatedSettingStorage : ISettingsStorage
    {
        private static readonly string prefixToDisallowOldCores = "*";
        private readonly ISettingsStorage _underlyingStorage;

        public ObfuscatedSettingStorage(ISettingsStorage underlyingStorage)
        {
            _underlyingStorage = underlyingStorage;
        }
        public LoadResult Load(int? onlyDifferentVersionThan)
        {
            var underlyingResult = _underlyingStorage.Load(onlyDifferentVersionThan);
            // A cache hit carries no data, so it is handed back untouched.
            if (underlyingResult.UseCached)
                return underlyingResult;
            string obfuscatedText = underlyingResult.DataOrNull;
            // The marker is removed only when present, so stored text that lacks it is still
            // decoded.
            if (obfuscatedText.StartsWith(prefixToDisallowOldCores))
                obfuscatedText = obfuscatedText.Substring(prefixToDisallowOldCores.Length);
            return new LoadResult {DataOrNull = ObfuscatedStorage.Deobfuscate(obfuscatedText, ObfuscatedStorage.RawDataIsValidJson), LoadedVersion = underlyingResult.LoadedVersion};
        }

        public SaveResult Save(string value)
        {
            // The marker goes in front of the transformed text, matching the strip done in Load.
            return _underlyingStorage.Save(prefixToDisallowOldCores + ObfuscatedStorage.Obfuscate(value));
        }
    }
}
