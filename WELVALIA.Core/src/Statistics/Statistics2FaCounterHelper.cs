/*
 * Turns the counts array held by IStatisticsService into stored peaks over windows of 1, 60 and
 * 3600 entries (the second, minute and hour frames) plus a running day total, and hands them back
 * for reporting. SaveAndFlush reads the array, flushes the service, and raises a stored peak only
 * when the new window maximum is higher. GetStart2FaCounters reads and flushes the service, reads
 * the stored frames, and then clears the scope. Each reported day total therefore covers the time
 * since the previous report.
 */
using WELVALIA.Core.Settings;
using WELVALIA.Services.Interfaces;
using WELVALIA.Services.Interfaces.Services;
using WELVALIA.Services.Interfaces.StringEnums;
using System.Collections.Generic;
using System.Linq;

namespace WELVALIA.Core.Statistics
{
    /// <summary>
    /// Keeps the peak 2FA start counts per second, minute and hour, plus a running day total, in
    /// the Start2FaCounters settings scope.
    /// </summary>
    public class Statistics2FaCounterHelper
    {
        public static void SaveAndFlush(IStatisticsService statisticsService, ISettingsProvider settingsProvider)
        {
            // If either argument is null, nothing is read, flushed or stored.
            if (statisticsService != null && settingsProvider != null)
            {
                // The peaks come from the array read before the flush, and the sum returned by the
                // flush is added to the day total.
                int[] counters = statisticsService.GetStatistics2FaCounters();

                int newCount = statisticsService.FlushStatistics2FaCountersGetSum();

                int maxSoFar = GetMax(counters, 1);
                int maxMinuteSoFar = GetMax(counters, 60);
                int maxHourSoFar = GetMax(counters, 3600);

                string strSoFar = settingsProvider.GetCoreSetting(SettingsScope.Start2FaCounters.GetStringValue(), "start2fa_second_frame");
                string strMinuteSoFar = settingsProvider.GetCoreSetting(SettingsScope.Start2FaCounters.GetStringValue(), "start2fa_minute_frame");
                string strHourSoFar = settingsProvider.GetCoreSetting(SettingsScope.Start2FaCounters.GetStringValue(), "start2fa_hour_frame");
                string strDaySoFar = settingsProvider.GetCoreSetting(SettingsScope.Start2FaCounters.GetStringValue(), "start2fa_day_frame");

                // TryParse leaves 0 for a missing or non-numeric setting, so the first save writes
                // any positive peak.
                int.TryParse(strSoFar, out var intSoFar);
                int.TryParse(strMinuteSoFar, out var intMinuteSoFar);
                int.TryParse(strHourSoFar, out var intHourSoFar);
                int.TryParse(strDaySoFar, out var intDaySoFar);

                // Each peak only ever grows, because it is written only when the new window
                // maximum beats the stored one. For example, stored 5 with a new 7 writes 7, while
                // stored 9 keeps 9.
                if (intSoFar < maxSoFar)
                {
                    settingsProvider.SetCoreSetting(SettingsScope.Start2FaCounters.GetStringValue(), "start2fa_second_frame", maxSoFar.ToString());
                }

                if (intMinuteSoFar < maxMinuteSoFar)
                {
                    settingsProvider.SetCoreSetting(SettingsScope.Start2FaCounters.GetStringValue(), "start2fa_minute_frame", maxMinuteSoFar.ToString());
                }

                if (intHourSoFar < maxHourSoFar)
                {
                    settingsProvider.SetCoreSetting(SettingsScope.Start2FaCounters.GetStringValue(), "start2fa_hour_frame", maxHourSoFar.ToString());
                }

                // The day frame accumulates instead: stored 40 plus a flushed sum of 3 writes 43.
                // Nothing is written while the total is 0.
                if ((intDaySoFar + newCount) > 0)
                {
                    settingsProvider.SetCoreSetting(SettingsScope.Start2FaCounters.GetStringValue(), "start2fa_day_frame", (intDaySoFar + newCount).ToString());
                }
            }
        }

        /// <summary>
        /// Returns the largest sum of take consecutive entries using a sliding window. For
        /// [1,2,3,0] with take 2, the first window is 3, then 3-1+3=5, then 5-2+0=3, so the result
        /// is 5. If the array has no more than take entries, the loop does not run and the whole
        /// sum is returned.
        /// </summary>
        public static int GetMax(int[] array, int take)
        {
            if (take == 1)
            {
                return array.Max();
            }

            int sum = array.Take(take).Sum();
            int max = sum;
            for (int i = 0; i < array.Length - take; i++)
            {
                sum = sum - array[i] + array[i + take];
                if (sum > max)
                {
                    max = sum;
                }
            }
            return max;
        }

        public static Dictionary<string, int> GetStart2FaCounters(IStatisticsService statisticsService, ISettingsProvider settingsProvider)
        {
            int[] counters = statisticsService.GetStatistics2FaCounters();
            // The array is read before the flush, so the counts just flushed still enter the day
            // total below.
            statisticsService.FlushStatistics2FaCounters();

            string strSoFar = settingsProvider.GetCoreSetting(SettingsScope.Start2FaCounters.GetStringValue(), "start2fa_second_frame");
            string strMinuteSoFar = settingsProvider.GetCoreSetting(SettingsScope.Start2FaCounters.GetStringValue(), "start2fa_minute_frame");
            string strHourSoFar = settingsProvider.GetCoreSetting(SettingsScope.Start2FaCounters.GetStringValue(), "start2fa_hour_frame");
            string strDaySoFar = settingsProvider.GetCoreSetting(SettingsScope.Start2FaCounters.GetStringValue(), "start2fa_day_frame");

            // Removing the scope resets all four frames, so the next SaveAndFlush starts from 0
            // for the peaks and for the day total.
            settingsProvider.RemoveScope(SettingsScope.Start2FaCounters.GetStringValue());

            int.TryParse(strSoFar, out var intSoFar);
            int.TryParse(strMinuteSoFar, out var intMinuteSoFar);
            int.TryParse(strHourSoFar, out var intHourSoFar);
            int.TryParse(strDaySoFar, out var intDaySoFar);
            // Only the day total takes in the counts read above; the three peak values are
            // returned exactly as stored.
            intDaySoFar += counters.Sum();

            return new Dictionary<string, int>() { { "start2fa_second_frame", intSoFar }, { "start2fa_minute_frame", intMinuteSoFar }, { "start2fa_hour_frame", intHourSoFar }, { "start2fa_day_frame", intDaySoFar } };
        }
    }
}
