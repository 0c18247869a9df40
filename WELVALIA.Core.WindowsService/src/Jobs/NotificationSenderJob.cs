/*
 * Quartz job that resolves INotificationManager and calls SendOldNotifications(false). It has no
 * exception handling, so failures reach Quartz as a faulted task.
 */
using WELVALIA.Core.Notifications;
using NLog;
using Quartz;
using System.Threading.Tasks;

namespace WELVALIA.Core.WindowsService.Jobs
{
    public class NotificationSenderJob : IJob
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public async Task Execute(IJobExecutionContext context)
        {
            var notificationManager = NinjectKernel.Get<INotificationManager>();
            notificationManager.SendOldNotifications(false);
        }
    }
}
