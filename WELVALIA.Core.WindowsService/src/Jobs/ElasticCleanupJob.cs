/*
 * Quartz job that asks the resolved IReportEvents to delete old event reports. A null resolution
 * skips the call, and exceptions from resolution or cleanup are logged and do not reach the
 * scheduler.
 */
using WELVALIA.Core.Reporting;
using NLog;
using Quartz;
using System.Threading.Tasks;
using System;

namespace WELVALIA.Core.WindowsService.Jobs
{
    class ElasticCleanupJob : IJob
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public async Task Execute(IJobExecutionContext context)
        {
            try
            {
                var reporting = NinjectKernel.Get<IReportEvents>();
                if (reporting != null)
                {
                    reporting.CleanOldEventReports();
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Error while executing ElasticCleanupJob");
            }
        }
    }
}
