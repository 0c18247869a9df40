using WELVALIA.Core.Push;
using NLog;
using Quartz;

namespace WELVALIA.Core.WindowsService.Listeners
{
    /// <summary>
    /// Scheduler listener that reacts to one event only: when the scheduler begins shutting down,
    /// it stops fetching phone messages. Every other callback does nothing.
    /// </summary>
    class PushProvSchedulerListener : ISchedulerListener
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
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

        /// <summary>
        /// This is the counterpart of StartGetPhoneMessages, which GetPushDataFromProvisioningJob
        /// calls on every run. It fires at the start of scheduler shutdown, before
        /// SchedulerShutdown.
        /// </summary>
        public void SchedulerShuttingdown()
        {
            Logger.Trace("Stopping the push provisioning thread");
            _pushProvThread.StopGetPhoneMessages();   
        }

        public void SchedulerStarted()
        {
            
        }

        public void SchedulerStarting()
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
