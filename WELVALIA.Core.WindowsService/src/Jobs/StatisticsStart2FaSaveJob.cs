/*
 * Quartz job that passes the resolved IStatisticsService and the storage's settings provider to
 * Statistics2FaCounterHelper.SaveAndFlush, with begin and end trace lines around the call.
 * Exceptions from resolution or saving are logged and swallowed, so a failed run leaves the end
 * line unwritten and the scheduler unaware of the failure.
 */
using WELVALIA.Core.Services;
using WELVALIA.Core.Statistics;
using WELVALIA.Core.Storage;
using WELVALIA.Services.Interfaces.Services;
using NLog;
using Quartz;
using System.Threading.Tasks;

namespace WELVALIA.Core.WindowsService.Jobs
{

    class StatisticsStart2FaSaveJob : IJob
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public async Task Execute(IJobExecutionContext context)
        {
            try
            {
                Logger.Trace("Statistics2FASaveJob - begin");

                var statisticsManager = NinjectKernel.Get<IStatisticsService>();

                var storageProvider = NinjectKernel.Get<IStorageProvider>();

                Statistics2FaCounterHelper.SaveAndFlush(statisticsManager, storageProvider.Get().settingsProvider);

                Logger.Trace("Statistics2FASaveJob - end");
            }
            catch (System.Exception ex)
            {
                Logger.Error(ex, "Error while executing StatisticsStart2FaSaveJob");
            }
        }
    }
}
