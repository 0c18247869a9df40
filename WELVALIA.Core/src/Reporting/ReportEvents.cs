using System;
using System.Net;

namespace WELVALIA.Core.Reporting
{
    /// <summary>
    /// Event reporting in Elasticsearch. This part holds the aliveness ping the installer uses
    /// while it waits for a freshly (re)started Elasticsearch.
    /// </summary>
    public partial class ReportEvents
    {
        /// <summary>
        /// True when Elasticsearch answers at the address at all (any HTTP status, as the search
        /// guard may refuse the anonymous request); its certificate is accepted when it passes
        /// validation or has the given hash.
        /// </summary>
        public static bool CheckElasticSearchAlivenessPing(string address, string certificateHash)
        {
            try
            {
                var request = (HttpWebRequest)WebRequest.Create(address);
                request.Method = "HEAD";
                request.Timeout = 5000;
                request.ServerCertificateValidationCallback = (sender, certificate, chain, sslPolicyErrors) =>
                    sslPolicyErrors == System.Net.Security.SslPolicyErrors.None ||
                    (!string.IsNullOrEmpty(certificateHash) && certificate.GetCertHashString().Equals(certificateHash, StringComparison.OrdinalIgnoreCase));
                using (request.GetResponse())
                {
                    return true;
                }
            }
            catch (WebException ex) when (ex.Response != null)
            {
                ex.Response.Dispose();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
