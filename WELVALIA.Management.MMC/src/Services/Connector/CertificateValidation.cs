/*
 * Controls how TLS server certificates are judged for the whole process by swapping the single
 * ServicePointManager validation callback between three modes, or by clearing it to get normal
 * chain checks back. Each Prepare method first replaces the shared Reported record, then installs
 * a callback that treats a certificate specially only when one of its names matches the host of
 * the given core address. Every other connection keeps the system verdict. The accept-and-report
 * mode lets a caller connect once and then read the seen thumbprint and validity through the
 * Reported_ accessors, so that a later mode can pin that thumbprint. Because the callback and the
 * record are static, the last Prepare call applies to all connections.
 */
using System;
using System.Linq;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Text.RegularExpressions;
using WELVALIA.Utilities;
using NLog;

namespace WELVALIA.Services.Connector
{
    public static class CertificateValidation
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Mutable record that the accept-and-report callback fills in; its flags stay false and
        /// Hash stays null until a handshake is seen.
        /// </summary>
        public class Reported
        {
            public bool OurConnectionSeen;
            public bool OtherConnectionSeen;
            public bool CertValid;
            public string Hash;
        }

        /// <summary>
        /// Null until the first Prepare or RevertToDefault call, and the Reported_ accessors throw
        /// while it is null. It is replaced with a fresh instance on every mode change, so results
        /// from an earlier mode never carry over.
        /// </summary>
        private static Reported reported;

        public static void RevertToDefault()
        {
            Logger.Trace("Reverting to default (will validate certificates normally)");
            ResetReported();
            // Null restores the framework's default certificate validation.
            ServicePointManager.ServerCertificateValidationCallback = null;
        }

        public static void PrepareAcceptAndReport(string coreAddress)
        {
            // Checked before anything is installed, so a bad address leaves the previous callback
            // and record in place.
            if (string.IsNullOrEmpty(coreAddress))
                throw new Exception("Invalid core address");

            Logger.Trace("Will accept all certificates and report their hash");
            ResetReported();
            // The callback runs for every TLS handshake in the process, not only for handshakes
            // with the core.
            ServicePointManager.ServerCertificateValidationCallback = (s, cert, chain, err) =>
            {
                Logger.Trace("Checking certificate (PrepareAcceptAndReport)");

                var systemValid = (err == System.Net.Security.SslPolicyErrors.None);
                Logger.Trace("Is valid: {0}", systemValid);
                var certv2 = new X509Certificate2(cert);

                // For the core, the certificate is accepted whatever its chain errors, and its
                // validity and thumbprint are recorded; a later matching handshake overwrites the
                // earlier values.
                if (IsConnectionToCore(coreAddress, certv2))
                {
                    Logger.Trace("Is our connection");
                    reported.OurConnectionSeen = true;
                    reported.CertValid = systemValid;
                    reported.Hash = certv2.Thumbprint;
                    Logger.Trace("Reported: valid: {0}, hash: {1}", reported.CertValid, reported.Hash);
                    return true;
                }

                // Non-core connections are only flagged and get the system verdict, which is what
                // lets Reported_OnlyOtherConnectionSeen detect that the core was never matched.
                reported.OtherConnectionSeen = true;
                Logger.Trace("Is not our connection");
                return systemValid;
            };
        }

        public static void PrepareValidateByHash(string coreAddress, string allowedHash)
        {
            if (string.IsNullOrEmpty(coreAddress))
                throw new Exception("Invalid core address");
            if (string.IsNullOrEmpty(allowedHash))
                throw new Exception("Invalid allowed hash");

            Logger.Trace("Will validate certificates by hash, too: {0}", allowedHash);
            ResetReported();
            ServicePointManager.ServerCertificateValidationCallback = (s, cert, chain, err) =>
            {
                Logger.Trace("Checking certificate (PrepareValidateByHash)");

                var systemValid = (err == System.Net.Security.SslPolicyErrors.None);
                Logger.Trace("Is valid: {0}", systemValid);
                var certv2 = new X509Certificate2(cert);

                if (IsConnectionToCore(coreAddress, certv2))
                {
                    Logger.Trace("Is our connection");

                    // A chain that validates normally is accepted before any thumbprint
                    // comparison, so the allowed hash matters only when system validation fails.
                    if (systemValid)
                        return true;

                    // The comparison ignores case, so an allowed hash "ab12" matches the
                    // thumbprint "AB12".
                    var byHash = certv2.Thumbprint.ToLowerInvariant() == allowedHash.ToLowerInvariant();
                    Logger.Trace("Is valid by hash: {0}", byHash);
                    return byHash;
                }

                Logger.Trace("Is not our connection");
                return systemValid;
            };
        }

