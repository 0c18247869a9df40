using WELVALIA.Services.Interfaces.DTOs;
using WELVALIA.Services.Interfaces.Services;
using NLog;
using Quartz;
using System;



namespace WELVALIA.Core.WindowsService
{
    /// <summary>
    /// Runs once per service start until the upgrade flag is stored as "1"; a run cut short by
    /// shutdown leaves the flag unset so the next run resumes.
    /// </summary>
    public class OneTimeInitializeJob : IJob
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Initialize the internal phone numbers of the alrilix users once.
        /// NOTE: This does NOT update the last run time.
        /// </summary>
        public void Execute(IJobExecutionContext context)
        {
            var settingsService = NinjectKernel.Get<ISettingsService>();
            var upgradeFlag = settingsService.GetSetting("alrilixUpgradeFlags",
                "upgradeFlagInternalPhoneNumber");

            // A missing setting, a null value or anything other than "1" all count as not yet
            // done.
            if (upgradeFlag == null || upgradeFlag.Value == null || !upgradeFlag.Value.Equals("1"))
            {
                Logger.Trace("Initializing internal phone numbers...");
                var users = NinjectKernel.Get<IUserStorage>();
                var count = 0;
             
                // The return value reports an early exit, which is what decides whether the flag
                // is written below.
                var shouldExitEarly = users.WithAlrilixUsers(
                        (user, actionContext) =>
                        {
                            // Only users without an internal number are touched, so a resumed run
                            // skips users already saved.
                            if (String.IsNullOrEmpty(user.InternalPhoneNumber))
                            {
                                user.InitializePushNotificationPhoneNumber();
                                users.SaveUser(user);
                                count++;
                            }

                            
                        }, 
                        count);
                // The lambda increments its own captured count, so this reflects the users saved.
                Logger.Trace("Number of user internal phone numbers updated: {0}", count);

                // Only set this flag if we're done with the job.
                // If we get a request to shut down the service, don't set the flag, we'll want to resume later.
                if (!shouldExitEarly)
                {
                    settingsService.SetSetting("alrilixUpgradeFlags", "upgradeFlagInternalPhoneNumber", "1");
                }
            }
        }
    }
}
