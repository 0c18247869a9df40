using NLog;
using Quartz;
using System;



namespace WELVALIA.Core.WindowsService
{
    /// <summary>
    /// Failures are logged and swallowed so a bad connection does not fault the scheduler.
    /// </summary>
    public class GetPushDataFromProvisioningJob : IJob
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        
        /// <summary>
        /// Start retrieving the push data from the Provisioning Server.
        /// NOTE: This does NOT update the last run time.
        /// </summary>
        public void Execute(IJobExecutionContext context)
        {         
            try
            {
                var pushProv = NinjectKernel.Get<Core.Push.IPushProvisioningServiceThread>();

                // Test out the ability to connect to the Provisioning Server.
                var ret = pushProv.PushProvApi.Ping();
                // A failed ping is only logged; the fetch thread is started regardless.
                Logger.Trace("Push Provisioning ping: {0}", ret ? "success" : "failed");

                // Invoke thread that handles the retrieval of Push OTP data from the Provisioning Server
                pushProv.StartGetPhoneMessages();
            }
            catch (Exception e)
            {
                Logger.ErrorException("Error while getting push data from Provisioning", e);
            }
        }
    }
}
