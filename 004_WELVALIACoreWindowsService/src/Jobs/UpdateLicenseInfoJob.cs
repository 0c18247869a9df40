using WELVALIA.Services.Interfaces.Services;
using NLog;
using Quartz;

namespace WELVALIA.Core.WindowsService.Jobs
{
    public class UpdateLicenseInfoJob : IJob
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public void Execute(IJobExecutionContext context)
        {
            var licenseService = NinjectKernel.Get<ILicensingService>();
            licenseService.GetLicenseStateDetail(true);
        }
    }
}
