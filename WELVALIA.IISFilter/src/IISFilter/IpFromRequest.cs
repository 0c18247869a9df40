using WELVALIA.Utilities;
using System;
using System.Web;

namespace WELVALIA.IISFilter
{
    class IpFromRequest
    {
        private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();

        public static string getIPAddress(HttpRequest request, string componentType)
        {
            // Defaults to the direct peer address; it is replaced only when a forwarded header is
            // read below.
            string ipAddress = request.UserHostAddress;
            string header = null;

            // handle X-Forwarded-For header
            if (componentType == "iis_owa" || componentType == "iis_owa_ctrl_panel")
            {
                // OWA on EMS exchange commucates with port 444 on the PROXY excchange server.
                // on proxy the msExchProxyUri claim is added and the original IP address is in the X-Forwarded-For header.

                string exchangeServerDetected = request.Headers["msExchProxyUri"];
                // The forwarded header is read only when the Exchange proxy marker header is
                // present; both are plain request headers, so a client that reaches this site
                // directly can send them too.
                if (!String.IsNullOrEmpty(exchangeServerDetected))
                {
                    // Exchange sets X-Forwarded-For when using proxying, use it instead of the REMOTE_ADDR
                    header = request.Headers["X-Forwarded-For"];
                }
                else
                {
                    Logger.Warn("OWA whitelisting might not work");
                }
            }

            if (string.IsNullOrEmpty(header))
            {
                return ipAddress;
            }
            else if (header.IndexOf(",") > 0)
            {
                // There are multiple addresses specified, get the last one
                string[] addresses = header.Split(',');
                // Split always yields at least one element, so this branch is a guard only.
                if (addresses.Length == 0)
                {
                    return ipAddress;
                }
                return addresses[addresses.Length - 1].Trim();
            }
            else
            {
                return header;
            }
        }
    }
}
