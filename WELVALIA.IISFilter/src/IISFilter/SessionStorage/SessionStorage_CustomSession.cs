using WELVALIA.IISFilter.Context;
using NLog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Security.Cryptography;
using System.Web;

namespace WELVALIA.IISFilter.SessionStorage
{
    /// <summary>
    /// Session storage implementation of CustomSession.
    /// </summary>
    class SessionStorage_CustomSession : ISessionStorage
    {
        /// <summary>
        /// Private logger field.
        /// </summary>
        private static readonly Logger Logger = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Sessions idle for more than one hour are purged, though only during a later Set or
        /// Remove.
        /// </summary>
        private static readonly TimeSpan sessionValidity = TimeSpan.FromHours(1);

        private static readonly RNGCryptoServiceProvider RandomNumberGenerator = new RNGCryptoServiceProvider();

        /// <summary>
        /// Name of the cookie holding the session id.
        /// </summary>
        private const string SessionCookieName = "ESETSECAUTH_data";

        /// <summary>
        /// Key of an item in the session storage.
        /// </summary>
        private class ItemKey
        {
            public string sessionId;
            public string username;
            public string ip;

            public override bool Equals(object other)
            {
                if (other == null)
                {
                    return false;
                }

                ItemKey key = other as ItemKey;
                if (key == null)
                {
                    return false;
                }

                if (sessionId != key.sessionId)
                {
                    return false;
                }
                if (username != key.username)
                {
                    return false;
                }
                if (ip != key.ip)
                {
                    return false;
                }

                return true;
            }

            public override int GetHashCode()
            {
                int hash = 17;
                // The user key and the address feed into it; a null user key or address hashes
                // as zero.
                hash = (hash * 23) + sessionId.GetHashCode();
                hash = (hash * 23) + (username != null ? username.GetHashCode() : 0);
                hash = (hash * 23) + (ip != null ? ip.GetHashCode() : 0);

                return hash;
            }
        }

        /// <summary>
        /// Value of an item in the session storage.
        /// </summary>
        private class ItemValue
        {
            public DateTime lastUsed;
            public Dictionary<string, string> data = new Dictionary<string, string>();
        }

        /// <summary>
        /// Session storage.
        /// </summary>
        Dictionary<ItemKey, ItemValue> Items = new Dictionary<ItemKey, ItemValue>();

        private object Lock = new object();

        /// <summary>
        /// Determines whether this storage can be used for the given context.
        /// </summary>
        /// <param name="context">The current HTTP context for the request</param>
        /// <returns>Always true.</returns>
        public bool IsUsable(IRequestContext context)
        {
            // Returning true keeps this storage as the final fallback in a composite that tries it
            // last.
            return true;  // we can't switch storages after writing started, so need to make a choice even if we can't really use CustomStorage
        }

        /// <summary>
        /// Determines whether In this instanse of the SessionStorage_CustomSession there is session available that is bound to the context.
        /// </summary>
        /// <param name="context">The current HTTP context for the request</param>
        /// <returns>Whether a session bound to the context exists.</returns>
        public bool WasUsed(IRequestContext context)
        {
            lock (Lock)
            {
                return FindItemOrNull(context) != null;
            }
        }

        /// <summary>
        /// Sets the data stored under the given key in a session. Session is created if neccessary.
        /// </summary>
        /// <param name="context">The current HTTP context for the request</param>
        /// <param name="key">The key for the value to store</param>
        /// <param name="value">The value to store</param>
        public void Set(IRequestContext context, string key, string value)
        {
            Logger.Trace("Using CustomSession to set {0}", key);

            lock (Lock)
            {
                ItemValue itemValue = FindItemOrNull(context);

                if (itemValue == null)
                {
                    // A new session id is issued as a cookie only when no session matches the id,
                    // user and address together.
                    string value_data = GenerateSessionId();
                    var cookie_data = CreateCookie(context, value_data);
                    context.Response.SetCookie(cookie_data);

                    ItemKey key_data = CreateItemKey(context, value_data);
                    itemValue = new ItemValue();
                    Items[key_data] = itemValue;
                }

                itemValue.lastUsed = DateTime.UtcNow;
                itemValue.data[key] = value;

                // Expired sessions are purged under the same lock as this write.
                RemoveOldSessions();
            }
        }

