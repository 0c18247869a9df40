using WELVALIA.Core.Storage;
using NLog;
using Quartz;

namespace WELVALIA.Core.WindowsService.Listeners
{
    /// <summary>
    /// Scheduler listener that reacts to one event only: when the scheduler begins shutting down,
    /// it shuts down user storage. Every other callback does nothing.
    /// </summary>
    class OneTimeInitSchedulerListener : ISchedulerListener
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// The storage is fetched through Get() at the moment of use, not when the listener is
        /// constructed.
        /// </summary>
        private IStorageProvider _storageProvider;

        public OneTimeInitSchedulerListener(IStorageProvider storageProvider)
        {
            _storageProvider = storageProvider;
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
        /// Quartz calls this at the start of shutdown, before SchedulerShutdown. User storage is
        /// therefore stopped while the scheduler is still winding down.
        /// </summary>
        public void SchedulerShuttingdown()
        {
            Logger.Trace("Stopping the one time initialization thread");
            _storageProvider.Get().userStorage.Shutdown();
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
