/*
 * Checks user passwords against Active Directory in two ways. Plaintext credentials are validated
 * directly through a principal context supplied by the domain helper. NTLM/MS-CHAPv2 requests are
 * forwarded over a local named pipe to a separate NTLM proxy service. The domain helper is the
 * shared state: it provides the default domain name and says whether the connection is ad hoc, in
 * which case the NTLM path throws instead of calling the proxy. Errors from the proxy are logged
 * and turned into a failed result rather than passed on.
 */
using System;
using System.DirectoryServices;
using System.DirectoryServices.AccountManagement;
using System.Security.Principal;
using System.ServiceModel;
using WELVALIA.Services.Interfaces.DTOs;
using WELVALIA.Services.Interfaces.Services;
using WELVALIA.Utilities.Logging;
using WELVALIA.Utilities.Network;
using NLog;

namespace WELVALIA.Core.Authentication
{
    /// <summary>
    /// Authenticates passwords against AD
    /// Sets and Resets of username/passwords does not currently occur, since that is the responsibility
    /// of AD.
    /// </summary>
    public class ActiveDirectoryStaticPasswordAuthenticator : IStaticPasswordAuthenticator
    {
        // ReSharper disable once InconsistentNaming
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Used by both methods, for the fallback domain name, the ad hoc flag and principal
        /// contexts.
        /// </summary>
        private readonly DomainHelper _domainHelper;

        public ActiveDirectoryStaticPasswordAuthenticator(DomainHelper domainHelper)
        {
            _domainHelper = domainHelper;
        }

        public AuthResult AuthenticateNtlmPassword(CoreAuthParameters ap)
        {
            // A missing domain is filled in from the domain helper before forwarding, so the proxy
            // always gets a domain. This changes the caller's parameters object, and processing
            // continues after the error is logged.
            if (String.IsNullOrEmpty(ap.Domain))
            {
                ap.Domain = _domainHelper.DomainName;
                Logger.Error("Domain name was not set in authentication parameters.");
            }
            // With an ad hoc connection this throws NotSupportedException instead of returning a
            // failed result, so callers must be ready to catch it.
            if (_domainHelper.AdHocConnection)
            {
                Logger.Error("Failed attempt to authenticate via nonexistent NTLM Proxy service (using ad hoc AD connection).");
                throw new NotSupportedException("NTLM authentication is not available with an ad hoc AD connection.");
            }

            Uri uri = new Uri("net.pipe://localhost/NtlmProxyService");
            EndpointAddress address = new EndpointAddress(uri);
            // The channel uses transport security that encrypts and signs every message between
            // this process and the local proxy.
            var binding = new NetNamedPipeBinding { Security = { Mode = NetNamedPipeSecurityMode.Transport, Transport = { ProtectionLevel = System.Net.Security.ProtectionLevel.EncryptAndSign } } };
            // A new factory and channel are built for each call and the factory is disposed
            // afterwards, so nothing is cached between requests.
            using (ChannelFactory<INtlmProxyService> channelFactory = new ChannelFactory<INtlmProxyService>(binding, address))
            {
                INtlmProxyService client = channelFactory.CreateChannel();
                try
                {
                    AuthResult response = client.NtlmAuthenticate(ap);
                    return response;
                }
                catch (Exception e)
                {
                    // Any exception, including communication faults, is mapped to a failure with
                    // empty keys and an empty success string, so callers always get a non-null
                    // result.
                    Logger.Error("Authenticating via the NTLM proxy service failed with error {0}.  Inner exception = {1}", e.Message, e.InnerException);
                    return new AuthResult { Authenticated = false, MsChapV2Keys = new byte[0], MsChapV2Success = "" };
                }
            }
        }

        public bool AuthenticatePlaintextPassword(string username, string password)
        {
            bool authenticated = false;
            // Null, empty or whitespace-only passwords fail without contacting the directory, so "
            // " returns false.
            if (String.IsNullOrWhiteSpace(password))
            {
                return false;
            }
            // The result is set inside the callback. If the callback is never run, the method
            // returns the initial false.
            _domainHelper.WithPrincipalContext((domain) =>
            {
                authenticated = domain.ValidateCredentials(username, password);
            });
            return authenticated;
        }
    }
}