        /// <summary>
        /// Gets the data stored under the given key for the given context
        /// </summary>
        /// <param name="context">The current HTTP context for the request</param>
        /// <param name="key">The key for the value to retrieve</param>
        /// <returns>The stored value, or null if there is none.</returns>
        public string Get(IRequestContext context, string key)
        {
            Logger.Trace("Using CustomSession to get {0}", key);

            lock (Lock)
            {
                ItemValue itemValue = FindItemOrNull(context);
                if (itemValue != null)
                {
                    // A read also refreshes the session's last-used time.
                    itemValue.lastUsed = DateTime.UtcNow;

                    string value;
                    if (itemValue.data.TryGetValue(key, out value))
                    {
                        return value;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Removes a data from a sesssion
        /// </summary>
        /// <param name="context">The current HTTP context for the request</param>
        /// <param name="key">The key for the value to remove</param>
        public void Remove(IRequestContext context, string key)
        {
            Logger.Trace("Using CustomSession to remove {0}", key);

            lock (Lock)
            {
                ItemValue itemValue = FindItemOrNull(context);

                if (itemValue != null)
                {
                    itemValue.data.Remove(key);

                    // When the last key is removed, the cookie is expired; the empty entry itself
                    // is dropped by RemoveOldSessions below.
                    if (itemValue.data.Count == 0)
                    {
                        // destroy the session
                        if (context.Request.Cookies[SessionCookieName] != null)
                        {
                            var cookie = CreateCookie(context, "expunged");
                            cookie.Expires = DateTime.UtcNow.AddYears(-10);
                            context.Response.SetCookie(cookie);
                        }
                    }
                    else
                    {
                        itemValue.lastUsed = DateTime.UtcNow;
                    }
                }

                RemoveOldSessions();
            }
        }

        /// <summary>
        /// Create session Cookie.
        /// </summary>
        /// <param name="context">The current HTTP context for the request.</param>
        /// <param name="value">Session id value.</param>
        /// <returns>Composed cookie.</returns>
        private HttpCookie CreateCookie(IRequestContext context, string value)
        {
            bool https = context.Request.Url.Scheme.Equals("https", StringComparison.InvariantCultureIgnoreCase);
            return new HttpCookie(SessionCookieName, value) { HttpOnly = true, Secure = https };
        }

        /// <summary>
        /// Returns instance of Item value or null if not exist.
        /// </summary>
        /// <param name="context">The current HTTP context for the request.</param>
        /// <returns>Item value or null.</returns>
        private ItemValue FindItemOrNull(IRequestContext context)
        {
            HttpCookie cookie = context.Request.Cookies[SessionCookieName];
            if (cookie == null)
            {
                return null;
            }
            string sessionId = cookie.Value;
            if (sessionId == null)
            {
                return null;
            }

            ItemValue itemValue;
            // A session is found only if the user key and client address still match the values it
            // was created with.
            if (Items.TryGetValue(CreateItemKey(context, sessionId), out itemValue))
            {
                return itemValue;
            }

            return null;
        }

        /// <summary>
        /// Creates Item key.
        /// </summary>
        /// <param name="context">The current HTTP context for the request.</param>
        /// <param name="sessionId">Session id.</param>
        /// <returns>The key bound to the session id, user and client IP.</returns>
        private ItemKey CreateItemKey(IRequestContext context, string sessionId) 
        {
            return new ItemKey() 
            {
                sessionId = sessionId,
                username = context.UserKey,
                ip = IpFromRequest.getIPAddress(context.Request, TwoFactorModule.Environment.Config.ComponentType)
            };
        }

        /// <summary>
        /// Generates session Id value.
        /// </summary>
        /// <returns>Base64 encoded random value.</returns>
        private string GenerateSessionId()
        {
            // 64 random bytes produce an 88-character Base64 id.
            byte[] data = new byte[64];
            RandomNumberGenerator.GetBytes(data);
            return Convert.ToBase64String(data);
        }

        /// <summary>
        /// Deletes items older than the session validity or without a data.
        /// </summary>
        private void RemoveOldSessions()
        {
            HashSet<ItemKey> idsForDelete = new HashSet<ItemKey>();
            DateTime now = DateTime.UtcNow;
            foreach (var session in Items)
            {
                bool isMissed = session.Value.data.Count == 0;
                // The first test ignores a clock that went backwards, so it cannot expire every
                // session at once.
                bool isOld = now > session.Value.lastUsed && now - session.Value.lastUsed > sessionValidity;
                if (isMissed || isOld)
                {
                    idsForDelete.Add(session.Key);
                }
            }

            // Keys are collected first because a dictionary cannot be modified while it is being
            // enumerated.
            foreach (var item in idsForDelete)
            {
                Items.Remove(item);
            }

        }
    }
}
