/*
 * Asks the statistics service to send its statistics on each run. A null service skips the send
 * through the null-conditional call, and any exception, including an InvalidCastException when the
 * service is not a StatisticsService, is logged and not rethrown.
 */
using WELVALIA.Core.Services;
using WELVALIA.Services.Interfaces.Services;
using NLog;
using Quartz;
using System.Threading.Tasks;

namespace WELVALIA.Core.WindowsService.Jobs
{

    class StatisticsSendJob : IJob
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public async Task Execute(IJobExecutionContext context)
        {
            try
            {
                var statisticsManager = NinjectKernel.Get<IStatisticsService>();
                //if statistics manager is null, statistics are disabled or not activated
                ((StatisticsService)statisticsManager)?.SendStatistics();
            }
            catch (System.Exception ex)
            {
                Logger.Error(ex, "Error while executing StatisticsSendJob");
            }
        }
    }
}
