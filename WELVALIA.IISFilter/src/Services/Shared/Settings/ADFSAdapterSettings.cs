/*
 * Reads and writes the per-machine AD FS adapter settings as one JSON-serialized dictionary kept
 * under a single key in the ADFSAdapter scope of the settings service. Nothing is cached: every
 * read of MachinesSettingsList or Count asks the service again and deserializes a new dictionary.
 * SetMachinesSettings replaces the whole stored dictionary in one write. To change one machine, a
 * caller must read the set, edit it and pass the full dictionary back.
 */
using System.Collections.Generic;
using System.Linq;
using WELVALIA.Services.Interfaces;
using WELVALIA.Services.Interfaces.Services;
using WELVALIA.Services.Interfaces.StringEnums;
using WELVALIA.Utilities.Collections;
using Newtonsoft.Json;
using NLog;

namespace WELVALIA.Services.Shared.Settings
{
    public class ADFSAdapterSettings
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        private static readonly string Scope = ComponentType.ADFSAdapter.GetStringValue();
        private readonly ISettingsService _settingsService;

        private const string MachinesKey = "adfs_adapter_machines";

        public ADFSAdapterSettings(ISettingsService settingsService)
        {
            _settingsService = settingsService;
        }

        public IList<ADFSAdapterMachineSettings> MachinesSettingsList
        {
            // Returns a new list sorted by machine name. Changes to the list or its items are not
            // stored until a dictionary is passed to SetMachinesSettings.
            get { return InternalMachinesSettings.Values.OrderBy(T => T.MachineName).ToList(); }
        }

        public int Count
        {
            get { return InternalMachinesSettings.Count; }
        }

        private Dictionary<string, ADFSAdapterMachineSettings> InternalMachinesSettings
        {
            get
            {
                var option = GetSetting(MachinesKey);

                if (option.HasValue)
                {
                    return JsonConvert.DeserializeObject<Dictionary<string, ADFSAdapterMachineSettings>>(option.Value);
                }
                // When the key is missing, an empty dictionary is returned, so Count reads 0 and
                // the list is empty rather than an error being raised.
                Logger.Trace("No AD FS adapter machine settings found - creating empty dictionary.");
                return new Dictionary<string, ADFSAdapterMachineSettings>();
            }
        }

        public void SetMachinesSettings(Dictionary<string, ADFSAdapterMachineSettings> machinesSettings)
        {
            Logger.Trace("Saving AD FS adapter settings for all machines.");
            // The dictionary keys are serialized along with the values, so whatever keys the
            // caller uses are the ones read back later.
            var data = JsonConvert.SerializeObject(machinesSettings);
            SetSetting(MachinesKey, data);
        }

        private Option<string> GetSetting(string key)
        {
            return Option.Create(_settingsService.GetSetting(Scope, key)).Map(x => x.Value);
        }

        private void SetSetting(string key, string value)
        {
            _settingsService.SetSetting(Scope, key, value);
        }
    }
}
