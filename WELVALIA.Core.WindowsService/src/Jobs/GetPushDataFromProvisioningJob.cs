/*
 * Quartz job that pings the push provisioning API through the resolved
 * IPushProvisioningServiceThread, logs whether the ping succeeded, and then starts fetching phone
 * messages. The fetch starts whatever the ping result is; exceptions are logged and swallowed.
 */
using WELVALIA.Core.Push;
using NLog;
using Quartz;
using System.Threading.Tasks;

namespace WELVALIA.Core.WindowsService.Jobs
{
    public class GetPushDataFromProvisioningJob : IJob
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public async Task Execute(IJobExecutionContext context)
        {
            try
            {
                var pushProv = NinjectKernel.Get<IPushProvisioningServiceThread>();

                var success = pushProv.PushProvApi.Ping();
                Logger.Trace("Push Provisioning ping: {0}", success ? "success" : "failed");

                pushProv.StartGetPhoneMessages();
            }
            catch (System.Exception ex)
            {
                Logger.Error(ex, "Error while getting push data from Provisioning");
            }
        }
    }
}
