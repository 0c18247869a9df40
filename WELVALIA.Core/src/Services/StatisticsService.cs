using System;
using System.Collections.Generic;
using System.Linq;
using WELVALIA.Core.Statistics;
using WELVALIA.Core.Storage;
using WELVALIA.Core.Thrift.Api;
using WELVALIA.Services.Interfaces.DTOs;
using WELVALIA.Services.Interfaces.Services;
using NLog;

namespace WELVALIA.Core.Services
{
    /// <summary>
    /// Counts component events and 2FA starts (per second since the last flush) and sends the
    /// daily statistics to the provisioning server while the subscription is activated.
    /// </summary>
    public class StatisticsService : RetryableService, IStatisticsService
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private readonly ICounters _counters;
        private readonly IStorageProvider _storageProvider;
        private readonly ILicensingService _licensingService;
        private readonly IProvisioningServiceApi _provisioningServiceApi;

        private readonly object _lock = new object();
        private DateTime? _start2FaFrom;
        private readonly List<int> _start2FaPerSecond = new List<int>();

        public StatisticsService(ICounters counters, IStorageProvider storageProvider, ILicensingService licensingService, IProvisioningServiceApi provisioningServiceApi)
        {
            _counters = counters;
            _storageProvider = storageProvider;
            _licensingService = licensingService;
            _provisioningServiceApi = provisioningServiceApi;
        }

        /// <summary>
        /// Like the management API's SendEvent: each integer property names a counter that is
        /// incremented once.
        /// </summary>
        public void SendEvent(StatsEventData eventData)
        {
            Logger.Trace("Statistics event: {0}", eventData);
            foreach (var item in eventData.IntegerProperties)
            {
                _counters.Increment(item.Key);
            }
        }

        public void IncrementStatistics2Fa()
        {
            lock (_lock)
            {
                var now = DateTime.UtcNow;
                if (!_start2FaFrom.HasValue)
                    _start2FaFrom = now;
                var second = (int)(now - _start2FaFrom.Value).TotalSeconds;
                while (_start2FaPerSecond.Count <= second)
                    _start2FaPerSecond.Add(0);
                _start2FaPerSecond[second]++;
            }
        }

        /// <summary>
        /// One entry per second since the first start after the last flush; never empty.
        /// </summary>
        public int[] GetStatistics2FaCounters()
        {
            lock (_lock)
            {
                return _start2FaPerSecond.Count == 0 ? new[] { 0 } : _start2FaPerSecond.ToArray();
            }
        }

        public int FlushStatistics2FaCountersGetSum()
        {
            lock (_lock)
            {
                var sum = _start2FaPerSecond.Sum();
                FlushStatistics2FaCounters();
                return sum;
            }
        }

        public void FlushStatistics2FaCounters()
        {
            lock (_lock)
            {
                _start2FaPerSecond.Clear();
                _start2FaFrom = null;
            }
        }

        /// <summary>
        /// Sends the collected counters, the 2FA start peaks and the user usage, identified by the
        /// installation's licensing trace id. Nothing is sent (or cleared) before activation.
        /// </summary>
        public void SendStatistics()
        {
            if (!_licensingService.IsActivatedInternal())
            {
                Logger.Debug("Not sending statistics - subscription not activated");
                return;
            }

            var settingsProvider = _storageProvider.Get().settingsProvider;
            var values = new Dictionary<string, int>(_counters.ClearAndGet());
            foreach (var counter in Statistics2FaCounterHelper.GetStart2FaCounters(this, settingsProvider))
                values[counter.Key] = counter.Value;

            var usage = _licensingService.GetUsageInfo(false);
            values["users_active"] = usage.ActiveUsers;
            values["users_app"] = usage.AppUsers;
            values["users_sms"] = usage.SmsUsers;
            values["users_hard_token"] = usage.HardTokenUsers;
            values["users_fido"] = usage.FIDOUsers;

            var installationId = settingsProvider.GetCoreSetting("Core", "LicensingTraceId");
            Logger.Debug("Sending {0} statistics values", values.Count);
            _provisioningServiceApi.SendServerStatistics(installationId, values.Select(v => new ServerStatistic { Key = v.Key, Value = v.Value }).ToList());
        }
    }
}
