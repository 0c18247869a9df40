/*
 * Creating an instance replaces the process-wide ServicePointManager certificate callback. The new
 * callback accepts a server certificate only when there are no SSL policy errors.
 */
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;

namespace WELVALIA.Core.Thrift
{
    public class CertificationValidationOverrider
    {
        private static RemoteCertificateValidationCallback _certificateValidation;

        public CertificationValidationOverrider()
        {
            ServicePointManager.ServerCertificateValidationCallback =
                (sender, certifcate, chain, sslPolicyErrors) => sslPolicyErrors == SslPolicyErrors.None;
        }
    }
}
