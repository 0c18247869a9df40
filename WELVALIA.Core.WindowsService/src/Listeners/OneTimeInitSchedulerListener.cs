/*
 * Quartz scheduler listener that holds an injected storage provider and, when it is told the
 * scheduler is shutting down, asks that provider for the current storage and shuts down its user
 * storage. The provider is taken at construction and used only in SchedulerShuttingdown, so no
 * other callback touches storage state. The remaining interface methods exist only to satisfy
 * ISchedulerListener.
 */
using WELVALIA.Core.Storage;
using NLog;
using Quartz;
using System.Threading;
using System.Threading.Tasks;

namespace WELVALIA.Core.WindowsService.Listeners
{
    /// <summary>
    /// Scheduler listener that reacts to one event only: when the scheduler begins shutting down,
    /// it shuts down user storage. Every other callback does nothing.
    /// </summary>
    class OneTimeInitSchedulerListener : ISchedulerListener
    {
        /// <summary>
        /// One static NLog logger, named after this class, is shared by every listener instance.
        /// </summary>
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// The storage is fetched through Get() at the moment of use, not when the listener is
        /// constructed.
        /// </summary>
        private IStorageProvider _storageProvider;

        /// <summary>
        /// The provider is stored without a null check, so a null provider surfaces only when the
        /// shutting-down event arrives and Get() is called on it.
        /// </summary>
        public OneTimeInitSchedulerListener(IStorageProvider storageProvider)
        {
            _storageProvider = storageProvider;
        }

        /// <summary>
        /// This and the other empty async handlers return an already completed Task and ignore the
        /// cancellation token, so Quartz's notification is acknowledged at once with no work done.
        /// </summary>
        public async Task JobAdded(IJobDetail jobDetail, CancellationToken cancellationToken)
        {
            
        }

        public async Task JobDeleted(JobKey jobKey, CancellationToken cancellationToken)
        {
            
        }

        public async Task JobInterrupted(JobKey jobKey, CancellationToken cancellationToken)
        {

        }

        public async Task JobPaused(JobKey jobKey, CancellationToken cancellationToken)
        {
            
        }

        public async Task JobResumed(JobKey jobKey, CancellationToken cancellationToken)
        {
            
        }

        public async Task JobScheduled(ITrigger trigger, CancellationToken cancellationToken)
        {
            
        }

        public async Task JobsPaused(string jobGroup, CancellationToken cancellationToken)
        {
            
        }

        public async Task JobsResumed(string jobGroup, CancellationToken cancellationToken)
        {
            
        }

        public async Task JobUnscheduled(TriggerKey triggerKey, CancellationToken cancellationToken)
        {
            
        }

        public async Task SchedulerError(string msg, SchedulerException cause, CancellationToken cancellationToken)
        {
            
        }

        public async Task SchedulerInStandbyMode(CancellationToken cancellationToken)
        {
            
        }

        /// <summary>
        /// Kept empty: storage cleanup happens only in SchedulerShuttingdown.
        /// </summary>
        public async Task SchedulerShutdown(CancellationToken cancellationToken)
        {
            
        }

        /// <summary>
        /// Quartz calls this at the start of shutdown, before SchedulerShutdown. User storage is
        /// therefore stopped while the scheduler is still winding down.
        /// </summary>
        public async Task SchedulerShuttingdown(CancellationToken cancellationToken)
        {
            // Logged at Trace level, so it appears only when NLog is configured to write trace
            // messages for this logger.
            Logger.Trace("Stopping the one time initialization thread");
            // With no await in this method, Shutdown runs synchronously on Quartz's calling
            // thread, and any exception it throws is captured in the returned Task rather than
            // thrown directly to the scheduler.
            _storageProvider.Get().userStorage.Shutdown();
        }

        public async Task SchedulerStarted(CancellationToken cancellationToken)
        {
            
        }

        public async Task SchedulerStarting(CancellationToken cancellationToken)
        {
            
        }

        public async Task SchedulingDataCleared(CancellationToken cancellationToken)
        {
            
        }

        public async Task TriggerFinalized(ITrigger trigger, CancellationToken cancellationToken)
        {
            
        }

        public async Task TriggerPaused(TriggerKey triggerKey, CancellationToken cancellationToken)
        {
            
        }

        public async Task TriggerResumed(TriggerKey triggerKey, CancellationToken cancellationToken)
        {
            
        }

        public async Task TriggersPaused(string triggerGroup, CancellationToken cancellationToken)
        {
            
        }

        public async Task TriggersResumed(string triggerGroup, CancellationToken cancellationToken)
        {
            
        }
    }
}
