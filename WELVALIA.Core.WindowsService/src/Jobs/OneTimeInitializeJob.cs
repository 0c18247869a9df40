/*
 * Quartz job that runs upgrade steps meant to take effect once per installation, then reports
 * server info to provisioning. Each upgrade step is guarded by a flag in the alrilixUpgradeFlags
 * core-settings section and writes that flag only after its work completes, so a step that throws
 * is retried on the next run. The upgrade steps have no exception handling, so a failure there
 * ends the job before the later steps run.
 */
using WELVALIA.Core.SettingsAccess;
using WELVALIA.Core.Storage;
using WELVALIA.Core.Users;
using WELVALIA.Services.Interfaces.Services;
using NLog;
using Quartz;
using System.Threading.Tasks;

namespace WELVALIA.Core.WindowsService.Jobs
{
    public class OneTimeInitializeJob : IJob
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public async Task Execute(IJobExecutionContext context)
        {
            var storageProvider = NinjectKernel.Get<IStorageProvider>();

            // upgradeFlagInternalPhoneNumber
            var phoneNumberFlag = storageProvider.Get().settingsProvider.GetCoreSetting("alrilixUpgradeFlags", "upgradeFlagInternalPhoneNumber");
            // A missing flag or any value other than "2" runs the step. Only users with an empty
            // internal number are parsed and saved, so a rerun leaves numbers that are already set
            // alone.
            if (phoneNumberFlag == null || !phoneNumberFlag.Equals("2"))
            {
                Logger.Trace("Initializing internal phone numbers...");
                var storage = storageProvider.Get();
                int count = 0;
                storage.userStorage.WithUsers(true, (user) =>
                {
                    // update phone internal phone number on all users
                    if (string.IsNullOrEmpty(user.InternalPhoneNumber))
                    {
                        user.InternalPhoneNumber = PhoneNumberParser.Parse(user.PhoneNumber);
                        storage.userStorage.SaveUser(user);
                        count++;
                    }
                }, null);

                Logger.Trace("Number of user internal phone numbers updated: {0}", count);
                storageProvider.Get().settingsProvider.SetCoreSetting("alrilixUpgradeFlags", "upgradeFlagInternalPhoneNumber", "2");
            }

            // upgradeFlagHashingPassword
            var hashingFlag = storageProvider.Get().settingsProvider.GetCoreSetting("alrilixUpgradeFlags", "upgradeFlagHashingPassword");
            // Same pattern with the value "1"; the logged count is whatever
            // HashAllApiConsumersPlainPasswords returns.
            if (hashingFlag == null || !hashingFlag.Equals("1"))
            {
                Logger.Trace("Going to hash stored ApiConsumers passwords...");
                var apiAccess = new ApiSettingsAccess(storageProvider.Get().settingsProvider);
                int count = apiAccess.HashAllApiConsumersPlainPasswords();

                Logger.Trace("Number of ApiConsumers passwords hashed: {0}", count);
                storageProvider.Get().settingsProvider.SetCoreSetting("alrilixUpgradeFlags", "upgradeFlagHashingPassword", "1");
            }

            //write server info to provisioning for server registration, if the ALRILIX is active
            var licensingService = NinjectKernel.Get<ILicensingService>();
            // Server info is sent only when the license is activated; a send failure is logged and
            // does not fail the job.
            if (licensingService.IsActivatedInternal(false))
            {
                IProvisioningServiceApi provisioningApi = NinjectKernel.Get<IProvisioningServiceApi>();
                try
                {
                    provisioningApi.SendServerInfo();
                }
                catch (System.Exception ex)
                {
                    Logger.Error(ex, "Error while sending server info to provisioning");
                }
            }
        }
    }
}