        public static void PrepareValidateByHashAndAddToStore(string coreAddress, string allowedHash)
        {
            if (string.IsNullOrEmpty(coreAddress))
                throw new Exception("Invalid core address");
            if (string.IsNullOrEmpty(allowedHash))
                throw new Exception("Invalid allowed hash");

            Logger.Trace("Will validate certificates by hash, too (and validated certificate will be added to store): {0}", allowedHash);
            ResetReported();
            ServicePointManager.ServerCertificateValidationCallback = (s, cert, chain, err) =>
            {
                Logger.Trace("Checking certificate (PrepareValidateByHashAndAddToStore)");

                var systemValid = (err == System.Net.Security.SslPolicyErrors.None);
                Logger.Trace("Is valid: {0}", systemValid);
                var certv2 = new X509Certificate2(cert);

                if (IsConnectionToCore(coreAddress, certv2))
                {
                    Logger.Trace("Is our connection");

                    if (systemValid)
                        return true;

                    var byHash = certv2.Thumbprint.ToLowerInvariant() == allowedHash.ToLowerInvariant();
                    Logger.Trace("Is valid by hash: {0}", byHash);

                    // Only a certificate that matched by hash is added to the local machine
                    // TrustedPeople store, and after that the callback returns true.
                    if (byHash)
                    {
                        Logger.Trace("Adding to store: {0}", certv2.Thumbprint);
                        // The label is set on this in-memory certificate before Add, so the store
                        // entry carries it.
                        certv2.FriendlyName = "ALRILIX Authentication Server";
                        var store = new X509Store(StoreName.TrustedPeople, StoreLocation.LocalMachine);
                        Logger.Trace("Opening store");
                        // If Open throws, the exception leaves the callback without entering the
                        // try. The finally only guarantees that a store that opened successfully
                        // gets closed, even when Add fails.
                        store.Open(OpenFlags.ReadWrite);
                        try
                        {
                            Logger.Trace("Adding");
                            store.Add(certv2);
                        }
                        finally
                        {
                            Logger.Trace("Closing");
                            store.Close();
                        }
                        Logger.Info("Certificate added to store: {0}", certv2.Thumbprint);
                        return true;
                    }

                    // Reached only when byHash is false, so this always rejects.
                    return byHash;
                }

                Logger.Trace("Is not our connection");
                return systemValid;
            };
        }

        /// <summary>
        /// True only when some handshake happened and none of them matched the core host.
        /// </summary>
        public static bool Reported_OnlyOtherConnectionSeen()
        {
            if (reported == null)
                throw new Exception("Invalid state - no reported object");

            return !reported.OurConnectionSeen && reported.OtherConnectionSeen;
        }

        /// <summary>
        /// Only the accept-and-report mode ever sets OurConnectionSeen, so after the other modes
        /// this always throws.
        /// </summary>
        public static bool Reported_IsCertValid()
        {
            if (reported == null)
                throw new Exception("Invalid state - no reported object");
            if (!reported.OurConnectionSeen)
                throw new Exception("Invalid state - our connection not seen");
            Logger.Trace("Reported cert valid: {0}", reported.CertValid);
            return reported.CertValid;
        }

        /// <summary>
        /// Same preconditions as Reported_IsCertValid. A null Hash gets its own error, because a
        /// core handshake may have recorded a certificate without a thumbprint.
        /// </summary>
        public static string Reported_GetHash()
        {
            if (reported == null)
                throw new Exception("Invalid state - no reported object");
            if (!reported.OurConnectionSeen)
                throw new Exception("Invalid state - our connection not seen");
            if (reported.Hash == null)
                throw new Exception("No hash reported");
            Logger.Trace("Reported hash: {0}", reported.Hash);
            return reported.Hash;
        }

        /// <summary>
        /// Matches the core host against every name that CertificateUtils.GetCertificateInfo
        /// returns, lowercasing both sides; the port is ignored. Example: the address
        /// "core.example.local:443" gives the host "core.example.local", which the certificate name
        /// "*.example.local" matches.
        /// </summary>
        private static bool IsConnectionToCore(string coreAddress, X509Certificate2 receivedCertificate)
        {
            Logger.Trace("Is our connection? {0}", coreAddress);

            Logger.Trace("Received certificate: {0}", receivedCertificate.Thumbprint);
            var receivedCertInfo = CertificateUtils.GetCertificateInfo(receivedCertificate);

            var core = HostnameAndPort.TryParse(coreAddress.ToLowerInvariant());
            // Because this runs inside the validation callback, an unparsable address raises its
            // error during each handshake, not when the mode is prepared.
            if (core == null)
            {
                Logger.Trace("Unable to parse core address: {0}", coreAddress);
                throw new Exception("Unable to parse core address");
            }
            var host = core.Hostname;
            Logger.Trace("Host from URI: {0}", host);

            foreach (var nameFromCert in receivedCertInfo.Names)
            {
                Logger.Trace("Name from certificate: {0}", nameFromCert);

                // '*' becomes '.*', which can span dots: "*.example.local" also matches
                // "a.b.example.local", and a bare "*" matches any host.
                var n = WildcardToRegex(nameFromCert.ToLowerInvariant());
                if (n.IsMatch(host))
                {
                    Logger.Trace("Is our connection: {0}", coreAddress);
                    return true;
                }
            }

            Logger.Trace("Is not our connection: {0}", coreAddress);
            return false;
        }

        private static Regex WildcardToRegex(string value)
        {
            // Escaping first makes every other character literal. Escape turns '*' into "\*",
            // which Replace then swaps for ".*", and the anchors force a match of the whole host.
            return new Regex("^" + Regex.Escape(value).Replace("\\*", ".*") + "$");
        }

        private static void ResetReported()
        {
            reported = new Reported();
        }
    }
}
