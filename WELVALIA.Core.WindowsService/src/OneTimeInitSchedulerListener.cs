/*
 * Listens to Quartz scheduler events and acts only when the scheduler begins shutting down,
 * setting StopAlrilixUsersTask on the IUserStorage given at construction. Every other
 * ISchedulerListener callback has an empty body. Adding, pausing, resuming or unscheduling jobs
 * and triggers therefore has no effect here.
 */
using NLog;
using Quartz;


namespace WELVALIA.Core.WindowsService
{
    internal class OneTimeInitSchedulerListener : ISchedulerListener
    {
        /// <summary>
        /// NLog logger
        /// </summary>
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        
        /// <summary>
        /// Held from construction and never replaced, so the shutdown flag is written on this
        /// instance rather than on one resolved later.
        /// </summary>
        private IUserStorage _userStorage;
        public OneTimeInitSchedulerListener(IUserStorage userStorage)
        {
            _userStorage = userStorage;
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
            Logger.Trace("Stopping the one time initialization thread");
            // Only raises the flag and returns; nothing here waits for it to be seen.
            // OneTimeInitializeJob stores its completion setting only when WithAlrilixUsers
            // reports no early exit.
            _userStorage.StopAlrilixUsersTask = true;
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
