/*
 * Sends installer events to a statistics service in the background, so the caller never waits on
 * the send or sees its failures. Callers either use the lazily created singleton, whose private
 * constructor builds its own statistics service over in-memory settings and credentials, or pass
 * their own service to the static method. Both paths start a task that logs and swallows any
 * exception raised while sending.
 */
namespace WELVALIA.Installer.Shared.Events
{
    using System;
    using System.Threading.Tasks;

    using WELVALIA.Core;
    using WELVALIA.Core.Services;
    using WELVALIA.Core.Settings;
    using WELVALIA.Core.Thrift;
    using WELVALIA.Services.Interfaces.Services;

    using NLog;

    public class InstallerEventDispatcher
	{
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private static InstallerEventDispatcher _instance;

        private readonly IStatisticsService _statisticsService;

        public static InstallerEventDispatcher Instance
        {
            // Created on first access; every later access returns the same instance and its
            // statistics service.
            get { return _instance ?? (_instance = new InstallerEventDispatcher()); }
        }

        private InstallerEventDispatcher()
        {
            InMemorySettingsStorage settingsStorage = new InMemorySettingsStorage();
            IProvisioningServiceApi provisioningServiceApi = new ThriftProvisioningServiceApi(
                "https://provisioning.example/business/api/",
                new InMemoryThriftCredentialStorage(),
                false,
                "",
                0,
                "",
                "");
            _statisticsService = new StatisticsService(provisioningServiceApi, new JsonSettingsProvider(settingsStorage));
        }

        public void DispatchEvent(InstallerEvent installerEvent)
        {
            DispatchEvent_Internal(_statisticsService, installerEvent);
        }

        public static void DispatchEvent_WithProvidedStatisticsService(IStatisticsService statisticsService, InstallerEvent installerEvent)
        {
            DispatchEvent_Internal(statisticsService, installerEvent);
        }

        private static void DispatchEvent_Internal(IStatisticsService statisticsService, InstallerEvent installerEvent)
        {
            // The task is started but never awaited or kept, so dispatch returns at once and the
            // caller gets no completion or error signal.
            Task task = new Task(() => DispatchEventAsync(statisticsService, installerEvent));
            task.Start();
        }

        private static void DispatchEventAsync(IStatisticsService statisticsService, InstallerEvent installerEvent)
        {
            try
            {
                // Only the event name is logged; only EventData is passed to the service.
                Logger.Trace("Sending installer event: '{0}'.", installerEvent.Name);
                statisticsService.SendEvent(installerEvent.EventData);
            }
            catch (Exception exception)
            {
                // Catching here keeps a send failure inside the task; the event is dropped after
                // this warning and not retried.
                Logger.WarnException("Exception while sending installer event to statistics service", exception);
            }
        }
    }
}
