/*
 * Controls how the process validates TLS server certificates by replacing the global
 * ServicePointManager callback. It records what it saw for the authentication server (the core) in
 * a shared static Reported object. Each Prepare method first resets that object and then installs
 * a callback that treats a connection as a core connection when the core host name matches a name
 * in the certificate; other connections keep normal validation. Callers pick a mode, make a
 * connection and then read the Reported_* methods; RevertToDefault removes the callback. Because
 * both the callback and the report are global, connections from any other code path run through
 * them too.
 */
using System;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;
using NLog;
using System.Text.RegularExpressions;

namespace WELVALIA.Services.Connector
{
    public static class CertificateValidation
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Filled in only by the PrepareAcceptAndReport callback; the other modes reset it but
        /// never write to it, so after them Reported_IsCertValid and Reported_GetHash throw.
        /// </summary>
        public class Reported
        {
            public bool OurConnectionSeen = false;
            public bool OtherConnectionSeen = false;

            public bool CertValid = false;
            public string Hash = null;
        }
        /// <summary>
        /// Null until a Prepare method or RevertToDefault first runs, and replaced by each of them
        /// with a fresh instance. The callbacks read this field when invoked, so they write into
        /// whichever instance is current.
        /// </summary>
        private static Reported reported = null;

        public static void RevertToDefault()
        {
            Logger.Trace("Reverting to default (will validate certificates normally)");
            ResetReported();

            // With the callback cleared, the framework's own chain and name checks decide alone.
            // The report was reset just before, so Reported_OnlyOtherConnectionSeen returns false
            // and the other readers throw.
            System.Net.ServicePointManager.ServerCertificateValidationCallback = null;
        }

        public static void PrepareAcceptAndReport(string coreAddress)
        {
            if (string.IsNullOrEmpty(coreAddress))
            {
                throw new Exception("Invalid core address");
            }

            Logger.Trace("Will accept all certificates and report their hash");
            ResetReported();

            System.Net.ServicePointManager.ServerCertificateValidationCallback =
                (object sender, X509Certificate certificate,
                X509Chain chain,
                SslPolicyErrors sslPolicyErrors) =>
                {
                    Logger.Trace("Checking certificate (PrepareAcceptAndReport)");
                    // Any policy error, such as an untrusted chain or a name mismatch, makes valid
                    // false.
                    var valid = ((sslPolicyErrors == SslPolicyErrors.None));
                    Logger.Trace("Is valid: {0}", valid);

                    var x509certificate2 = new X509Certificate2(certificate);

                    // Core connections are accepted even when valid is false, and the verdict and
                    // thumbprint are recorded for the caller to read back through
                    // Reported_IsCertValid and Reported_GetHash. Other hosts are accepted only if
                    // valid.
                    if (IsConnectionToCore(coreAddress, x509certificate2))
                    {
                        Logger.Trace("Is our connection");

                        // If several core connections are seen, each overwrites the values
                        // recorded for the one before.
                        reported.OurConnectionSeen = true;
                        reported.CertValid = valid;
                        reported.Hash = x509certificate2.Thumbprint;

                        Logger.Trace("Reported: valid: {0}, hash: {1}", reported.CertValid, reported.Hash);

                        return true;
                    }
                    else
                    {
                        reported.OtherConnectionSeen = true;

                        Logger.Trace("Is not our connection");

                        return valid;
                    }

                };
        }

        public static void PrepareValidateByHash(string coreAddress, string allowedHash)
        {
            if (string.IsNullOrEmpty(coreAddress))
            {
                throw new Exception("Invalid core address");
            }

            if (string.IsNullOrEmpty(allowedHash))
            {
                throw new Exception("Invalid allowed hash");
            }

            Logger.Trace("Will validate certificates by hash, too: {0}", allowedHash);
            ResetReported();

            System.Net.ServicePointManager.ServerCertificateValidationCallback =
                (object sender, X509Certificate certificate,
                X509Chain chain,
                SslPolicyErrors sslPolicyErrors) =>
                {
                    Logger.Trace("Checking certificate (PrepareValidateByHash)");
                    var valid = ((sslPolicyErrors == SslPolicyErrors.None));
                    Logger.Trace("Is valid: {0}", valid);

                    var x509certificate2 = new X509Certificate2(certificate);

                    // A core certificate that passes normal validation is accepted. One that fails
                    // is accepted only when its thumbprint equals allowedHash, compared
                    // case-insensitively, so "AB12..." matches "ab12...". Non-core hosts keep the
                    // normal result.
                    if (IsConnectionToCore(coreAddress, x509certificate2))
                    {
                        Logger.Trace("Is our connection");

                        if (valid)
                        {
                            return true;
                        }
                        else
                        {
                            var validByHash = x509certificate2.Thumbprint.ToLowerInvariant() == allowedHash.ToLowerInvariant();
                            Logger.Trace("Is valid by hash: {0}", validByHash);
                            return validByHash;
                        }
                    }
                    else
                    {
                        Logger.Trace("Is not our connection");
                        return valid;
                    }
                };
        }

