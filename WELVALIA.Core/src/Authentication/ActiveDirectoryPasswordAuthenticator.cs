/*
 * Checks user passwords against a directory domain resolved from the user's realm. Both entry
 * points first combine the realm with realm storage to get a trusted domain, and return a negative
 * result without contacting anything when none resolves. NTLM requests go over an encrypted local
 * named pipe to a separate proxy service, or throw when the domain helper uses an ad hoc
 * connection. Plaintext passwords are checked directly through a principal context, first with
 * Negotiate and then with default options.
 */
using System;
using System.DirectoryServices.AccountManagement;
using System.Net.Security;
using System.ServiceModel;
using System.ServiceModel.Channels;
using WELVALIA.Core.Realms;
using WELVALIA.Core.Realms.Storage;
using WELVALIA.Core.Storage;
using WELVALIA.Services.Interfaces.DTOs;
using WELVALIA.Services.Interfaces.Services;
using WELVALIA.Utilities.Realms;
using WELVALIA.Utilities.Network;
using NLog;
namespace WELVALIA.Core.Authentication
{
    public class ActiveDirectoryPasswordAuthenticator : IExternalPasswordAuthenticator
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private readonly DomainHelper _domainHelper;
        private readonly IStorageProvider _storageProvider;

        public ActiveDirectoryPasswordAuthenticator(DomainHelper domainHelper, IStorageProvider storageProvider)
        {
            _domainHelper = domainHelper;
            _storageProvider = storageProvider;
        }

        /// <summary>
        /// On every non-throwing failure path this returns an unauthenticated result with an empty
        /// key array and an empty success string, rather than null fields.
        /// </summary>
        public AuthResult AuthenticateNtlmPassword(CoreAuthParameters ap, UserRealm_WithRegParams realm)
        {
            // Storage is looked up from ap.Realm, while the domain is resolved from the separate
            // realm argument.
            var trustedDomain = CoreRealmUtils.ToTrustedDomainOrNull(realm, GetRealmStorage(ap.Realm));
            if (trustedDomain == null)
            {
                Logger.Trace("Trusted domain not resolved, returning false");
                return new AuthResult
                {
                    Authenticated = false,
                    MsChapV2Keys = new byte[0],
                    MsChapV2Success = "",
                };
            }
            // If we are in the A/D environment, need to authenticate via the NTLM proxy service.
            if (_domainHelper.AdHocConnection) {
              // With an ad hoc connection the NotImplementedException propagates to the caller
              // instead of becoming a failed AuthResult.
              Logger.Error("Failed authentication attempt via nonexistent NTLM Proxy service (using ad hoc AD connection).");
              throw new NotImplementedException();
            }
            var remoteAddress = new EndpointAddress("net.pipe://localhost/NtlmProxyService");
            var bindingns = new NetNamedPipeBinding();
            // Transport security with EncryptAndSign protects the authentication parameters,
            // including the realm and credentials, on the pipe.
            bindingns.Security.Mode = NetNamedPipeSecurityMode.Transport;
            bindingns.Security.Transport.ProtectionLevel = ProtectionLevel.EncryptAndSign;
            // Disposing the factory at the end of the block tears down the channel it created,
            // after either the result or the fallback is returned.
            using (var factory = new ChannelFactory<INtlmProxyService>(bindingns, remoteAddress))
            {
              INtlmProxyService proxy = factory.CreateChannel();
              try
              {
                return proxy.NtlmAuthenticate(ap, trustedDomain);
              }
              catch (Exception ex)
              {
                // Any exception from the proxy call, such as the service not listening on the
                // pipe, is logged with its message and inner exception and treated as a failed
                // login.
                Logger.Error("Authenticating via the NTLM proxy service failed with error {0}.  Inner exception = {1}", ex.Message, ex.InnerException);
                return new AuthResult {
                  Authenticated = false,
                  MsChapV2Keys = new byte[0],
                  MsChapV2Success = "",
                };
              }
            }
        }

        public bool AuthenticatePlaintextPassword(string username, string password, UserRealm_WithRegParams realm)
        {
            var trustedDomain = CoreRealmUtils.ToTrustedDomainOrNull(realm, GetRealmStorage(realm));
            if (trustedDomain == null)
            {
                Logger.Trace("Trusted domain not resolved, returning false");
                return false;
            }

            // Whitespace-only usernames and passwords are rejected the same way as null or empty
            // ones.
            if (string.IsNullOrWhiteSpace(username))
            {
                Logger.Trace("Username null/empty, returning false");
                return false;
            }

            if (string.IsNullOrWhiteSpace(password))
            {
                Logger.Trace("Password null/empty, returning false");
                return false;
            }
            var validated = false;
            using (var pc = _domainHelper.GetPrincipalContext(trustedDomain, null))
            {
                try
                {
                    // Only an exception triggers the retry below; a plain false from Negotiate is
                    // returned as is.
                    validated = pc.ValidateCredentials(username, password, ContextOptions.Negotiate);
                }
                catch (Exception ex)
                {
                    Logger.Trace(ex, "ValidateCredentials with Negotiate failed. Retrying without options.");
                    // If this retry also throws, the exception leaves the using block, the context
                    // is disposed, and the exception reaches the caller.
                    validated = pc.ValidateCredentials(username, password);
                }
            }

            if (!validated)
            {
               Logger.Trace("Password authentication failed. Possible problems: invalid RADIUS client shared secret (then, invalid password is decrypted), password contains special characters incorrectly handled by VPN client or server");
            }
            return validated;
        }

        private IRealmStorage GetRealmStorage(UserRealm realm)
        {
            // The storage returned does not depend on the realm argument; it is the realmStorage
            // of whatever the provider's Get returns.
            Logger.Trace("Getting realm storage for: {0}", realm);
            RealmUtils.ExtractRealmKey(realm);
            return _storageProvider.Get().realmStorage;
        }
    }
}
