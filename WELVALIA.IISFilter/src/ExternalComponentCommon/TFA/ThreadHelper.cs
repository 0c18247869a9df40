/*
 * Runs a function on a thread-pool thread and blocks the caller until it finishes, then returns
 * its result or logs its exception and rethrows it on the calling thread.
 */
using NLog;
using System;
using System.Linq;
using System.Threading;

namespace WELVALIA.ExternalComponentCommon.TFA
{
    class ThreadHelper
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public static T InOtherThread<T>(Func<T> f)
        {
            T result = default(T);
            Exception exceptionFromThread = null;

            using (var ev = new ManualResetEvent(false))
            {
                ThreadPool.QueueUserWorkItem((o) =>
                {
                    try
                    {
                        result = f();
                    }
                    catch (Exception ex)
                    {
                        exceptionFromThread = ex;
                    }

                    ev.Set();
                });

                // There is no timeout: if f never returns, the caller waits forever; the event is
                // disposed only after the worker has called Set.
                ev.WaitOne();
            }

            if (exceptionFromThread != null)
            {
                Logger.Error(exceptionFromThread, "Exception from thread.");
                throw exceptionFromThread;
            }

            return result;
        }

    }
}
