/*
 * Ties the push provisioning thread to the scheduler's lifetime: the thread object is supplied
 * once through the constructor, and the listener's sole working callback stops its phone message
 * fetching. Starting is left to GetPushDataFromProvisioningJob, which calls StartGetPhoneMessages
 * on every run, while stopping happens here when shutdown begins. The remaining methods exist only
 * to satisfy ISchedulerListener.
 */
using WELVALIA.Core.Push;
using NLog;
using Quartz;
using System.Threading;
using System.Threading.Tasks;

namespace WELVALIA.Core.WindowsService.Listeners
{
    /// <summary>
    /// Scheduler listener that reacts to one event only: when the scheduler begins shutting down,
    /// it stops fetching phone messages. Every other callback does nothing.
    /// </summary>
    class PushProvSchedulerListener : ISchedulerListener
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Set only by the constructor and read only in SchedulerShuttingdown; the constructor does
        /// not check for null, so a null thread would fail only when shutdown begins.
        /// </summary>
        private IPushProvisioningServiceThread _pushProvThread;

        public PushProvSchedulerListener(IPushProvisioningServiceThread pushProvThread)
        {
            _pushProvThread = pushProvThread;
        }

        /// <summary>
        /// Being async with no await, each empty handler returns an already completed task, so the
        /// scheduler is not held up by it.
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

        /// <summary>
        /// Scheduler errors are ignored here, so they neither stop fetching nor get logged by this
        /// listener.
        /// </summary>
        public async Task SchedulerError(string msg, SchedulerException cause, CancellationToken cancellationToken)
        {

        }

        /// <summary>
        /// Entering standby does not stop fetching; only the start of shutdown does.
        /// </summary>
        public async Task SchedulerInStandbyMode(CancellationToken cancellationToken)
        {

        }

        public async Task SchedulerShutdown(CancellationToken cancellationToken)
        {
            
        }

        /// <summary>
        /// This is the counterpart of StartGetPhoneMessages, which GetPushDataFromProvisioningJob
        /// calls on every run. It fires at the start of scheduler shutdown, before
        /// SchedulerShutdown.
        /// </summary>
        public async Task SchedulerShuttingdown(CancellationToken cancellationToken)
        {
            Logger.Trace("Stopping the push provisioning thread");
            // Neither a try/catch nor a null check guards this call, so an exception from
            // StopGetPhoneMessages leaves this method as a faulted task.
            _pushProvThread.StopGetPhoneMessages();   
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

        /// <summary>
        /// Finalized triggers are ignored as well, so fetching continues after any single job's
        /// trigger ends.
        /// </summary>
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
