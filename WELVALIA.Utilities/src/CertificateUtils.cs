using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using NLog;
using Org.BouncyCastle.X509;

namespace WELVALIA.Utilities
{
    /// <summary>
    /// Names, expiry and thumbprint of a certificate, read from the certificate itself, from the
    /// local machine store, or from a TLS server.
    /// </summary>
    public static class CertificateUtils
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private const int SubjectAltNameDns = 2;
        private const int SubjectAltNameIp = 7;

        public class CertificateInfo
        {
            /// <summary>
            /// DNS names and IP addresses of the subject alternative name, or the subject's common
            /// name when there are none.
            /// </summary>
            public List<string> Names;
            public DateTime NotAfter;
            public string Thumbprint;
        }

        public static CertificateInfo GetCertificateInfo(X509Certificate2 certificate)
        {
            var names = new List<string>();
            var altNames = new X509CertificateParser().ReadCertificate(certificate.RawData).GetSubjectAlternativeNames();
            if (altNames != null)
            {
                foreach (IList altName in altNames)
                {
                    var type = Convert.ToInt32(altName[0]);
                    var value = altName[1] as string;
                    if (string.IsNullOrEmpty(value))
                        continue;
                    if (type == SubjectAltNameDns)
                        names.Add(value);
                    // The parser gives an IP address as "#" and the hex of its bytes.
                    else if (type == SubjectAltNameIp)
                        names.Add(value.StartsWith("#") ? new IPAddress(HexString.HexStringToBytes(value.Substring(1))).ToString() : value);
                }
            }
            if (names.Count == 0)
            {
                var commonName = certificate.GetNameInfo(X509NameType.SimpleName, false);
                if (!string.IsNullOrEmpty(commonName))
                    names.Add(commonName);
            }

            return new CertificateInfo
            {
                Names = names.Distinct(StringComparer.OrdinalIgnoreCase).ToList(),
                NotAfter = certificate.NotAfter,
                Thumbprint = certificate.Thumbprint
            };
        }

        /// <summary>
        /// Looks the thumbprint up in the local machine's personal store; null when it is not
        /// there or the store cannot be read.
        /// </summary>
        public static CertificateInfo TryGetCertificateInfo(string thumbprint)
        {
            try
            {
                var store = new X509Store(StoreName.My, StoreLocation.LocalMachine);
                store.Open(OpenFlags.ReadOnly | OpenFlags.OpenExistingOnly);
                try
                {
                    var found = store.Certificates.Find(X509FindType.FindByThumbprint, thumbprint, false);
                    return found.Count == 0 ? null : GetCertificateInfo(found[0]);
                }
                finally
                {
                    store.Close();
                }
            }
            catch (Exception ex)
            {
                Logger.Debug(ex, "Unable to read certificate {0}", thumbprint);
                return null;
            }
        }

        /// <summary>
        /// Connects to the host and port of the URL (443 for https without a port) and reads the
        /// certificate the server presents; the certificate is not validated. Throws when the
        /// server cannot be reached.
        /// </summary>
        public static CertificateInfo GetCertificateInfoFromUrl(string url)
        {
            var uri = new Uri(url);
            var port = uri.Port;
            Logger.Trace("Getting certificate from {0}:{1}", uri.Host, port);

            using (var client = new TcpClient(uri.Host, port))
            using (var ssl = new SslStream(client.GetStream(), false, (sender, cert, chain, errors) => true))
            {
                ssl.AuthenticateAsClient(uri.Host);
                if (ssl.RemoteCertificate == null)
                    return null;
                return GetCertificateInfo(new X509Certificate2(ssl.RemoteCertificate));
            }
        }
    }
}
