using System;
using NLog;

namespace WELVALIA.Utilities.ErrorHandling
{
    public class GenericErrorHandler
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        
        /// <summary>
        /// Meant for AppDomain.UnhandledException. ExceptionObject may be a non-Exception object,
        /// which is logged with its type instead.
        /// </summary>
        public static void LogUnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            var ex = e.ExceptionObject as Exception;
            if (ex != null)
            {
                Logger.Error(ex, "Unhandled exception");
                Logger.Debug(ex.StackTrace);
            }
            else
            {
                Logger.Error("Unhandled {0} : {1}", e.ExceptionObject.GetType(), e.ExceptionObject);
            }
        }
    }
}
