/*
 * Keeps values in the request's own session object and is usable only when that session exists.
 * WasUsed is always false, so a composite chooses it only through IsUsable.
 */
using WELVALIA.IISFilter.Context;
using NLog;
using System.Collections.Generic;
using System.Web;

namespace WELVALIA.IISFilter.SessionStorage
{
    class SessionStorage_OrigSession : ISessionStorage
    {
        private static readonly Logger Logger = NLog.LogManager.GetCurrentClassLogger();

        public bool IsUsable(IRequestContext context)
        {
            return context.Session != null;
        }

        public bool WasUsed(IRequestContext context)
        {
            return false;
        }

        public void Set(IRequestContext context, string key, string value)
        {
            Logger.Trace("Using OrigSession to set {0}", key);
            context.Session[key] = value;
        }

        public string Get(IRequestContext context, string key)
        {
            Logger.Trace("Using OrigSession to get {0}", key);
            // The as cast makes Get return null both for a missing key and for a stored value that
            // is not a string.
            return context.Session[key] as string;
        }

        public void Remove(IRequestContext context, string key)
        {
            Logger.Trace("Using OrigSession to remove {0}", key);
            context.Session.Remove(key);
        }
    }
}
