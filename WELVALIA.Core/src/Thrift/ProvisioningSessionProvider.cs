using System;
using System.Reflection;
using WELVALIA.Core.Licensing;
using WELVALIA.Core.Thrift.Api;
using WELVALIA.Services.Interfaces.Exceptions;
using WELVALIA.Utilities.Collections;
using NLog;

namespace WELVALIA.Core.Thrift
{
    /// <summary>
    /// Caches one authenticated session and shares it across threads. A new session is created only
    /// when none is cached, when recreation is forced, or when the stored API key no longer
    /// matches.
    /// </summary>
    public class ProvisioningSessionProvider
    {
        private RememberedSession _rememberedSession;
        private readonly ILicensingServiceCredentialStorage _credentialStorage;

        // Needed since session changes can happen due to asynchronous check timeouts 
        // which are performed from different threads. If session changes due to such
        // check, all the API calls in parallel, which happen to be using the old
        // session might fail - or maybe not, and we want to make sure of that
        private readonly object _rememberedSession_lock = new object();

        public ProvisioningSessionProvider(ILicensingServiceCredentialStorage credentialStorage)
        {
            _credentialStorage = credentialStorage;
        }

        protected static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private class RememberedSession
        {
            public string ApiKey { get; private set; }
            public string SessionId { get; private set; }
            public RememberedSession(string apiKey, string sessionId)
            {
                ApiKey = apiKey;
                SessionId = sessionId;
            }
        }

        /// <summary>
        /// The stored credentials are reloaded on every call, even when a session is cached. This
        /// lets a changed API key invalidate the cached session at once.
        /// </summary>
        public string GetSessionId(ClientService.Client client, bool forceRecreating)
        {
            // The whole check-and-login sequence holds the lock. Concurrent callers therefore wait
            // for one login instead of each authenticating and overwriting the others' sessions.
            lock(_rememberedSession_lock)
            {
                Logger.Trace("Obtaining server ID");
                // Throws WelvaliaLicenseNotActivatedException when no provisioning credentials are
                // stored. This happens before any network call.
                var serverId = _credentialStorage.Load_Provisioning().GetOrElseThrow<WelvaliaLicenseNotActivatedException>();
                Logger.Trace("Server ID - API key: {0}", serverId.ApiKey);

                // The non-short-circuit & evaluates both sides, but with two bools the result
                // matches &&.
                if (_rememberedSession != null & forceRecreating)
                {
                    Logger.Trace("Session recreating forced");
                    _rememberedSession = null;
                }

                // Only the API key is compared. A changed shared secret with the same key keeps
                // the old session until the server rejects it.
                if (_rememberedSession != null && _rememberedSession.ApiKey != serverId.ApiKey)
                {
                    Logger.Trace("Remembered session was for different API key, clearing");
                    _rememberedSession = null;
                }

                if (_rememberedSession == null)
                {
                    Logger.Trace("No session remembered, logging in");

                    var serverVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString();
                    var clientVersion = new ClientVersion { InternalVersion = serverVersion, Platform = "core" };

                    var sessionId = client.authenticate(serverId.ApiKey, serverId.SharedSecret, clientVersion);
                    // A null or empty session ID is rejected so it is never cached. Later calls
                    // then retry authentication.
                    if (string.IsNullOrEmpty(sessionId))
                    {
                        throw new Exception("Invalid session ID received");
                    }

                    Logger.Trace("Logged in");
                    _rememberedSession = new RememberedSession(serverId.ApiKey, sessionId);
                }
                return _rememberedSession.SessionId;
            }
        }
    }
}
