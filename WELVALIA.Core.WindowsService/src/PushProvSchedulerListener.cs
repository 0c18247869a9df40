/*
 * Listens to Quartz scheduler events and acts only when the scheduler begins shutting down,
 * calling StopGetPhoneMessages on the push provisioning thread given at construction. That call is
 * the counterpart of StartGetPhoneMessages, which GetPushDataFromProvisioningJob calls on each
 * run. All other ISchedulerListener callbacks are empty.
 */
using WELVALIA.Core.Push;
using NLog;
using Quartz;

namespace WELVALIA.Core.WindowsService
{
    internal class PushProvSchedulerListener : ISchedulerListener
    {
        /// <summary>
        /// NLog logger
        /// </summary>
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Kept from construction, so shutdown stops this instance. It affects the job's retrieval
        /// only if this is the same object the job resolves from NinjectKernel.
        /// </summary>
        private IPushProvisioningServiceThread _pushProvThread;
        public PushProvSchedulerListener(IPushProvisioningServiceThread pushProvThread)
        {
            _pushProvThread = pushProvThread;
        }
        
        public void JobAdded(IJobDetail jobDetail)
        {
            
        }

        public void JobDeleted(JobKey jobKey)
        {
            
        }

        public void JobPaused(JobKey jobKey)
        {
            
        }

        public void JobResumed(JobKey jobKey)
        {
            
        }

        public void JobScheduled(ITrigger trigger)
        {
            
        }

        public void JobsPaused(string jobGroup)
        {
            
        }

        public void JobsResumed(string jobGroup)
        {
            
        }

        public void JobUnscheduled(TriggerKey triggerKey)
        {
            
        }

        public void SchedulerError(string msg, SchedulerException cause)
        {
            
        }

        public void SchedulerInStandbyMode()
        {
            
        }

        public void SchedulerShutdown()
        {
            
        }

        public void SchedulerShuttingdown()
        {
            Logger.Trace("Stopping the push provisioning thread");
            // Quartz raises SchedulerShuttingdown before SchedulerShutdown, so the stop request is
            // made while shutdown is still in progress.
            _pushProvThread.StopGetPhoneMessages();
        }

        public void SchedulerStarted()
        {
            
        }

        public void SchedulingDataCleared()
        {
            
        }

        public void TriggerFinalized(ITrigger trigger)
        {
            
        }

        public void TriggerPaused(TriggerKey triggerKey)
        {
            
        }

        public void TriggerResumed(TriggerKey triggerKey)
        {
            
        }

        public void TriggersPaused(string triggerGroup)
        {
            
        }

        public void TriggersResumed(string triggerGroup)
        {
            
        }
    }
}
