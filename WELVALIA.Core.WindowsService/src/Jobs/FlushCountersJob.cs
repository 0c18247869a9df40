/*
 * Quartz job that resolves ICounters and calls FlushToSettings. The trace lines before and after
 * the call mean that a missing end line marks a failed flush. Exceptions from resolution or
 * flushing are logged and not passed to the scheduler.
 */
using System;
using WELVALIA.Core.Statistics;
using NLog;
using Quartz;
using System.Threading.Tasks;

namespace WELVALIA.Core.WindowsService.Jobs
{
    public class FlushCountersJob : IJob
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public async Task Execute(IJobExecutionContext context)
        {
            Logger.Trace("FlushCountersJob");
            try
            {
                var counters = NinjectKernel.Get<ICounters>();

                Logger.Trace("FlushCountersJob - begin");
                counters.FlushToSettings();
                Logger.Trace("FlushCountersJob - end");
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Error while flushing counters.");
            }
        }
    }
}
