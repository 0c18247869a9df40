/*
 * Quartz job that walks the users from storage and adds or removes each one in the hard-token,
 * FIDO, app and SMS groups according to their enabled credentials, tallying per-group counts in a
 * UsageInfo. Storage is resolved through NinjectKernel on every run.
 */
using WELVALIA.Core.AlrilixGroups;
using WELVALIA.Core.Storage;
using WELVALIA.Services.Interfaces.DTOs;
using NLog;
using Quartz;
using System.Threading.Tasks;

namespace WELVALIA.Core.WindowsService.Jobs
{
    /// <summary>
    /// On every run, this sets each user's membership in the ALRILIX groups to match the credentials
    /// they have enabled. Users are added or removed each time, so membership follows credential
    /// changes. The counts are only logged.
    /// </summary>
    public class AlrilixUserGroupsJob : IJob
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public async Task Execute(IJobExecutionContext context)
        {
            Logger.Trace("Adding ALRILIX users to relevant Active Directory groups...");

            UsageInfo usageInfo = new UsageInfo();

            var storageProvider = NinjectKernel.Get<IStorageProvider>();
            var storage = storageProvider.Get();
            Logger.Trace("Looping through users to determine appropriate group membership.");
            // WithUsers is called with true and a null last argument; the callback runs once for
            // each user it yields.
            storage.userStorage.WithUsers(true, (user) =>
            {
                // Hard tokens and FIDO are independent: on every run each user is either added to
                // or removed from each of these two groups.
                if (user.EnabledCredentials.HardTokens)
                {
                    Logger.Trace("Hard Token User found, adding to group.");
                    storage.alrilixGroups.AddUser(user.Realm, user.AD.Username, AlrilixGroup.HARD_TOKEN_USERS);
                    usageInfo.HardTokenUsers++;
                }
                else if (!user.EnabledCredentials.HardTokens)
                {
                    Logger.Trace("Removing user from Hard Token OTP group.");
                    storage.alrilixGroups.RemoveUser(user.Realm, user.AD.Username, AlrilixGroup.HARD_TOKEN_USERS);
                }

                if (user.EnabledCredentials.FIDO)
                {
                    Logger.Trace("FIDO User found, adding to group.");
                    storage.alrilixGroups.AddUser(user.Realm, user.AD.Username, AlrilixGroup.FIDO_USERS);
                    usageInfo.FIDOUsers++;
                }
                else if (!user.EnabledCredentials.FIDO)
                {
                    Logger.Trace("Removing user from FIDO group.");
                    storage.alrilixGroups.RemoveUser(user.Realm, user.AD.Username, AlrilixGroup.FIDO_USERS);
                }

                // App and SMS are exclusive and the app takes precedence: a user with both is
                // added to APP_USERS only, so the SMS count includes only users who have SMS but
                // no app credential.
                if (user.EnabledCredentials.SomeOfMobileApp)
                {
                    Logger.Trace("App User found, adding to group.");
                    storage.alrilixGroups.AddUser(user.Realm, user.AD.Username, AlrilixGroup.APP_USERS);
                    usageInfo.AppUsers++;
                }
                else if (user.EnabledCredentials.SmsOtps)
                {
                    Logger.Trace("SMS User found, adding to group.");
                    storage.alrilixGroups.AddUser(user.Realm, user.AD.Username, AlrilixGroup.SMS_USERS);
                    usageInfo.SmsUsers++;
                }

                if (!user.EnabledCredentials.SomeOfMobileApp)
                {
                    Logger.Trace("Removing user from Mobile Application OTP group.");
                    storage.alrilixGroups.RemoveUser(user.Realm, user.AD.Username, AlrilixGroup.APP_USERS);
                }

                // Removes the user from SMS_USERS unless they are in the SMS-only case. Example:
                // SomeOfMobileApp true and SmsOtps true gives an add to APP_USERS, no APP removal
                // and a removal from SMS_USERS; SomeOfMobileApp false and SmsOtps true gives an
                // add to SMS_USERS, a removal from APP_USERS and no SMS removal.
                if (!user.EnabledCredentials.SmsOtps || (user.EnabledCredentials.SmsOtps && user.EnabledCredentials.SomeOfMobileApp))
                {
                    Logger.Trace("Removing user from SMS OTP group.");
                    storage.alrilixGroups.RemoveUser(user.Realm, user.AD.Username, AlrilixGroup.SMS_USERS);
                }
            }, null);

            // These counts cover only the users added in this run; removals are not counted.
            Logger.Trace("Number of users enabled for SMS OTPS: {0}", usageInfo.SmsUsers);
            Logger.Trace("Number of users enabled for Mobile App OTPS: {0}", usageInfo.AppUsers);
            Logger.Trace("Number of users enabled for Hard Token OTPS: {0}", usageInfo.HardTokenUsers);
            Logger.Trace("Number of users enabled for FIDO: {0}", usageInfo.FIDOUsers);
        }
    }
}
