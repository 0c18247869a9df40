using System;
using System.Threading;
using NLog;

namespace WELVALIA.Utilities
{
    /// <summary>
    /// Runs a step and checks its result, repeating both until the check passes. A step fails
    /// when it or its verification throws, or when the verification returns false.
    /// </summary>
    public static class TaskWithVerification
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private const int MaxAttempts = 5;
        private static readonly TimeSpan DelayBetweenAttempts = TimeSpan.FromSeconds(3);

        /// <summary>
        /// Throws when the last attempt still fails, with the last error as inner exception.
        /// </summary>
        public static void Run(Action task, Func<bool> verification, string taskName)
        {
            Exception lastError = null;
            for (int attempt = 1; attempt <= MaxAttempts; ++attempt)
            {
                try
                {
                    Logger.Trace("{0}: attempt {1} of {2}", taskName, attempt, MaxAttempts);
                    task();
                    if (verification())
                    {
                        Logger.Trace("{0}: verified", taskName);
                        return;
                    }
                    Logger.Warn("{0}: verification failed (attempt {1})", taskName, attempt);
                    lastError = null;
                }
                catch (Exception ex)
                {
                    Logger.Warn(ex, "{0}: failed (attempt {1})", taskName, attempt);
                    lastError = ex;
                }
                if (attempt < MaxAttempts)
                    Thread.Sleep(DelayBetweenAttempts);
            }
            throw new Exception(string.Format("{0}: failed after {1} attempts", taskName, MaxAttempts), lastError);
        }
    }
}
