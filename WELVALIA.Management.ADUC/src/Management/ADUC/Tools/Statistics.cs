/*
 * Sends one "aduc_counter" event whose integer property "aduc_" plus the key is set to 1; for
 * example, key "open" sends "aduc_open" = 1. Any exception is logged and swallowed, so callers
 * never see it.
 */
using WELVALIA.Services.Interfaces.DTOs;
using WELVALIA.Services.Connector;
using System;
using NLog;

namespace WELVALIA.Management.ADUC.Tools
{
    static public class Statistics
    {
        static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        static public void SendStatistic(string key)
        {
            try
            {
                StatsEventData statData = new StatsEventData();
                statData.Name = "aduc_counter";
                statData.IntegerProperties.Add("aduc_" + key, 1);
                Connector.Instance.ApiService_Management.SendEvent(statData);
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Exception while attempting to send event data");
            }
        }
    }
}
