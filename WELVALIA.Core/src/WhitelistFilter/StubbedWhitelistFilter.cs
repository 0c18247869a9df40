/*
 * Whitelist filter that ignores the address and component and answers every query with one
 * configurable value, which is false until set. IsOneIp always answers false.
 */
using System.Collections.Concurrent;
using WELVALIA.Utilities.Collections;
using WELVALIA.Services.Interfaces;
using NLog;

namespace WELVALIA.Core.WhitelistFilter
{
    public class StubbedWhitelistFilter : IWhitelistFilter
    {
        private readonly object _lock = new object();
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        private bool constIsInWhitelist = false;


        public StubbedWhitelistFilter()
        {

        }

        /// <summary>
        /// Write-only. It takes the same lock as the reads, so each IsInWhitelist call sees the
        /// latest value set.
        /// </summary>
        public bool ConstIsInWhitelist { set{ lock(_lock){ constIsInWhitelist = value; } } }
        

        public bool IsInWhitelist(string ip, string componentType)
        {
            lock (_lock)
            {
                Logger.Trace("Is {0} in whitelist? Returning constant '{1}'", ip, constIsInWhitelist);
                return constIsInWhitelist;
            }
        }

        public bool IsOneIp(string ipOrList)
        {
            return false;
        }
    }
}
