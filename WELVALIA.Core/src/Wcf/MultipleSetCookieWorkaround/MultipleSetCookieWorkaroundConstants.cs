/*
 * Holds the Set-Cookie header name in lowercase, which still names the same header because HTTP
 * header names are case-insensitive.
 */
using System.Collections.Concurrent;
using System.ServiceModel;
using System.ServiceModel.Dispatcher;
using System.ServiceModel.Description;
using WELVALIA.Utilities;
namespace WELVALIA.Core.Wcf.MultipleSetCookieWorkaround
{
    static class MultipleSetCookieWorkaroundConstants
    {
        public const string SetCookieHeaderName = "set-cookie";
    }
}