        public static void PrepareValidateByHashAndAddToStore(string coreAddress, string allowedHash)
        {
            if (string.IsNullOrEmpty(coreAddress))
            {
                throw new Exception("Invalid core address");
            }

            if (string.IsNullOrEmpty(allowedHash))
            {
                throw new Exception("Invalid allowed hash");
            }

            Logger.Trace("Will validate certificates by hash, too (and validated certificate will be added to store): {0}", allowedHash);
            ResetReported();

            System.Net.ServicePointManager.ServerCertificateValidationCallback =
                (object sender, X509Certificate certificate,
                X509Chain chain,
                SslPolicyErrors sslPolicyErrors) =>
                {
                    Logger.Trace("Checking certificate (PrepareValidateByHashAndAddToStore)");
                    var valid = ((sslPolicyErrors == SslPolicyErrors.None));
                    Logger.Trace("Is valid: {0}", valid);

                    var x509certificate2 = new X509Certificate2(certificate);

                    if (IsConnectionToCore(coreAddress, x509certificate2))
                    {
                        Logger.Trace("Is our connection");
                        if (valid)
                        {
                            return true;
                        }
                        else
                        {
                            var validByHash = x509certificate2.Thumbprint.ToLowerInvariant() == allowedHash.ToLowerInvariant();
                            Logger.Trace("Is valid by hash: {0}", validByHash);

                            // On a thumbprint match the certificate is written, with a fixed
                            // friendly name, into the local machine's TrustedPeople store, so it
                            // persists beyond this process. This needs write access to that store;
                            // the finally closes the store even if Add throws, and the exception
                            // then leaves the callback.
                            if (validByHash)
                            {
                                Logger.Trace("Adding to store: {0}", x509certificate2.Thumbprint);
                                x509certificate2.FriendlyName = "ALRILIX Authentication Server";
                                var store = new X509Store(StoreName.TrustedPeople, StoreLocation.LocalMachine);
                                Logger.Trace("Opening store");
                                store.Open(OpenFlags.ReadWrite);
                                try
                                {
                                    Logger.Trace("Adding");
                                    store.Add(x509certificate2);
                                }
                                finally
                                {
                                    Logger.Trace("Closing");
                                    store.Close();
                                }

                                Logger.Info("Certificate added to store: {0}", x509certificate2.Thumbprint);

                                return true;
                            }
                            else
                            {
                                // Here validByHash is always false, so the connection is rejected.
                                return validByHash;
                            }
                        }
                    }
                    else
                    {
                        Logger.Trace("Is not our connection");
                        return valid;
                    }
                };
        }

        /// <summary>
        /// True when the callback ran only for non-core hosts, for example when every certificate
        /// seen named a different host. False if the core was seen or nothing was seen at all.
        /// Throws if no Prepare method or RevertToDefault has run yet.
        /// </summary>
        public static bool Reported_OnlyOtherConnectionSeen()
        {
            if (reported == null)
            {
                throw new Exception("Invalid state - no reported object");
            }

            return !reported.OurConnectionSeen && reported.OtherConnectionSeen;
        }

        /// <summary>
        /// Requires a core connection to have been recorded by PrepareAcceptAndReport since the
        /// last reset; otherwise it throws rather than returning false.
        /// </summary>
        public static bool Reported_IsCertValid()
        {
            if (reported == null)
            {
                throw new Exception("Invalid state - no reported object");
            }

            if (!reported.OurConnectionSeen)
            {
                throw new Exception("Invalid state - our connection not seen");
            }

            Logger.Trace("Reported cert valid: {0}", reported.CertValid);

            return reported.CertValid;
        }

        /// <summary>
        /// Has the same preconditions as Reported_IsCertValid, plus a check that a thumbprint was
        /// recorded.
        /// </summary>
        public static string Reported_GetHash()
        {
            if (reported == null)
            {
                throw new Exception("Invalid state - no reported object");
            }

            if (!reported.OurConnectionSeen)
            {
                throw new Exception("Invalid state - our connection not seen");
            }

            if (reported.Hash == null)
            {
                throw new Exception("No hash reported");
            }

            Logger.Trace("Reported hash: {0}", reported.Hash);
            return reported.Hash;
        }

        /// <summary>
        /// Decides whether a certificate belongs to the core by testing each name that
        /// CertificateUtils extracts from it against the host part of coreAddress; the first match
        /// wins. An address that cannot be parsed throws from inside the validation callback.
        /// </summary>
        private static bool IsConnectionToCore(string coreAddress, X509Certificate2 receivedCertificate)
        {
            Logger.Trace("Is our connection? {0}", coreAddress);

            Logger.Trace("Received certificate: {0}", receivedCertificate.Thumbprint);
            var certificateInfo = WELVALIA.Utilities.CertificateUtils.GetCertificateInfo(receivedCertificate);

            // Lowercasing both the address and each certificate name makes the match
            // case-insensitive.
            var connectTo = WELVALIA.Utilities.HostnameAndPort.TryParse(coreAddress.ToLowerInvariant());
            if (connectTo == null)
            {
                Logger.Trace("Unable to parse core address: {0}", coreAddress);
                throw new Exception("Unable to parse core address");
            }

            var hostFromUri = connectTo.Hostname;
            Logger.Trace("Host from URI: {0}", hostFromUri);

            foreach (var subjectName in certificateInfo.Names)
            {
                Logger.Trace("Name from certificate: {0}", subjectName);
                if (WildcardToRegex(subjectName.ToLowerInvariant()).IsMatch(hostFromUri))
                {
                    Logger.Trace("Is our connection: {0}", coreAddress);
                    return true;
                }
            }

            Logger.Trace("Is not our connection: {0}", coreAddress);
            return false;
        }

        /// <summary>
        /// Turns a certificate name into an anchored regex in which only * is special. For example,
        /// "*.example.com" becomes ^.*\.example\.com$, which matches "a.example.com" and also
        /// "a.b.example.com", because .* crosses dots.
        /// </summary>
        private static Regex WildcardToRegex(string value)
        {
            return new Regex("^" + Regex.Escape(value).Replace("\\*", ".*") + "$");
        }

        private static void ResetReported()
        {
            reported = new Reported();
        }
    }
}
