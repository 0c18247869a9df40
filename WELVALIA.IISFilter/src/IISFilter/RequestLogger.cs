using System;
using NLog;
using System.Web;
using System.Collections.Generic;

namespace WELVALIA.IISFilter
{
    class RequestLogger
    {
        /// <summary>
        /// Private logger field.
        /// </summary>
        private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Helper lock object to lock threads during logging.
        /// </summary>
        private static object logLock = new object();

        /// <summary>
        /// Will log all headers and cookies from a HttpRequest.
        /// All requets woudl be synchronized and logged one after another.
        /// </summary>
        public static void LogRequest()
        {
            // Requests are logged under a shared lock so that the lines of concurrent requests do
            // not interleave in the log.
            lock (logLock)
            {
                try
                {
                    HttpRequest request = HttpContext.Current.Request;
                    string requestUrl = request.Path;
                    Logger.Info("Request: {0}", requestUrl);

                    //Log the request headers
                    List<string> headers = new List<string>();
                    for (int i = 0; i < request.Headers.Count; i++)
                    {
                        string headerName = request.Headers.GetKey(i);
                        bool isSensitive = string.Equals(headerName, "Cookie", StringComparison.OrdinalIgnoreCase)
                            || string.Equals(headerName, "Authorization", StringComparison.OrdinalIgnoreCase);
                        // Only header values are logged, never their names; Cookie and
                        // Authorization values are masked as "***".
                        headers.Add(string.Format("{0}", isSensitive ? "***" : request.Headers[i]));
                    }
                    LogLines("Header", headers);

                    //Log the cookies
                    List<string> cookies = new List<string>();
                    for (int i = 0; i < request.Cookies.Count; i++)
                    {
                        // Only cookie names are logged; every value is masked.
                        cookies.Add(string.Format("{0} = {1}", request.Cookies[i].Name, "***"));
                    }
                    LogLines("Cookie", cookies);

                } catch (Exception e)
                {
                    Logger.Error(e, "Error while logging reqeust.");
                }
            }
        }

        /// <summary>
        /// Wrapper method to log a collection of strings separately.
        /// The text parameter is the associated text for each line in the lines List.
        /// </summary>
        /// <param name="text">Associated text for each line in in lines param.</param>
        /// <param name="lines">List of strings to log.</param>
        private static void LogLines(string text, List<string> lines)
        {
            // Sorting gives a stable order, but it also splits the header values from the names
            // they belonged to.
            lines.Sort();
            foreach (string line in lines)
            {
                Logger.Info("{0}: {1}", text, line);
            }
        }
    }
}
