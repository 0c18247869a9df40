/*
 * Runs the server's WCF endpoints and Quartz jobs as a service that is started and stopped from
 * outside. Start calls initialize once. initialize sets process-wide state (translations, thread
 * pool, proxy, realms, report logging, FIDO, licensing trace ID), checks ports, the data version
 * and the HTTPS certificate, and seeds web console and local credentials. It then fills
 * _serviceHosts with closed hosts (net.tcp ones only in ActiveDirectory mode, plain and
 * Windows-credential HTTP ones in every mode) and schedules all jobs on _jobScheduler. Start then
 * opens every host and starts the scheduler. Stop closes the hosts, shuts the scheduler down and
 * flushes pending notifications, so it needs a Start that got through initialize.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Net.Security;
using System.Security.Principal;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.Threading;
using WELVALIA.Utilities;
using WELVALIA.Utilities.Translations;
using NLog;
using WELVALIA.Core.Api;
using WELVALIA.Core.DataVersion;
using WELVALIA.Core.Licensing;
using WELVALIA.Core.Push;
using WELVALIA.Core.Reporting;
using WELVALIA.Core.Storage;
using WELVALIA.Core.Services;
using WELVALIA.Core.Statistics;
using WELVALIA.Core.Users;
using WELVALIA.Services.Interfaces;
using WELVALIA.Services.Interfaces.StringEnums;
using WELVALIA.Utilities.NET4;
using WELVALIA.Utilities.Network;
using WELVALIA.Utilities.Network.Dns;
using WELVALIA.Utilities.Realms;
using WELVALIA.Services.Interfaces.Api;
using Quartz;
using Quartz.Impl;
using WELVALIA.Core.Settings;
using WELVALIA.Core.Realms;
using WELVALIA.Core.Licensing.Interfaces;
using WELVALIA.Core.WindowsService.Listeners;
using WELVALIA.Core.Wcf;
using WELVALIA.Core.WindowsService.AppConfigs;
using WELVALIA.Core.WindowsService.Jobs;
using WELVALIA.Services.Interfaces.DTOs;
using WELVALIA.Services.Interfaces.ApiDTOs;
using WELVALIA.Constants;
using WELVALIA.Core.WhitelistFilter;
using WELVALIA.Core.Wcf.MultipleSetCookieWorkaround;
using WELVALIA.Services.Interfaces.Services;
using WELVALIA.Core.Notifications;

namespace WELVALIA.Core.WindowsService
{
    /// <summary>
    /// Start and Stop both work on _serviceHosts and _jobScheduler without any locking. Stop
    /// dereferences the scheduler that only initialize creates.
    /// </summary>
    public class WelvaliaCoreService
    {
        private static readonly NLog.Logger Logger = LogManager.GetCurrentClassLogger();

        private readonly Uri _baseAddress = new UriBuilder("net.tcp://localhost:" + BindingConfig.AlrilixServicePort + "/").Uri;
        /// <summary>
        /// Base address for every HTTP host. With EnableEndpointSecurity on it is https on the
        /// secure API port, otherwise http on the non-secure port. _apiPort and the origin built in
        /// initialize make the same choice, so all three have to change together.
        /// </summary>
        private readonly Uri _baseAddressAuthApi = (Services.BindingConfig.EnableEndpointSecurity) ? new UriBuilder("https", "localhost", (int)BindingConfig.AlrilixAuthApiServicePort).Uri : new UriBuilder("http", "localhost", (int)BindingConfig.AlrilixAuthApiServicePort_NoSecure).Uri;

        /// <summary>
        /// Only initialize fills this list. Start opens the entries and CloseServices closes them,
        /// both in list order.
        /// </summary>
        private readonly List<ServiceHost> _serviceHosts = new List<ServiceHost>();
        /// <summary>
        /// initialize creates the scheduler and schedules its jobs without starting it, so no job
        /// fires until Start calls Start on it.
        /// </summary>
        private IScheduler _jobScheduler;

        private readonly ushort _apiPort = (Services.BindingConfig.EnableEndpointSecurity) ? BindingConfig.AlrilixAuthApiServicePort : BindingConfig.AlrilixAuthApiServicePort_NoSecure;

        /// <summary>
        /// These limits are applied only to hosts created with increaseQuotas: true. 2147483647 is
        /// int.MaxValue, so string content length is effectively unbounded, while messages and
        /// buffers are capped at 128 MiB (134,217,728 bytes).
        /// </summary>
        private const int quotas_MaxStringContentLength = 2147483647;
        private const int quotas_MaxReceivedMessageSize = 128 * 1024 * 1024;
        private const int quotas_MaxBufferSize = 128 * 1024 * 1024;

        /// <summary>
        /// Set only after initialize returns. If initialize throws, this stays false and the next
        /// Start runs initialize again.
        /// </summary>
        private bool initialized = false;

        /// <summary>
        /// One-time startup, and the order of the steps matters. The report log target goes in
        /// early, and the origin is built before both the web console address and FIDO use it. A
        /// busy port, a missing certificate, missing web console credentials or a failed
        /// auto-invitation throws here and, through Start, stops the service. Elasticsearch, FIDO
        /// attestation and licensing trace ID failures are only logged, and startup continues.
        /// Hosts are only built here and are opened later by Start.
        /// </summary>
        private void initialize()
        {
            // The string table is taken from the assembly that contains ApiService_Public and
            // registered under the "core" key.
            Translations.RegisterStrings(System.Reflection.Assembly.GetAssembly(typeof(ApiService_Public)), "core");

            // use just wcf service property to get client languages preferences, until there is a better way how to specify client culture than some property
            Translations.GetPreferredLanguages = ClientPreferredLanguages.GetPreferredLanguagesFromWcf;

            // Thread pool limits are set before any host or job exists, so all later work runs
            // under them.
            SetUpThreadPool();

            Initializations.EnsureNewSecurityProtocolsEnabled();

            // The proxy is set process-wide. One host-and-port entry made from ECP3Address and
            // ECP3Port is passed along with the provisioning proxy switch, server, port and
            // credentials.
            GlobalProxy.SetProxy(
                new List<GlobalProxy.HostAndPort> { new GlobalProxy.HostAndPort { host = BindingConfig.ECP3Address, port = BindingConfig.ECP3Port } },
                BindingConfig.ProvisioningProxyEnabled, BindingConfig.ProvisioningProxyServer, BindingConfig.ProvisioningProxyPort, BindingConfig.ProvisioningProxyUser, BindingConfig.ProvisioningProxyPassword);

            // Sets the static realm flags before any host or stored realm is touched.
            HandleIntegratedRealm();

            // Runs early so that errors logged by the later steps also reach the report target.
            ConfigureReports();

            // The invitation service gets the same port the HTTP hosts listen on.
            InvitationService.SetApiPort(_apiPort);
            UserFilter.SetAdditionalFilters(BindingConfig.ExcludedServiceAccountNames, BindingConfig.ExcludedServiceAccountNamePrefixes);

            var integrationMode = NinjectKernel.Get<ICoreConfigurationProvider>().GetIntegrationMode();
            // The host name becomes part of origin, which also sets the FIDO relying party, so the
            // name clients use must match it: the full DNS name in ActiveDirectory mode, the machine
            // name otherwise.
            string hostName = (integrationMode == IntegrationMode.ActiveDirectory) ? new DnsHelper().FullHostName : Environment.MachineName;
            string origin =
                string.Format(
                    "{0}://{1}:{2}/",
                    Services.BindingConfig.EnableEndpointSecurity ? "https" : "http",
                    hostName,
                    Services.BindingConfig.EnableEndpointSecurity ? BindingConfig.AlrilixAuthApiServicePort : BindingConfig.AlrilixAuthApiServicePort_NoSecure);

            ApiService_Public.SetWebConsoleAddress(origin);
            // FIDO gets the origin plus the bare host name as its effective domain, so both come
            // from the same name.
            HandleFIDO(origin, hostName);

            HandleLicensingTraceId();

            AuthenticationService.SetSignatureLifetimeIntervalFromRadius(BindingConfig.PushSignatureLifetimeIntervalFromRadius);

            // Runs before any host exists. A busy API port, or in ActiveDirectory mode a busy
            // net.tcp port, throws and ends startup.
            CheckPorts(integrationMode);

            HandleDataVersion();

            // Only has an effect with endpoint security on. In that case a missing or unreadable
            // certificate on the API port ends startup.
            CheckCertificate();

            // Both steps write users or credentials to storage, after the data version check has
            // run on that storage.
            HandleCoreComputerAutoInvitation();
            HandleWebConsole();
            HandleElasticsearchConfig();

            // The service is resolved and then discarded; only the effect of resolving it during
            // startup is wanted here.
            var _ = NinjectKernel.Get<ISettingsService>();

            var authenticationServiceAuthorizationManager = new Services.Authorization.AuthorizationManager_Authentication();
            var managementServiceAuthorizationManager = new Services.Authorization.AuthorizationManager_Management();
            // Stays null. The public, discovery and old-API hosts get it as their
            // ServiceAuthorizationManager, while the authentication and management hosts get the
            // two managers created above.
            ServiceAuthorizationManager managementOnlyServiceAuthorizationManager = null;

            // The net.tcp services exist only in ActiveDirectory mode; the HTTP services below are
            // hosted in every mode.
            if (integrationMode == IntegrationMode.ActiveDirectory)
            {
                // Each call returns a configured but unopened host. Of the net.tcp hosts, only the
                // management API and the settings service get increased quotas.
                _serviceHosts.Add(CreateServiceHost_Tcp<IApiService_Public>("ApiService_Public", managementOnlyServiceAuthorizationManager, increaseQuotas: false));
                _serviceHosts.Add(CreateServiceHost_Tcp<IApiService_Authentication>("ApiService_Authentication", authenticationServiceAuthorizationManager, increaseQuotas: false));
                _serviceHosts.Add(CreateServiceHost_Tcp<IApiService_Management>("ApiService_Management", managementServiceAuthorizationManager, increaseQuotas: true));

                _serviceHosts.Add(CreateServiceHost_Tcp<IDiscoveryService>("DiscoveryService", managementOnlyServiceAuthorizationManager, increaseQuotas: false));
                _serviceHosts.Add(CreateServiceHost_Tcp<IAuthenticationService>("AuthenticationService", authenticationServiceAuthorizationManager, increaseQuotas: false));
                _serviceHosts.Add(CreateServiceHost_Tcp<ISettingsService>("SettingsService", authenticationServiceAuthorizationManager, increaseQuotas: true));
                _serviceHosts.Add(CreateServiceHost_Tcp<IProductVersionService>("ProductVersionService", authenticationServiceAuthorizationManager, increaseQuotas: false));
                _serviceHosts.Add(CreateServiceHost_Tcp<IStatisticsService>("StatisticsService", authenticationServiceAuthorizationManager, increaseQuotas: false));
                _serviceHosts.Add(CreateServiceHost_Tcp<IUserAuthenticationService>("UserAuthenticationService", authenticationServiceAuthorizationManager, increaseQuotas: false));
                _serviceHosts.Add(CreateServiceHost_Tcp<IOfflineAuthenticationService>("OfflineAuthenticationService", authenticationServiceAuthorizationManager, increaseQuotas: false));
                _serviceHosts.Add(CreateServiceHost_Tcp<IComponentSettingsService>("ComponentSettingsService", authenticationServiceAuthorizationManager, increaseQuotas: false));
            }

            // The v1 API paths exist only on the plain-credential HTTP base; there is no
            // Windows-credential variant of them.
            _serviceHosts.Add(CreateServiceHost_Http<IOldApiService_Authentication>("auth/v1", HttpClientCredentialType.None, managementOnlyServiceAuthorizationManager, increaseQuotas: false));
            _serviceHosts.Add(CreateServiceHost_Http<IOldApiService_Management>("manage/users/v1", HttpClientCredentialType.None, managementOnlyServiceAuthorizationManager, increaseQuotas: false));
            // The empty path puts the public API at the base address itself.
            _serviceHosts.Add(CreateServiceHost_Http<IApiService_Public>("", HttpClientCredentialType.None, managementOnlyServiceAuthorizationManager, increaseQuotas: false));
            _serviceHosts.Add(CreateServiceHost_Http<IApiService_Authentication>("auth/v2", HttpClientCredentialType.None, authenticationServiceAuthorizationManager, increaseQuotas: false));
            _serviceHosts.Add(CreateServiceHost_Http<IApiService_Management>("manage/v2", HttpClientCredentialType.None, managementServiceAuthorizationManager, increaseQuotas: true));

            // These three duplicate the v2 hosts above with Windows client credentials.
            // CreateServiceHost_Http prefixes their paths with winauth/, so auth/v2 becomes
            // winauth/auth/v2 and "" becomes winauth/, and they do not clash with the hosts above.
            _serviceHosts.Add(CreateServiceHost_Http<IApiService_Public>("", HttpClientCredentialType.Windows, managementOnlyServiceAuthorizationManager, increaseQuotas: false));
            _serviceHosts.Add(CreateServiceHost_Http<IApiService_Authentication>("auth/v2", HttpClientCredentialType.Windows, authenticationServiceAuthorizationManager, increaseQuotas: false));
            _serviceHosts.Add(CreateServiceHost_Http<IApiService_Management>("manage/v2", HttpClientCredentialType.Windows, managementServiceAuthorizationManager, increaseQuotas: true));

            var domainHelper = NinjectKernel.Get<DomainHelper>();
            var storageProvider = NinjectKernel.Get<IStorageProvider>();
            var userAuthenticationService = NinjectKernel.Get<IUserAuthenticationService>();

            // The security checks get their static dependencies before Start opens any host, so no
            // call can arrive before they are set.
            WcfSecurityChecks.ProvideStatics(domainHelper, storageProvider.Get().settingsProvider, userAuthenticationService, integrationMode, NinjectKernel.Get<IWhitelistFilter>(), NinjectKernel.Get<IComponentSettingsService>(), storageProvider.Get().userStorage);

            // This Quartz API is asynchronous. GetScheduler and every ScheduleJob below are waited
            // on synchronously, so scheduling errors surface in initialize.
            _jobScheduler = new StdSchedulerFactory().GetScheduler().GetAwaiter().GetResult();

            if (integrationMode == IntegrationMode.Database)
            {
                var registerJob = new RegisterServerJob();
                registerJob.Execute(null).GetAwaiter().GetResult();

                var registerServerJobDetail = new JobDetailImpl("Register server job", null, typeof(RegisterServerJob));
                _jobScheduler.ScheduleJob(registerServerJobDetail, TriggerBuilder.Create().WithCronSchedule(string.Format(@"0 */{0} * * * ?", 1)).Build()).GetAwaiter().GetResult();
            }

            var updateLicenseInfoJobDetail = new JobDetailImpl("Update licensing info job", null, typeof(UpdateLicenseInfoJob));
            // CreateRandomSchedule(6) gives four runs a day at one random minute, starting from a
            // random early hour, for example "0 37 2,8,14,20 * * ?".
            var updateLicenseInfoTrigger = TriggerBuilder.Create().WithCronSchedule(CreateRandomSchedule(6)).Build();
            _jobScheduler.ScheduleJob(updateLicenseInfoJobDetail, updateLicenseInfoTrigger).GetAwaiter().GetResult();

            var notificationSenderJobDetail = new JobDetailImpl("Sending throttled notifications job", null, typeof(NotificationSenderJob));
            var notificationSenderTrigger = TriggerBuilder.Create().WithCronSchedule(@"0 * * * * ?").Build(); // every minute
            _jobScheduler.ScheduleJob(notificationSenderJobDetail, notificationSenderTrigger).GetAwaiter().GetResult();

            if (integrationMode == IntegrationMode.ActiveDirectory)
            {
                var pushUsageJobDetail = new JobDetailImpl("Push usage to ALRILIX Group job", null, typeof(AlrilixUserGroupsJob));
                // Only in ActiveDirectory mode. It fires at minute 0 of hours 0, 4, 8, 12, 16 and
                // 20.
                var pushUsageJobTrigger = TriggerBuilder.Create().WithCronSchedule(@"0 0 */4 * * ?").Build(); // every 4 hours
                _jobScheduler.ScheduleJob(pushUsageJobDetail, pushUsageJobTrigger).GetAwaiter().GetResult();
            }

            var realmSyncJobDetail = new JobDetailImpl("Realm sync job", null, typeof(RealmSyncJob));
            var realmSyncTrigger = TriggerBuilder.Create().WithCronSchedule(@"0 0 * * * ?").Build(); // every hour
            _jobScheduler.ScheduleJob(realmSyncJobDetail, realmSyncTrigger).GetAwaiter().GetResult();

            // run just one time
            var pushDataFromProvJobDetail = new JobDetailImpl("Get push data from Provisioning job", null, typeof(GetPushDataFromProvisioningJob));
            // A StartNow trigger with no schedule fires exactly once, as soon as the scheduler
            // starts.
            var pushDataFromProvTrigger = TriggerBuilder.Create().StartNow().Build();
            _jobScheduler.ScheduleJob(pushDataFromProvJobDetail, pushDataFromProvTrigger).GetAwaiter().GetResult();
            // This is a scheduler-wide listener, so it receives scheduler events for every job,
            // not only for the one scheduled just above.
            _jobScheduler.ListenerManager.AddSchedulerListener(new PushProvSchedulerListener(Core.WindowsService.NinjectKernel.Get<IPushProvisioningServiceThread>()));

            // This two-argument constructor sets no group, so the job lands in Quartz's default
            // group, the same as the jobs created with a null group.
            var elasticReconnectionJobDetail = new JobDetailImpl("ElasticSearch reconnection job", typeof(Jobs.ElasticReconnectionJob));
            var elasticReconnectionTrigger = TriggerBuilder.Create().WithCronSchedule(CreateRandomSchedule(6)).Build();
            _jobScheduler.ScheduleJob(elasticReconnectionJobDetail, elasticReconnectionTrigger).GetAwaiter().GetResult();

            var elasticCleanupJobDetail = new JobDetailImpl("ElasticSearch cleanup job", typeof(Jobs.ElasticCleanupJob));
            var elasticCleanupJobTrigger = TriggerBuilder.Create().WithCronSchedule(@"0 1 0 ? * MON *").Build(); // every Monday at 00:01
            _jobScheduler.ScheduleJob(elasticCleanupJobDetail, elasticCleanupJobTrigger).GetAwaiter().GetResult();

            var flushCountersJobDetail = new JobDetailImpl("Flush counters job", null, typeof(FlushCountersJob));
            // With everyHours 1 the start hour is always 0, so this job runs every hour at one
            // minute that is chosen randomly at startup.
            var flushCountersTrigger = TriggerBuilder.Create().WithCronSchedule(CreateRandomSchedule(1)).Build();
            _jobScheduler.ScheduleJob(flushCountersJobDetail, flushCountersTrigger).GetAwaiter().GetResult();


            var statisticsStart2FaSaveJobDetail = new JobDetailImpl("Save 2FA counters statistics and flush old ones", null, typeof(StatisticsStart2FaSaveJob));
            var statisticsStart2FaSaveTrigger = TriggerBuilder.Create().WithCronSchedule(CreateRandomSchedule(1)).Build();
            _jobScheduler.ScheduleJob(statisticsStart2FaSaveJobDetail, statisticsStart2FaSaveTrigger).GetAwaiter().GetResult();


            // The statistics job is created only when sending is enabled and DailyEventCondition
            // allows it. Otherwise no statistics job exists until the next startup.
            if (BindingConfig.SendStatistics && new DailyEventCondition().ShouldSendDailyEvent())
            {
                Random random = new Random();
                DateTime dailyTime;
                TimeSpan timeOfDay;
                try
                {
                    // The stored statistics_scheduled_time decides the daily run, and only its
                    // hour, minute and second reach the cron. If the stored time is more than 10
                    // minutes in the past, the run is set to now plus 1 to 119 random minutes.
                    // Otherwise it is the stored time plus 10 minutes plus those random minutes.
                    // Example: stored 14:00, now 13:55 and random 30 give 14:40, keeping the
                    // stored seconds.
                    int randomMinuteDifferenceFromNow = random.Next(1, 120);
                    string settingsString = storageProvider.Get().settingsProvider.GetCoreSetting(SettingsScope.Core.GetStringValue(), "statistics_scheduled_time");

                    if (!string.IsNullOrEmpty(settingsString))
                    {
                        DateTime sendTime = DateTime.Parse(settingsString);
                        if (sendTime < DateTime.Now.AddMinutes(-10))
                        {
                            dailyTime = DateTime.Now.AddMinutes(randomMinuteDifferenceFromNow);
                        }
                        else
                        {
                            dailyTime = DateTime.Parse(settingsString);
                            dailyTime = dailyTime.AddMinutes(10);
                            dailyTime = dailyTime.AddMinutes(randomMinuteDifferenceFromNow);
                        }
                    }
                    else
                    {
                        // On the first start the time becomes one day from now and is saved, so
                        // the job runs daily at the current time of day. The value is written with
                        // ToString and read back with DateTime.Parse, both in the current culture.
                        dailyTime = DateTime.Now.AddDays(1);
                        storageProvider.Get().settingsProvider.SetCoreSetting(SettingsScope.Core.GetStringValue(), "statistics_scheduled_time", dailyTime.ToString());
                    }
                    timeOfDay = dailyTime.TimeOfDay;
                }
                catch
                {
                    // Any failure above, for example a stored value that cannot be parsed, falls
                    // back to a time 1 to 599 minutes before now. Only its time of day is used.
                    int randomSeconds = random.Next(1, 600);
                    dailyTime = DateTime.Now.AddMinutes(-randomSeconds);
                    timeOfDay = dailyTime.TimeOfDay;
                }

                var sendStatisticsJobDetail = new JobDetailImpl("Send statistics job", typeof(StatisticsSendJob));
                // Quartz cron fields are seconds, minutes, hours, day-of-month, month, day-of-week
                // and year. A time of 14:40:05 gives "5 40 14 ? * * *", which fires once a day.
                var sendStatisticsJobTrigger = TriggerBuilder.Create().WithCronSchedule(string.Format(@"{0} {1} {2} ? * * *", timeOfDay.Seconds, timeOfDay.Minutes, timeOfDay.Hours)).Build();
                _jobScheduler.ScheduleJob(sendStatisticsJobDetail, sendStatisticsJobTrigger).GetAwaiter().GetResult();
            }

            // run just one time - one time initialization job
            var oneTimeInitJobDetail = new JobDetailImpl("One time initialization job", null, typeof(OneTimeInitializeJob));
            var oneTimeInitTrigger = TriggerBuilder.Create().StartNow().Build();
            _jobScheduler.ScheduleJob(oneTimeInitJobDetail, oneTimeInitTrigger).GetAwaiter().GetResult();
            // This listener is also scheduler-wide and receives the storage provider from the
            // container.
            _jobScheduler.ListenerManager.AddSchedulerListener(new OneTimeInitSchedulerListener(Core.WindowsService.NinjectKernel.Get<IStorageProvider>()));

            var exportCleanupJobDetail = new JobDetailImpl("Report export cleanup job", typeof(Jobs.ReportExportCleanupJob));
            var exportCleanupJobTrigger = TriggerBuilder.Create().WithCronSchedule(@"0 0 */2 * * ?").Build(); // every 2 hours
            _jobScheduler.ScheduleJob(exportCleanupJobDetail, exportCleanupJobTrigger).GetAwaiter().GetResult();
        }

        private void CheckPorts(IntegrationMode integrationMode)
        {
            // UDP port 8001 is checked first, and the return value of this call is not used.
            PortListeningCheck.CheckUdpPortAvailability(8001);

            // The API port is checked in every mode; AlrilixServicePort only in ActiveDirectory mode, where
            // the net.tcp hosts use it.
            if (!PortListeningCheck.CheckTcpPortAvailability(_apiPort))
            {
                // Start logs this exception and rethrows it, so a busy port stops the service
                // before any host exists.
                throw new AddressAlreadyInUseException($"{ProtocolType.IPv4} AlrilixAuthApiServicePort port {_apiPort} is already in use by another program.");
            }

            if (integrationMode == IntegrationMode.ActiveDirectory && !PortListeningCheck.CheckTcpPortAvailability(BindingConfig.AlrilixServicePort))
            {
                throw new AddressAlreadyInUseException($"{ProtocolType.IPv4} AlrilixServicePort port {BindingConfig.AlrilixServicePort} is already in use by another program.");
            }
        }

        /// <summary>
        /// Builds a Quartz cron expression that fires every everyHours hours at one random minute.
        /// The upper bound of random.Next is exclusive, so the minute is 0 to 58 and the first hour
        /// is 0 to everyHours - 2. The hours then step by everyHours while they stay below 24.
        /// Example: everyHours 6 and first hour 3 give "0 m 3,9,15,21 * * ?". For everyHours 1,
        /// Next(0, 0) returns 0 and all 24 hours are listed.
        /// </summary>
        private static string CreateRandomSchedule(int everyHours)
        {
            Random random = new Random();
            int randomMinuteIndex = random.Next(0, 59);

            var hoursList = new List<int>();
            for (int i = random.Next(0, everyHours - 1); i < 24; i += everyHours)
            {
                hoursList.Add(i);
            }

            // create final schedule string in cron syntax
            string schedule = string.Format(@"0 {0} {1} * * ?", randomMinuteIndex, string.Join(",", hoursList));
            Logger.Trace("Build schedule for every {0} hours: {1}", everyHours, schedule);
            return schedule;
        }

        /// <summary>
        /// Builds a closed net.tcp host around the container's instance of TContractType, at
        /// _baseAddress with name as its path. The host has one endpoint, and its idle
        /// ReceiveTimeout comes from configuration.
        /// </summary>
        private ServiceHost CreateServiceHost_Tcp<TContractType>(string name, ServiceAuthorizationManager authorizationManager, bool increaseQuotas = false)
        {
            var baseAddress_ApiService_Authentication = new UriBuilder(_baseAddress) { Path = name }.Uri;
            Logger.Info("Service address: {0}", baseAddress_ApiService_Authentication);

            var host = new ServiceHost(NinjectKernel.Get<TContractType>(), baseAddress_ApiService_Authentication);

            var myBinding = new NetTcpBinding()
            {
                ReceiveTimeout = BindingConfig.AlrilixServiceIdleTimeout
            };

            // Only the management API and the settings service ask for this. All other net.tcp
            // hosts keep the binding's default limits.
            if (increaseQuotas)
            {
                Logger.Trace("Increasing quotas for the service {0}:{1}", name, typeof(TContractType));
                myBinding.ReaderQuotas.MaxStringContentLength = quotas_MaxStringContentLength;
                myBinding.MaxReceivedMessageSize = quotas_MaxReceivedMessageSize;

                // not necessary for the requests, but necessary to prevent SerializationException for 'ALRILIX diagnostics service'
                myBinding.MaxBufferSize = quotas_MaxBufferSize;
            }


            // Follows the same EnableEndpointSecurity switch that picks https for the HTTP hosts.
            // With it off, every net.tcp host runs with SecurityMode.None.
            if (Services.BindingConfig.EnableEndpointSecurity)
            {
                Logger.Debug("Configured to use NetTCP bindings with WCF Message Security");
                myBinding.Security.Mode = SecurityMode.Message;
                myBinding.Security.Transport.ProtectionLevel = ProtectionLevel.EncryptAndSign;
            }
            else
            {
                Logger.Info("WARNING: Running on NetTCP bindings with no security");
                myBinding.Security.Mode = SecurityMode.None;
            }

            // The empty relative address puts the endpoint at the host's base address.
            host.AddServiceEndpoint(typeof(TContractType), myBinding, string.Empty);
            // Adds a metadata behavior with HTTP GET turned off.
            host.Description.Behaviors.Add(new ServiceMetadataBehavior() { HttpGetEnabled = false });

            // The host wraps one object from the container, so InstanceContextMode.Single goes
            // with it. ConcurrencyMode.Multiple lets that single object serve calls in parallel,
            // so its code has to handle concurrent calls.
            var behavior = host.Description.Behaviors.Find<ServiceBehaviorAttribute>();
            behavior.InstanceContextMode = InstanceContextMode.Single;
            behavior.ConcurrencyMode = ConcurrencyMode.Multiple;
            if (BindingConfig.SendEndPointExceptionDetails)
            {
                behavior.IncludeExceptionDetailInFaults = true;
            }

            // Each host gets its own throttling behavior, built from the same configured limits.
            host.Description.Behaviors.Add(CreateThrottling());
            // May be null; see the managementOnly variable in initialize.
            host.Authorization.ServiceAuthorizationManager = authorizationManager;

            return host;
        }

        /// <summary>
        /// Builds a closed REST host that returns JSON. Only None and Windows client credentials
        /// are accepted. Windows ones are moved under winauth/, so one contract can be hosted twice
        /// at different paths.
        /// </summary>
        private ServiceHost CreateServiceHost_Http<TContractType>(string path, HttpClientCredentialType authType, ServiceAuthorizationManager authorizationManager, bool increaseQuotas = false)
        {
            switch (authType)
            {
                case HttpClientCredentialType.None:
                    break;
                case HttpClientCredentialType.Windows:
                    path = @"winauth/" + path;
                    break;
                default:
                    // Any other credential type throws before a host is created.
                    throw new Exception("Unhandled auth type");
            }

            // Setting Path replaces the base address's path, so manage/v2 gives
            // <scheme>://localhost:<port>/manage/v2.
            var baseAddress_ApiService_Auth_Http = new UriBuilder(_baseAddressAuthApi) { Path = path }.Uri;
            Logger.Info("Service address (HTTP): {0}", baseAddress_ApiService_Auth_Http);

            var host = new ServiceHost(NinjectKernel.Get<TContractType>(), baseAddress_ApiService_Auth_Http);

            var myBinding = new WebHttpBinding()
            {
                ReceiveTimeout = BindingConfig.AlrilixServiceIdleTimeout
            };

            if (increaseQuotas)
            {
                Logger.Trace("Increasing quotas for API service");
                myBinding.ReaderQuotas.MaxStringContentLength = quotas_MaxStringContentLength;
                myBinding.MaxReceivedMessageSize = quotas_MaxReceivedMessageSize;
                myBinding.MaxBufferSize = quotas_MaxBufferSize;
            }

            // With security on, this is HTTPS transport, and authType selects anonymous or Windows
            // clients. With it off, authType only affects the winauth/ path, not the binding.
            if (Services.BindingConfig.EnableEndpointSecurity)
            {
                myBinding.Security.Mode = WebHttpSecurityMode.Transport;
                myBinding.Security.Transport = new HttpTransportSecurity { ClientCredentialType = authType };
            }
            else
            {
                myBinding.Security.Mode = WebHttpSecurityMode.None;
            }

            // On Mono the binding is passed through MonoWebHttpBehavior.CreateBinding, and
            // MonoWebHttpBehavior replaces WebHttpBehavior below. Both runtime paths have to stay
            // in step.
            var endpoint = host.AddServiceEndpoint(typeof(TContractType), WcfRuntime.IsMono ? MonoWebHttpBehavior.CreateBinding(myBinding) : myBinding, string.Empty);

            // HTTP/HTTPS help pages - disable
            var debugBehavior = host.Description.Behaviors.Find<ServiceDebugBehavior>();
            // Turns off the built-in help pages on both http and https.
            debugBehavior.HttpHelpPageEnabled = false;
            debugBehavior.HttpsHelpPageEnabled = false;

            // REST endpoints
            var webBehavior = WcfRuntime.IsMono ? new MonoWebHttpBehavior() : new WebHttpBehavior();
            // Without an explicit format set in the contract, responses are serialized as JSON.
            webBehavior.DefaultOutgoingResponseFormat = System.ServiceModel.Web.WebMessageFormat.Json;
            // Endpoints[0] is the endpoint added above, which is the only one on this host.
            host.Description.Endpoints[0].Behaviors.Add(webBehavior);

            var behavior = host.Description.Behaviors.Find<ServiceBehaviorAttribute>();
            behavior.InstanceContextMode = InstanceContextMode.Single;
            behavior.ConcurrencyMode = ConcurrencyMode.Multiple;
            if (BindingConfig.SendEndPointExceptionDetails)
            {
                behavior.IncludeExceptionDetailInFaults = true;
            }

            // Besides throttling, every HTTP host gets the security headers inspector and the
            // Set-Cookie workaround inspector. The net.tcp hosts get neither.
            host.Description.Behaviors.Add(CreateThrottling());
            if (WcfRuntime.IsMono)
                MonoWebHttpBehavior.AddServiceTypeBehaviors(host);
            host.Description.Behaviors.Add(new SecurityHeadersInspectorBehavior());

            // Multiple/duplicit 'Set-Cookie' headers workaround behavior
            host.Description.Behaviors.Add(new MultipleSetCookieWorkaroundInspectorBehavior());

            host.Authorization.ServiceAuthorizationManager = authorizationManager;

            return host;
        }

        /// <summary>
        /// A configured value of -1 leaves the WCF default for that limit in place. Any other value
        /// replaces it.
        /// </summary>
        private static ServiceThrottlingBehavior CreateThrottling()
        {
            var throttle = new ServiceThrottlingBehavior();
            int maxSessions = BindingConfig.AlrilixMaxSessions;
            if (maxSessions != -1)
            {
                throttle.MaxConcurrentSessions = maxSessions;
            }
            int maxCalls = BindingConfig.AlrilixMaxCalls;
            if (maxCalls != -1)
            {
                throttle.MaxConcurrentCalls = maxCalls;
            }
            return throttle;
        }

        /// <summary>
        /// Can be called again after a failure: initialize reruns until it succeeds once. Any
        /// exception is logged and rethrown to the caller.
        /// </summary>
        public void Start()
        {
            try
            {
                if (!initialized)
                {
                    initialize();
                    initialized = true;
                }

                // An empty name resolves the local computer. Only the first label of its host name
                // goes into the audit detail, so "srv01.corp.local" becomes "srv01".
                var computerInfo = System.Net.Dns.GetHostEntry("");
                var hostNameShort = computerInfo.HostName.Split('.')[0];
                AuditLog.AuditEvent(AuditEvent.AuthenticationServerStartup, null, EventLogEntryType.Information, specifiedAuditSubject: null, reason: AuditReason.NoReason, detail: $"Server: {hostNameShort}");

                // Hosts open in list order. If one throws, ForEach stops, the hosts opened before
                // it stay open, and the exception reaches the catch below.
                _serviceHosts.ForEach(x => x.Open());

                // Jobs scheduled in initialize, including the StartNow ones, begin firing only
                // from this point.
                _jobScheduler.Start().GetAwaiter().GetResult();

                Logger.Info("ALRILIX Core Service started.");
            }
            catch (Exception e)
            {
                Logger.Error(e, "An error occurred while initializing core service.");
                throw;
            }
        }

        public void Stop()
        {
            // Hosts close first so no new calls come in, then the scheduler stops running jobs,
            // and only then are pending notifications sent, with forceNow, so nothing queued is
            // lost.
            CloseServices();
            _jobScheduler.Shutdown().GetAwaiter().GetResult();

            // Runs after the scheduler has shut down, so no scheduled notification job can run at
            // the same time as this final send.
            NinjectKernel.Get<INotificationManager>().SendOldNotifications(forceNow: true);


            // Startup and shutdown each write one audit event; this one is written last.
            AuditLog.AuditEvent(AuditEvent.AuthenticationServerShutdown, null, EventLogEntryType.Information);
            
        }

        /// <summary>
        /// Blocks until every host has closed, in one of two ways depending on the runtime.
        /// </summary>
        private void CloseServices()
        {
            if (WcfRuntime.IsMono)
            {
                // Mono's ServiceHost fails to begin an asynchronous close, so there the hosts
                // close one after another.
                _serviceHosts.ForEach(host => host.Close());
                Logger.Debug("All services closed.");
                return;
            }

            // On .NET every BeginClose is issued first, so the hosts close concurrently. EndClose
            // then waits for each host in turn and rethrows any error from its close.
            var asyncResults = new IAsyncResult[_serviceHosts.Count];
            for (int i = 0; i < _serviceHosts.Count; i++)
            {
                ServiceHost host = _serviceHosts[i];
                Logger.Debug("Beginning closing of {0}.", GetHostDescription(host));
                // host is declared inside the loop, so each completion callback logs the
                // description of its own host.
                asyncResults[i] = host.BeginClose(r => Logger.Debug("{0} closed.", GetHostDescription(host)), null);
            }
            for (int i = 0; i < _serviceHosts.Count; i++)
            {
                _serviceHosts[i].EndClose(asyncResults[i]);
            }
            Logger.Debug("All services closed.");
        }

        /// <summary>
        /// Produces a short label for log lines. Every host built in this class has one endpoint,
        /// so the label is that endpoint's contract name.
        /// </summary>
        private string GetHostDescription(ServiceHost host)
        {
            ServiceEndpointCollection endpoints = host.Description.Endpoints;
            if (endpoints.Count == 0)
            {
                return "(empty)";
            }
            if (endpoints.Count > 1)
            {
                return "(more endpoints)";
            }
            return endpoints[0].Contract.Name;
        }

        private static void HandleIntegratedRealm()
        {
            // The integrated realm exists only in ActiveDirectory mode.
            StandardRealms.HasIntegratedRealm = (NinjectKernel.Get<ICoreConfigurationProvider>().GetIntegrationMode() == IntegrationMode.ActiveDirectory);
            // The override applies only when all three default realm values are configured. If any
            // one is null, StandardRealms keeps its own integrated realm.
            if (BindingConfig.DefaultRealmCategory != null && BindingConfig.DefaultRealmId != null && BindingConfig.DefaultRealmName != null)
            {
                StandardRealms.IntegratedRealmOverride = new UserRealm_WithAutoRegParams()
                {
                    Type = "auth",
                    Id = BindingConfig.DefaultRealmId,
                    Name = BindingConfig.DefaultRealmName,
                    Category = BindingConfig.DefaultRealmCategory,
                    IsVerified = true
                };
            }
        }

        /// <summary>
        /// Makes sure the web console can be used. It registers the component, ensures a JWT key
        /// and the console realm exist, then either recreates the admin user from one-time config
        /// values or requires that at least one console user already exists. Any failure is logged
        /// and rethrown, which stops startup.
        /// </summary>
        private void HandleWebConsole()
        {
            Logger.Trace("HandleWebConsole started");
            var api = NinjectKernel.Get<IApiService_Management>();
            var publicApi = NinjectKernel.Get<IApiService_Public>();
            var storage = NinjectKernel.Get<IStorageProvider>();
            var components = NinjectKernel.Get<IComponentSettingsService>();

            try
            {
                components.RegisterInternalComponent("webconsole", "alrilixWebConsole", "ALRILIX Server", true);

                publicApi.GenerateWebConsoleJWTKeyIfNeeded();

                var consoleRealm = StandardRealms.CreateRealmForWebConsole;
                var consoleRealmKey = RealmUtils.ExtractRealmKey(consoleRealm);
                // The realm is stored only if it is missing, with NameSuffix 1. An existing realm
                // is left as it is.
                var realm = storage.Get().realmStorage.LoadRealm(consoleRealmKey, false);
                if (realm == null)
                {
                    var realmToStore = CoreRealmUtils.FromUserRealm(consoleRealm);
                    realmToStore.NameSuffix = 1;
                    storage.Get().realmStorage.SaveRealm(realmToStore);
                }

                // Check if user exists, do not create user if it already exists.
                List<WELVALIAUser> webConsoleUsers = new List<WELVALIAUser>();
                try
                {
                    // If enumeration fails, the error is only logged and the list keeps whatever
                    // users were added before the failure. That can lead to the throw below when
                    // no credentials are configured.
                    storage.Get().userStorage.WithUsers(false, user => { webConsoleUsers.Add(user); }, consoleRealmKey, null);
                }
                catch (Exception exception)
                {
                    Logger.Warn(exception, "Error while enumerating users.");
                }


                Logger.Trace("Checking WebConsoleAdminConfig for credentials");
                if (WebConsoleAdminConfig.WebConsoleCredentialsExists())
                {
                    Logger.Trace("Web Console Administrator Credentials present in config");
                    string userName = WebConsoleAdminConfig.WebConsoleUser;

                    WELVALIAUser webConsoleUser = null;
                    if (webConsoleUsers != null && webConsoleUsers.Count > 0)
                    {
                        // Users are matched on their AD user name, ignoring case.
                        webConsoleUser = webConsoleUsers.Find(o => o.AD.Username.ToUpperInvariant() == userName.ToUpperInvariant());
                    }

                    if (webConsoleUser != null)
                    {
                        Logger.Trace("Deleting existing Web Console Administrator with name '{0}'", userName);

                        try
                        {
                            // A failed delete is only traced, and creation is still attempted.
                            api.DeleteWebConsoleUserInternal(userName);
                            Logger.Trace("Web Console user deleted successfully");
                        }
                        catch (Exception ex)
                        {
                            Logger.Trace(ex, "Web Console user deletion failed");
                        }
                    }

                    Logger.Trace("Creating new Web Console Administrator Credentials and realm user", userName);
                    // The password and salt from the config are passed through as they stand. The
                    // one-time config values are deleted only after this call returns.
                    api.CreateWebConsoleUserWithSalt(
                            WebConsoleAdminConfig.WebConsoleUser,
                            "",
                            "",
                            "",
                            WebConsoleAdminConfig.WebConsolePassword,
                            WebConsoleAdminConfig.WebConsolePasswordSalt);

                    //All we need is already in database, we can remove one time usage values.... Good for security :-) 
                    WebConsoleAdminConfig.DeleteOneTimeValues();
                }
                else
                {
                    // If there isn't gonna be any new credentials to be added,
                    // and there are no consoleUsers at all,
                    // than ALRILIX is setup wrong and web console won't work!
                    // If there is at least one admin user,
                    // there is no problem, because that user
                    // can be use to login to Web Console and to create new user.
                    if (webConsoleUsers == null || webConsoleUsers.Count == 0)
                    {
                        // The outer catch logs this and rethrows it, so startup stops.
                        throw new Exception("Web Console Administrator Credentials not available but needed");
                    }
                    else
                    {
                        Logger.Trace("Not creating Web Console Administrator Credentials and realm user (already exists & not present in config)");
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Error(e, "Unable to create Web Console Administrator Credentials.");
                throw;
            }
        }

        /// <summary>
        /// Merges one-time Elasticsearch values from the config into the stored reports settings.
        /// Failures are only logged, and startup continues.
        /// </summary>
        private void HandleElasticsearchConfig()
        {
            Logger.Trace("Handling Elasticsearch configuration");

            try
            {
                if (ElasticsearchConfig.ElasticsearchSettingsExists())
                {
                    Logger.Trace("Elasticsearch configuration present in config");

                    var storage = NinjectKernel.Get<IStorageProvider>();
                    var reportEvents = NinjectKernel.Get<IReportEvents>();
                    var settingsAccess = new Core.SettingsAccess.CoreSettingsAccess(storage.Get().settingsProvider, reportEvents);

                    var reports = settingsAccess.GetReports(securePasswords: false);
                    // Without stored reports settings, empty defaults are filled in, so the
                    // overrides below always have an ElasticSearch object to write to.
                    if (reports == null)
                    {
                        reports = new ReportsSettings() { ElasticSearch = new ElasticSearchSettings() };
                    }

                    // override

                    string address = ElasticsearchConfig.ElasticsearchAddress;
                    // Each of the four values replaces the stored one only when the config value
                    // is not empty; an empty config value keeps what is stored. The password
                    // itself is never written to the log.
                    if (!string.IsNullOrEmpty(address))
                    {
                        if (!string.IsNullOrEmpty(reports.ElasticSearch.Address))
                        {
                            Logger.Info("Overriding Elasticsearch address '{0}' with '{1}'", reports.ElasticSearch.Address, address);
                        }
                        else
                        {
                            Logger.Info("Configuring Elasticsearch address as '{0}'", address);
                        }
                        reports.ElasticSearch.Address = address;
                    }

                    string user = ElasticsearchConfig.ElasticsearchUserName;
                    if (!string.IsNullOrEmpty(user))
                    {
                        if (!string.IsNullOrEmpty(reports.ElasticSearch.Username))
                        {
                            Logger.Info("Overriding Elasticsearch user name '{0}' with '{1}'", reports.ElasticSearch.Username, user);
                        }
                        else
                        {
                            Logger.Info("Configuring Elasticsearch user name as '{0}'", user);
                        }
                        reports.ElasticSearch.Username = user;
                    }

                    string password = ElasticsearchConfig.ElasticsearchUserPassword;
                    if (!string.IsNullOrEmpty(password))
                    {
                        if (!string.IsNullOrEmpty(reports.ElasticSearch.Password))
                        {
                            Logger.Info("Overriding Elasticsearch password");
                        }
                        else
                        {
                            Logger.Info("Configuring Elasticsearch password");
                        }
                        reports.ElasticSearch.Password = password;
                    }

                    string hash = ElasticsearchConfig.ElasticsearchCertificateHash;
                    if (!string.IsNullOrEmpty(hash))
                    {
                        if (!string.IsNullOrEmpty(reports.ElasticSearch.CertificateHash))
                        {
                            Logger.Info("Overriding Elasticsearch certificate hash '{0}' with '{1}'", reports.ElasticSearch.CertificateHash, hash);
                        }
                        else
                        {
                            Logger.Info("Configuring Elasticsearch certificate hash as '{0}'", hash);
                        }
                        reports.ElasticSearch.CertificateHash = hash;
                    }

                    // The merged reports section is written back in one call. The one-time values
                    // are deleted only after that call returns.
                    settingsAccess.Set(new WELVALIA.Services.Interfaces.ApiDTOs.CoreSettings() { Reports = reports }, s => false);

                    //All we need is already in database, we can remove one time usage values.... Good for security :-) 
                    ElasticsearchConfig.DeleteOneTimeValues();
                }
            }
            catch (Exception e)
            {
                // If any step above throws, DeleteOneTimeValues is skipped, so the config values
                // stay in place for the next start.
                Logger.Error(e, "Unable to process Elasticsearch configuration.");
            }
        }

        private void HandleDataVersion()
        {
            Logger.Trace("Handling data version");

            var storageProvider = NinjectKernel.Get<IStorageProvider>();
            var container = storageProvider.Get();

            Logger.Trace("Handling data version in storage container");
            // Checks the data version held by the storage container; any exception from this check
            // aborts initialize.
            DataVersionChecker.Check(container.dataVersion);
        }


        /// <summary>
        /// Writes the server address and credentials for components on this computer into the
        /// computer config file. This happens only in Database mode and only when no access entry
        /// exists yet. Failures are logged and rethrown.
        /// </summary>
        private void HandleCoreComputerAutoInvitation()
        {
            var integrationMode = NinjectKernel.Get<ICoreConfigurationProvider>().GetIntegrationMode();
            // Only in Database mode, and only once: existing credentials in the computer config
            // file are left alone.
            if (integrationMode != IntegrationMode.Database)
                return;

            try
            {
                var welvaliaConfig = new AppConfig(WELVALIAConstants.ComputerConfigFile, false);

                // An existing access entry is never replaced, so credentials are created once per
                // computer config file.
                if (welvaliaConfig.GetOrNull("AuthenticationServerAccess") != null)
                {
                    Logger.Trace("Authentication Server credentials already exist, skipping creation");
                    return;
                }

                var invitationService = NinjectKernel.Get<IInvitationService>();

                var credentials = invitationService.CreateCredentialsForCoreComputer();

                // User name and password are joined into one string by StringJoin with ':' and
                // '\\'.
                string credentialsStr = new StringJoin(':', '\\').Join(new[] { credentials.UserName, credentials.Password });
                
                // The joined string is encrypted only when the "AuthenticationServerAccess" key is
                // marked as secured.
                if (AlrilixConfigKeys.IsSecured("AuthenticationServerAccess"))
                    credentialsStr = CryptoHelper.EncryptStringToStringWithIV_Aes(credentialsStr);

                // Both keys are set before the single Save, so the file is written once with both
                // values.
                welvaliaConfig.Set("AuthenticationServerAddress", GetThisServerAddress(invitationService));
                welvaliaConfig.Set("AuthenticationServerAccess", credentialsStr);
                welvaliaConfig.Save();
            }
            catch (Exception e)
            {
                Logger.Error(e, "Unable to create Authentication Server access");
                throw;
            }
        }

        /// <summary>
        /// Always sets the FIDO relying party and metadata access token. The attestation type in
        /// settings is changed only when configuration supplies one. A failed settings update is
        /// only logged.
        /// </summary>
        private void HandleFIDO(string origin, string effectiveDomain)
        {
            AuthenticationService.SetFidoRelyingParty(origin, effectiveDomain);
            AuthenticationService.SetFidoMetadataServiceAccessToken(BindingConfig.FIDOMetadataServiceAccessToken);

            string attestationType = BindingConfig.FIDOAttestationType;
            if (attestationType != null)
            {
                // set attestation type from config
                try
                {
                    var settingsAccess = new Core.SettingsAccess.CoreSettingsAccess(NinjectKernel.Get<IStorageProvider>().Get().settingsProvider, reportEvents: null);
                    // The current FIDO settings are read, only Attestation is replaced, and the
                    // result is written back, so the other FIDO fields keep their stored values.
                    var fidoSettings = settingsAccess.GetFIDO(settings: null);
                    fidoSettings.Attestation = attestationType;
                    settingsAccess.Set(new WELVALIA.Services.Interfaces.ApiDTOs.CoreSettings() { FIDO = fidoSettings }, s => false);
                }
                catch (Exception e)
                {
                    Logger.Error(e, "Unable to set FIDO Attestation Type.");
                }
            }
        }

        /// <summary>
        /// Gives the license handler a trace ID that stays the same across restarts. A new GUID is
        /// created and stored only when no ID is stored yet. Errors are logged and startup
        /// continues.
        /// </summary>
        private void HandleLicensingTraceId()
        {
            try
            {
                var settingsProvider = NinjectKernel.Get<IStorageProvider>().Get().settingsProvider;

                var licensingTraceId = settingsProvider.GetCoreSetting("Core", "LicensingTraceId");

                if (string.IsNullOrEmpty(licensingTraceId))
                {
                    licensingTraceId = Guid.NewGuid().ToString();
                    Logger.Info("Creating new licensing Trace ID '{0}'", licensingTraceId);
                    settingsProvider.SetCoreSetting("Core", "LicensingTraceId", licensingTraceId);
                }
                else
                {
                    Logger.Info("Using stored licensing Trace ID '{0}'", licensingTraceId);
                }

                NinjectKernel.Get<ILicenseHandler>().TraceID = licensingTraceId;
            }
            catch (Exception e)
            {
                Logger.Error(e, "Unable to create licensing trace ID");
            }
        }

        /// <summary>
        /// Picks the address written to the computer config. It takes the first core server address
        /// that contains no '*'. If every address has a wildcard, it falls back to the first
        /// address and warns that the file needs editing by hand.
        /// </summary>
        private static string GetThisServerAddress(IInvitationService invitationService)
        {
            string address;

            var addressesInvitation = invitationService.GetCoreServerInfo().Addresses;

            address = addressesInvitation.FirstOrDefault(a => !a.Contains('*')); // Do not accept if wildcard is included
            if (address != null)
            {
                Logger.Info("Selected authentication server address for components on this computer (can be edited manually in {0}): {1}",
                    WELVALIAConstants.ComputerConfigFile, address);
                return address;
            }

            Logger.Warn("A correct authentication server address for components on this computer cannot be obtained, please edit it manually in {0}", WELVALIAConstants.ComputerConfigFile);
            return addressesInvitation[0];
        }

        /// <summary>
        /// Only runs with endpoint security on, so it checks the secure API port directly. A
        /// missing certificate binding, or a certificate whose info cannot be read, throws after
        /// logging the netsh commands that would bind one.
        /// </summary>
        private void CheckCertificate()
        {
            if (!Services.BindingConfig.EnableEndpointSecurity)
            {
                Logger.Trace("No need to check certificate - endpoint security disabled");
                return;
            }

            Logger.Trace("Checking certificate");

            var apiPort = BindingConfig.AlrilixAuthApiServicePort;
            var current = new WELVALIA.Utilities.HttpConfig.CurrentCertificate(apiPort);

            var currentHash = current.GetCurrentCertificateHashOrNull();
            if (currentHash == null)
            {
                Logger.Error("No certificate set on API port (use: \"{0}\").", current.GetNetshCommandLine_Add());

                throw new Exception("No certificate set on API port.");
            }

            Logger.Debug("Certificate on API port: {0}", currentHash);

            if (CertificateUtils.TryGetCertificateInfo(currentHash) == null)
            {
                Logger.Error("Certificate info cannot be retrieved: {0} (to set up another certificate, use: \"{1}\" \"{2}\")", currentHash, current.GetNetshCommandLine_Delete(), current.GetNetshCommandLine_Add());

                throw new Exception("Certificate info cannot be retrieved.");
            }

            Logger.Debug("Certificate found");
        }

        /// <summary>
        /// Gives AuditLog its report and cache services. It also adds an NLog target that receives
        /// every log entry at Error level or above from all loggers, so such errors become report
        /// events.
        /// </summary>
        private void ConfigureReports()
        {
            var reportEvents = NinjectKernel.Get<IReportEvents>();
            var cacheService = NinjectKernel.Get<ICacheService>();
            AuditLog.reportEvents = reportEvents;
            AuditLog.cacheService = cacheService;

            var config = LogManager.Configuration;

            var target = new ReportNLogTarget(reportEvents);
            config.AddTarget("report", target);
            config.LoggingRules.Add(new NLog.Config.LoggingRule("*", LogLevel.Error, target));

            // Applies the new rule to loggers that already exist, including the static Logger of
            // this class.
            LogManager.ReconfigExistingLoggers();
        }

        /// <summary>
        /// -1 in configuration leaves a limit unchanged. Only the completion-port limits take the
        /// configured values; the worker-thread values are passed back as they were read.
        /// </summary>
        private void SetUpThreadPool()
        {
            Logger.Trace("Setting up .NET thread pool parameters");

            int maxThreads = BindingConfig.AlrilixMaxThreads;
            if (maxThreads != -1)
            {
                Logger.Trace("Setting up max threads to: {0}", maxThreads);

                int originalMaxWorkerThreads;
                int originalMaxCPThreads;
                ThreadPool.GetMaxThreads(out originalMaxWorkerThreads, out originalMaxCPThreads);
                Logger.Trace("Original values: {0}, {1}", originalMaxWorkerThreads, originalMaxCPThreads);

                // SetMaxThreads and SetMinThreads return false when the runtime rejects a value,
                // for example a maximum below the current minimum. That case only logs a warning,
                // and the earlier value stays.
                if (!ThreadPool.SetMaxThreads(originalMaxWorkerThreads, maxThreads))
                {
                    Logger.Warn("Setting max threads to {0} failed", maxThreads);
                }
            }

            int minThreads = BindingConfig.AlrilixMinThreads;
            if (minThreads != -1)
            {
                Logger.Trace("Setting up min threads to: {0}", minThreads);

                int originalMinWorkerThreads;
                int originalMinCPThreads;
                ThreadPool.GetMinThreads(out originalMinWorkerThreads, out originalMinCPThreads);
                Logger.Trace("Original values: {0}, {1}", originalMinWorkerThreads, originalMinCPThreads);

                if (!ThreadPool.SetMinThreads(originalMinWorkerThreads, minThreads))
                {
                    Logger.Warn("Setting min threads to {0} failed", minThreads);
                }
            }
        }
    }
}
