/*
 * Makes self-signed certificates with the openssl command line, run through
 * IdentityProviderSite.Run in the given folder, and writes a certificate as PEM text.
 */
using System;
using System.IO;
using System.Security.Cryptography.X509Certificates;

namespace IdentityProvider.Tests
{
    /// <summary>
    /// Self-signed certificates with private keys for the test parties (OpenSSL; Mono reads PKCS#12
    /// only with the older encryption).
    /// </summary>
    public static class Certificates
    {
        public static X509Certificate2 Create(string name, string folder)
        {
            string key = Path.Combine(folder, name + ".key"), cert = Path.Combine(folder, name + ".pem"), pfx = Path.Combine(folder, name + ".pfx");
            // RSA 2048 with an unencrypted key, valid for 30 days, with the subject CN set to the
            // name.
            IdentityProviderSite.Run("openssl", $"req -x509 -newkey rsa:2048 -nodes -keyout \"{key}\" -out \"{cert}\" -days 30 -subj /CN={name}", folder);
            // The password is test, with SHA1-3DES for the key and the certificate and SHA-1 for
            // the MAC.
            IdentityProviderSite.Run("openssl", $"pkcs12 -export -in \"{cert}\" -inkey \"{key}\" -out \"{pfx}\" -passout pass:test -keypbe PBE-SHA1-3DES -certpbe PBE-SHA1-3DES -macalg sha1", folder);
            return new X509Certificate2(File.ReadAllBytes(pfx), "test", X509KeyStorageFlags.Exportable);
        }

        public static string ToPem(X509Certificate2 certificate)
        {
            // InsertLineBreaks wraps at 76 characters with CRLF, which is turned into LF here.
            return "-----BEGIN CERTIFICATE-----\n" + Convert.ToBase64String(certificate.RawData, Base64FormattingOptions.InsertLineBreaks).Replace("\r\n", "\n") + "\n-----END CERTIFICATE-----\n";
        }
    }
}
