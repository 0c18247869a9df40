using System;
using System.Collections.Generic;
using System.Security;

namespace WELVALIA.CredentialProvider.NamedPipeProxyService.Util {
    /// <summary>
    /// Passwords handed over by run-as sessions, by session id. A session is registered without a
    /// password first and gets it once the run-as handshake has checked it.
    /// </summary>
    public class RunAsPasswordStorage {
        private class Entry {
            public string UserName;
            public string Domain;
            public SecureString Password;
        }

        private readonly Dictionary<string, Entry> _sessions = new Dictionary<string, Entry>();

        public void Set(string sessionId, string userName, string domain, SecureString password) {
            lock (_sessions) {
                _sessions[sessionId] = new Entry { UserName = userName, Domain = domain, Password = password };
            }
        }

        /// <summary>
        /// Throws unless the session belongs to the same user and already holds a checked password.
        /// </summary>
        public SecureString Get(string sessionId, string userName, string domain) {
            lock (_sessions) {
                Entry entry;
                if (sessionId == null || !_sessions.TryGetValue(sessionId, out entry) || entry.Password == null
                    || !string.Equals(entry.UserName, userName, StringComparison.OrdinalIgnoreCase)
                    || !string.Equals(entry.Domain, domain, StringComparison.OrdinalIgnoreCase)) {
                    throw new Exception("Unknown run-as session");
                }
                return entry.Password;
            }
        }
    }
}
