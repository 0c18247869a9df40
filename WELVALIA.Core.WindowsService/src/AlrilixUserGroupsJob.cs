/*
 * Keeps three Active Directory groups in step with each user's enabled credentials, as a Quartz
 * job. Execute first locates the mobile application, SMS and hard token groups one at a time
 * through the shared DomainHelper. If any lookup throws, it logs and returns before any membership
 * changes. It then walks the users supplied by IUserStorage.WithAlrilixUsers, adding or removing
 * each AD username per group. It tallies the additions in a UsageInfo and logs them at the end.
 */
using WELVALIA.Core.Users;
using WELVALIA.Services.Interfaces.DTOs;
using WELVALIA.Utilities.Network;
using NLog;
using Quartz;
using System;

namespace WELVALIA.Core.WindowsService
{
    public class AlrilixUserGroupsJob : IJob
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Shared by all three group objects and also the source of their container context.
        /// GetWelvaliaContainerContext is called again for each group rather than reused.
        /// </summary>
        private readonly DomainHelper _domainHelper = new DomainHelper();

        public void Execute(IJobExecutionContext context)
        {
            Logger.Trace("Adding ALRILIX users to relevant Active Directory groups...");

            // Left unassigned here. Each is set inside its own try and every catch returns, so all
            // three hold located groups once the user loop starts.
            AlrilixAdGroup hardTokenUsers;
            AlrilixAdGroup appUsers;
            AlrilixAdGroup smsUsers;

            // Lookups run in the order application, SMS, hard token. The first one that throws
            // ends the job, so later groups are never tried.
            try
            {
                appUsers = new AlrilixAdGroup(_domainHelper, "ALRILIX Mobile Application Users", _domainHelper.GetWelvaliaContainerContext());
                Logger.Trace("Located {0} group", appUsers.Name);
            }
            catch (Exception e)
            {
                Logger.ErrorException("Exception trying to locate ALRILIX Mobile Application group", e);
                return;
            }

            try
            {
                smsUsers = new AlrilixAdGroup(_domainHelper, "ALRILIX SMS Users", _domainHelper.GetWelvaliaContainerContext() );
                Logger.Trace("Located {0} group", smsUsers.Name);
            }
            catch (Exception e)
            {
                Logger.ErrorException("Exception trying to locate ALRILIX SMS group", e);
                return;
            }

            try
            {
                hardTokenUsers = new AlrilixAdGroup(_domainHelper, "ALRILIX Hard Token Users", _domainHelper.GetWelvaliaContainerContext());
                Logger.Trace("Located {0} group", hardTokenUsers.Name);

            }
            catch (Exception e)
            {
                Logger.ErrorException("Exception trying to locate ALRILIX Hard Token group", e);
                return;
            }


            Logger.Debug("Groups located: {0}, {1}, {2}", appUsers.Name, smsUsers.Name, hardTokenUsers.Name);
            

            // Counters rise only when a user is added to a group, never on removal.
            var usageInfo = new UsageInfo();

            //Iterate over our users
            var users = NinjectKernel.Get<IUserStorage>();
            Logger.Trace("Looping through AD users to determine appropriate group membership.");

            // The callback runs once per user. usageInfo is also passed as the last argument of
            // WithAlrilixUsers.
            users.WithAlrilixUsers((user, actionContext) =>
                                        {
                                            // ----------------------
                                            //  Hard Tokens 

                                            if (user.EnabledCredentials.HardTokens)
                                            {
                                                Logger.Trace("Hard Token User found, adding to group.");
                                                hardTokenUsers.AddUser(user.AD.Username);
                                                usageInfo.HardTokenUsers++;
                                            }
                                            else if (!user.EnabledCredentials.HardTokens)
                                            {
                                                Logger.Trace("Removing user from Hard Token OTP group.");
                                                // This condition is the negation of the first, so
                                                // every user without hard tokens is removed here.
                                                hardTokenUsers.RemoveUser(user.AD.Username);
                                            }
                            
                                            // ----------------------
                                            //  Mobile Grid App Tokens and Soft Tokens with Push

                                            if (user.EnabledCredentials.SoftTokens || user.EnabledCredentials.SoftTokensPush)
                                            {
                                                Logger.Trace("App User found, adding to group.");
                                                appUsers.AddUser(user.AD.Username);
                                                usageInfo.AppUsers++;
                                            }
                                            else if (user.EnabledCredentials.SmsOtps)
                                            {
                                                // Reached only when neither soft token flag is set.
                                                // A user with SMS plus any soft token goes to the
                                                // application group and counts in AppUsers only, so
                                                // each user raises at most one of AppUsers and
                                                // SmsUsers.
                                                Logger.Trace("SMS User found, adding to group.");
                                                smsUsers.AddUser(user.AD.Username);
                                                usageInfo.SmsUsers++;
                                            }

                                            // Same condition under which the application add was
                                            // skipped, so that group ends up holding just the
                                            // users with SoftTokens or SoftTokensPush.
                                            if (!user.EnabledCredentials.SoftTokens && ! user.EnabledCredentials.SoftTokensPush)
                                            {
                                                Logger.Trace("Removing user from Mobile Application OTP group.");
                                                appUsers.RemoveUser(user.AD.Username);
                                            }
                        

                                            // NOTE: For now this only handles the the specific use case 
                                            //       where you are SMS ONLY (either globally or
                                            //       locally.  Thus, if you have SMS enabled and any 
                                            //       Soft Tokens that are enabled (including SoftTokenPush) 
                                            //       you are considered "SMS - OTP - SoftToken" and 
                                            //       you should not be in the "SMS OTP" group. This logic
                                            //       will need to be improved if/when we want to track
                                            //       other possible combinations (Hard Tokens, SMS and 
                                            //       Soft Tokens).
                                            if (!user.EnabledCredentials.SmsOtps ||
                                                (user.EnabledCredentials.SmsOtps && (user.EnabledCredentials.SoftTokens || 
                                                                                     user.EnabledCredentials.SoftTokensPush)))
                                            {
                                                // Example: SmsOtps with SoftTokensPush is added to
                                                // the application group and removed here. SmsOtps
                                                // alone is added to SMS and kept. Neither flag is
                                                // removed from both groups.
                                                Logger.Trace("Removing user from SMS OTP group.");
                                                smsUsers.RemoveUser(user.AD.Username);
                                            }
                                        }, usageInfo);
            
            // These totals cover only users added during this run.
            Logger.Trace("Number of users enabled for SMS OTPS: {0}", usageInfo.SmsUsers);
            Logger.Trace("Number of users enabled for Mobile App OTPS: {0}", usageInfo.AppUsers);
            Logger.Trace("Number of users enabled for Hard Token OTPS: {0}", usageInfo.HardTokenUsers);
        }
    }
}
