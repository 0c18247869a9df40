/*
 * Reports license usage counts to the provisioning service as a Quartz job, but only while the
 * license is activated.
 */
using WELVALIA.Core.Thrift.Api;
using WELVALIA.Services.Interfaces.DTOs;
using WELVALIA.Services.Interfaces.Services;
using WELVALIA.Utilities.DateTimeExtensions;
using NLog;
using Quartz;
using System;

namespace WELVALIA.Core.WindowsService
{
    public class PushUsageToProvisioningJob : IJob
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Run the push otp usage export batch job.
        /// NOTE: This does NOT update the last run time.
        /// </summary>
        public void Execute(IJobExecutionContext context)
        {
            var provisioningServiceApi = NinjectKernel.Get<IProvisioningServiceApi>();
            var licensingService = NinjectKernel.Get<ILicensingService>();

            // When the license is not activated, the job sends nothing and logs nothing.
            if (licensingService.IsActivated())
            {
                try
                {
                    var usageInfo = licensingService.GetUsageInfo(true);
                    // AppUsers is sent as OtpUsers, and the timestamp is local time formatted by
                    // ToStatsTimestamp.
                    provisioningServiceApi.SendServerLicenseInfo(new ServerLicenseInfo()
                    {
                        ActiveUsers = usageInfo.ActiveUsers,
                        OtpUsers = usageInfo.AppUsers,
                        SmsUsers = usageInfo.SmsUsers,
                        Timestamp = DateTime.Now.ToStatsTimestamp()
                    });
                    // Reached only if the send did not throw, so a failed send also skips the
                    // license update. Errors are logged and not rethrown to Quartz.
                    licensingService.UpdateLicenseInfo();
                }
                catch (Exception e)
                {
                    Logger.ErrorException("Error while sending stats to provisioning", e);
                }
            }
        }
    }
}
