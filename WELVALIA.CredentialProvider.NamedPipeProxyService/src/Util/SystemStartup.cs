using System;

namespace WELVALIA.CredentialProvider.NamedPipeProxyService.Util {
    public static class SystemStartup {
        /// <summary>
        /// Environment.TickCount counts milliseconds since the system started; the first 10 minutes
        /// of uptime count as startup.
        /// </summary>
        public static bool IsInSystemStartup() {
            var uptime = TimeSpan.FromMilliseconds(Environment.TickCount);
            return uptime < TimeSpan.FromMinutes(10);
        }
    }
}
