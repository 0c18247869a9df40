/*
 * Closes a WCF client channel and swallows any exception from Close, logging it at trace level
 * only. Callers can close channels in finally blocks without an error from Close replacing the
 * call's own result or exception.
 */
using System;
using System.ServiceModel;
using NLog;

namespace WELVALIA.Services.Connector
{
    internal static class WcfUtils
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public static void Close(IClientChannel channel)
        {
            try
            {
                Logger.Trace("Closing WCF channel");
                channel.Close();
                Logger.Trace("WCF channel closed");
            }
            catch (Exception ex)
            {
                Logger.Trace(ex, "An error occurred while closing WCF channel. The error will be ignored.");
            }
        }
    }
}
