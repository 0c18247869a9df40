using System;
using System.Linq;

namespace WELVALIA.Utilities.HttpConfig
{
    /// <summary>
    /// The certificate http.sys has bound to a port on all addresses (0.0.0.0:port), as netsh
    /// shows it, and the netsh command lines that change that binding.
    /// </summary>
    public class CurrentCertificate
    {
        private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();

        private readonly int port;

        public CurrentCertificate(int port)
        {
            this.port = port;
        }

        private string IpPort
        {
            get { return "ipport=0.0.0.0:" + port; }
        }

        /// <summary>
        /// The bound certificate's hash (thumbprint), or null when the port has no binding or netsh
        /// cannot be run.
        /// </summary>
        public string GetCurrentCertificateHashOrNull()
        {
            ExternalCommandExecution.Result result;
            try
            {
                result = ExternalCommandExecution.Run("netsh", "http show sslcert " + IpPort);
            }
            catch (Exception e)
            {
                Logger.Warn(e, "Unable to run netsh");
                return null;
            }

            if (result.ExitCode != 0)
                return null;

            return (result.StandardOutput ?? "").Split('\n')
                .Select(line => line.Split(new[] { ':' }, 2))
                .Where(parts => parts.Length == 2 && parts[0].Trim().Equals("Certificate Hash", StringComparison.OrdinalIgnoreCase))
                .Select(parts => parts[1].Trim().ToUpperInvariant())
                .FirstOrDefault(hash => hash.Length > 0);
        }

        public string GetNetshCommandLine_Add()
        {
            return "netsh http add sslcert " + IpPort + " certhash=<certificate thumbprint> appid={<application GUID>}";
        }

        public string GetNetshCommandLine_Delete()
        {
            return "netsh http delete sslcert " + IpPort;
        }
    }
}
