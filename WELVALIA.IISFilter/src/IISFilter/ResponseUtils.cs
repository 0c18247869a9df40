using System;
using NLog;
using System.Web;

namespace WELVALIA.IISFilter
{
    /// <summary>
    /// Contains methods to make working with responses easier
    /// </summary>
    internal static class ResponseUtils
    {
        /// <summary>
        /// Logger for this class
        /// </summary>
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Trys to set cache headers in the response. If this fails because the headers already 
        /// exist, then the error will be logged but nothing more will happen
        /// </summary>
        /// <param name="context">The request context to set the headers in</param>
        public static void TrySetNoCacheHeaders(HttpContext context)
        {
            // AddHeader throws once headers have been sent, so a failure here is logged and the
            // request carries on.
            try
            {
                context.Response.AddHeader("Cache-Control", "no-cache, no-store, must-revalidate");
                context.Response.AddHeader("Pragma", "no-cache");
                // An expiry of "0" is an invalid date, which clients treat as already expired.
                context.Response.AddHeader("Expires", "0");
            }
            catch (Exception e)
            {
                Logger.Warn(e, "Unable to set cache headers");
            }
        }

        /// <summary>
        /// Try to set the security headers
        /// </summary>
        /// <param name="context">The request context to set the headers in</param>
        public static void TrySetSecurityHeaders(HttpContext context)
        {
            try
            {
                // DENY refuses all framing, same-origin included, so the pages cannot be embedded
                // anywhere.
                context.Response.AddHeader("X-Frame-Options", "DENY");
            } 
            catch(Exception e)
            {
                Logger.Warn(e, "Unable to set security");
            }
        }
    }
}
