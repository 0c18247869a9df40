using System;
using System.Diagnostics;

namespace WELVALIA.Core.Servers
{
    /// <summary>
    /// Identifies this server process among the servers: the discovery answer carries it, and the
    /// server finder marks the server whose answer carries the same id as the active one.
    /// </summary>
    public static class ProcessId
    {
        public static string CreateProcessId()
        {
            return Environment.MachineName + "/" + Process.GetCurrentProcess().Id;
        }
    }
}
