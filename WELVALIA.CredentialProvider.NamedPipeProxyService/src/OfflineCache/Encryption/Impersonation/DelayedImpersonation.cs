/*
 * Keeps one dedicated thread per user that stays impersonated, so that work can later run as that
 * user without the password. PrepareForLaterImpersonation starts a thread that impersonates with a
 * cloned credential, disposes that copy of the password and then waits on a queue. RunImpersonated
 * queues a task and blocks the caller until that thread has executed it. Unprepare, UnprepareAll
 * and End stop threads, and every thread calls RemoveEndingThread as it exits, however it exits,
 * so the map drops it. The outer lock guards only the map and the ending flag and is never held
 * while joining or awaiting a thread.
 */
using WELVALIA.Utilities.NET4.UserIdentity;
using WELVALIA.Utilities.Realms;
using NLog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace WELVALIA.CredentialProvider.NamedPipeProxyService.OfflineCache.Encryption.Impersonation
{
    class DelayedImpersonation
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Set once by End and never cleared; after that, PrepareForLaterImpersonation starts no
        /// new threads.
        /// </summary>
        private bool ending;
        private readonly Func<ImpersonationCredentials, IImpersonation> impersonationFactory;
        private readonly object syncObj = new object();
        /// <summary>
        /// Holds at most one thread per user key; an entry leaves through Unprepare or through the
        /// thread's own exit callback.
        /// </summary>
        private readonly Dictionary<UserKey, ImpersonatedThread> userToThread = new Dictionary<UserKey, ImpersonatedThread>();

        internal DelayedImpersonation(Func<ImpersonationCredentials, IImpersonation> impersonationFactory)
        {
            this.impersonationFactory = impersonationFactory;
            Logger.Trace("Delayed impersonation initialized");
        }

        /// <summary>
        /// The lock covers only the lookup, and queuing and waiting happen outside it, so a slow
        /// task for one user does not block others. The class constraint lets null mean failure:
        /// WaitForResult throws when the task threw or returned null.
        /// </summary>
        internal T RunImpersonated<T>(UserKey userKey, Func<T> task) where T : class
        {
            ImpersonatedThread fittingThread;
            lock (this.syncObj)
            {
                if (!this.userToThread.TryGetValue(userKey, out fittingThread))
                {
                    Logger.Debug("Cannot run impersonated task for user {0} because the impersonation is not prepared.", userKey);
                    throw new Exception("Impersonation is not prepared.");
                }
            }
            ImpersonatedTask impersonatedTask = fittingThread.AddTask(task);
            Logger.Debug("Waiting for impersonated task for user {0}.", userKey);
            return (T)impersonatedTask.WaitForResult();
        }

        /// <summary>
        /// Does nothing during shutdown or when a live thread already exists for the user; a thread
        /// that is ending but not yet removed gets replaced by a new one.
        /// </summary>
        internal void PrepareForLaterImpersonation(ImpersonationCredentials credentials)
        {
            ImpersonatedThread thread;
            lock (this.syncObj)
            {
                if (this.ending)
                {
                    Logger.Debug("Not preparing impersonation for user {0} because the system is ending.", credentials.UserKey);
                    return;
                }
                ImpersonatedThread existingThread;
                if (this.userToThread.TryGetValue(credentials.UserKey, out existingThread) && existingThread.IsLive())
                {
                    Logger.Debug("Not preparing impersonation for user {0} because already prepared.", credentials.UserKey);
                    return;
                }

                // The clone gives the thread its own password copy, which the thread disposes, so
                // the caller's SecureString is left alone; Password must still be non-null here
                // because Clone copies it.
                thread = new ImpersonatedThread(this.impersonationFactory, this.RemoveEndingThread, credentials.Clone());
                this.userToThread[credentials.UserKey] = thread;
            }
            Logger.Debug("Prepared impersonation for user {0}.", credentials.UserKey);
            // The thread starts only after its map entry is in place, so even an immediate failure
            // finds the entry for RemoveEndingThread to remove.
            thread.Start();
        }

        /// <summary>
        /// Removes the entry under the lock but ends the thread outside it: End joins the worker,
        /// and the worker's exit callback needs this lock, so holding it would stall the join until
        /// its 30-second timeout and the abort.
        /// </summary>
        internal void Unprepare(UserKey userKey)
        {
            ImpersonatedThread thread;
            lock (this.syncObj)
            {
                if (this.userToThread.TryGetValue(userKey, out thread))
                {
                    Logger.Debug("Unpreparing impersonation for user {0}.", userKey);
                    this.userToThread.Remove(userKey);
                }
                else
                {
                    Logger.Debug("Not unpreparing impersonation for user {0} because not prepared.", userKey);
                    return;
                }
            }
            thread.End();
        }

        /// <summary>
        /// Ends the threads outside the lock, as Unprepare does, and leaves each entry for the
        /// thread's exit callback to remove; unlike End, it still allows new preparations
        /// afterwards.
        /// </summary>
        internal void UnprepareAll()
        {
            Logger.Debug("Unpreparing all impersonations.");
            List<ImpersonatedThread> threads;
            lock (this.syncObj)
            {
                threads = new List<ImpersonatedThread>(this.userToThread.Values);
            }
            foreach (ImpersonatedThread thread in threads)
            {
                thread.End();
            }
        }

        internal void End()
        {
            Logger.Debug("Ending delayed impersonations.");
            List<ImpersonatedThread> threads;
            lock (this.syncObj)
            {
                // Set under the same lock that PrepareForLaterImpersonation checks, so no
                // preparation can slip in after the snapshot below.
                this.ending = true;
                threads = new List<ImpersonatedThread>(this.userToThread.Values);
            }
            foreach (ImpersonatedThread thread in threads)
            {
                thread.End();
            }
        }

        /// <summary>
        /// Removes the entry only if it still points to this exact thread, so an old thread exiting
        /// after a new preparation for the same user does not remove its replacement.
        /// </summary>
        private void RemoveEndingThread(UserKey userKey, ImpersonatedThread thread)
        {
            lock (this.syncObj)
            {
                ImpersonatedThread fittingThread;
                if (this.userToThread.TryGetValue(userKey, out fittingThread) && fittingThread == thread)
                {
                    Logger.Trace("Removing ending thread for user {0}.", userKey);
                    this.userToThread.Remove(userKey);
                }
            }
        }

        /// <summary>
        /// Runs the tasks for one user in FIFO order on one thread whose impersonation stays active
        /// for the thread's whole life.
        /// </summary>
        private class ImpersonatedThread
        {
            private Thread thread;
            private readonly object syncObj = new object();
            /// <summary>
            /// Guarded by this object's syncObj; Run always takes the item at index 0.
            /// </summary>
            private readonly List<ImpersonatedTask> tasks = new List<ImpersonatedTask>();
            /// <summary>
            /// Once true, AddTask refuses work and Run exits at its next check without running the
            /// tasks still queued.
            /// </summary>
            private bool ending;
            private readonly Func<ImpersonationCredentials, IImpersonation> impersonationFactory;
            private readonly ImpersonationCredentials credentials;
            private readonly Action<UserKey, ImpersonatedThread> onEnd;

            internal ImpersonatedThread(Func<ImpersonationCredentials, IImpersonation> impersonationFactory,
                Action<UserKey, ImpersonatedThread> onEnd, ImpersonationCredentials credentials)
            {
                this.impersonationFactory = impersonationFactory;
                this.onEnd = onEnd;
                this.credentials = credentials;
                this.thread = new Thread(this.Run);
                // The null-conditional keeps a null user key from throwing while the thread is
                // named.
                this.thread.Name = "Impersonated thread for: " + credentials.UserKey?.ToString();
            }

            internal void Start()
            {
                this.thread.Start();
            }

            internal void Run()
            {
                Logger.Trace("Running impersonated thread for user {0}.", this.credentials.UserKey);
                try
                {
                    using (IImpersonation impersonation = this.impersonationFactory(this.credentials))
                    {
                        // Once impersonation is established the password is no longer needed, so
                        // it is disposed before the thread waits for any work.
                        this.credentials.DisposePassword();
                        while (true)
                        {
                            ImpersonatedTask task;
                            lock (this.syncObj)
                            {
                                // Waiting in a loop rechecks the condition after each wake-up,
                                // since a pulse does not guarantee that work or an end request is
                                // present.
                                while (!this.ending && this.tasks.Count == 0)
                                {
                                    Monitor.Wait(this.syncObj);
                                }

                                // An end request takes precedence over queued work; End has
                                // already released the waiters of any queued tasks.
                                if (this.ending)
                                {
                                    return;
                                }

                                task = this.tasks[0];
                                this.tasks.RemoveAt(0);
                            }

                            Logger.Debug("Executing impersonated task for user {0}.", this.credentials.UserKey);
                            // Runs outside the lock, so AddTask and End are not blocked while a
                            // task is in progress.
                            task.Execute();
                            Logger.Debug("Executed impersonated task for user {0}.", this.credentials.UserKey);
                        }
                    }
                }
                catch (Exception e)
                {
                    // DisposePassword tolerates repeated calls, so this also covers failures that
                    // happen before the first disposal, such as the factory throwing.
                    this.credentials.DisposePassword();
                    Logger.Error(e, "Error while executing impersonated thread. All scheduled tasks will throw.");
                    // Every queued waiter is released with a null result, so each of their
                    // WaitForResult calls throws instead of hanging.
                    lock (this.syncObj)
                    {
                        this.ending = true;
                        foreach (ImpersonatedTask task in this.tasks)
                        {
                            task.End();
                        }
                    }
                    return;
                }
                finally
                {
                    Logger.Trace("Ending impersonated thread for user {0}.", this.credentials.UserKey);
                    // Runs on every exit path, including the normal return after End, so the owner
                    // map never keeps a stopped thread.
                    this.onEnd(this.credentials.UserKey, this);
                }
            }

            /// <summary>
            /// Throws rather than queuing when the thread is ending, so no caller waits for a task
            /// that would never run; Pulse wakes the one worker waiting in Run.
            /// </summary>
            internal ImpersonatedTask AddTask(Func<object> task)
            {
                lock (this.syncObj)
                {
                    if (this.ending)
                    {
                        Logger.Debug("Cannot run impersonated task for user {0} because the impersonation is ending.", this.credentials.UserKey);
                        throw new Exception("Impersonated thread is ending.");
                    }

                    ImpersonatedTask impersonatedTask = new ImpersonatedTask(task);
                    this.tasks.Add(impersonatedTask);
                    Monitor.Pulse(this.syncObj);
                    return impersonatedTask;
                }
            }

            /// <summary>
            /// Releases the lock before Join, because the worker must take syncObj to see the
            /// ending flag; Abort is used only when the current task does not finish within 30
            /// seconds.
            /// </summary>
            internal void End()
            {
                lock (this.syncObj)
                {
                    this.ending = true;
                    Monitor.Pulse(this.syncObj);
                    // Ending a task that never ran leaves its result null, so that task's
                    // WaitForResult throws.
                    foreach (ImpersonatedTask task in this.tasks)
                    {
                        task.End();
                    }
                }

                if (!this.thread.Join(TimeSpan.FromSeconds(30)))
                {
                    Logger.Debug("Unable to end impersonated thread. Aborting.");
                    this.thread.Abort();
                }
            }

            internal bool IsLive()
            {
                lock (this.syncObj)
                {
                    return !this.ending;
                }
            }
        }

        /// <summary>
        /// A one-shot handoff between the worker that executes the task and the caller that waits
        /// for it; ending marks completion whether or not a result exists.
        /// </summary>
        private class ImpersonatedTask
        {
            private readonly object syncObj = new object();
            private readonly Func<object> task;
            private bool ending;
            private object result;

            internal ImpersonatedTask(Func<object> task)
            {
                this.task = task;
            }

            internal void Execute()
            {
                try
                {
                    this.result = this.task();
                }
                catch (Exception e)
                {
                    // The exception is swallowed here, and the null result is what tells the
                    // waiter that the task failed.
                    Logger.Error(e, "Error while executing impersonated task. Will return null result.");
                }
                finally
                {
                    // Setting the flag and calling PulseAll under the same lock that WaitForResult
                    // waits on means the waiter cannot miss the wake-up.
                    lock (this.syncObj)
                    {
                        this.ending = true;
                        Monitor.PulseAll(this.syncObj);
                    }
                }
            }

            internal object WaitForResult()
            {
                lock (this.syncObj)
                {
                    while (!this.ending)
                    {
                        Monitor.Wait(this.syncObj);
                    }
                    // Null stands for three cases alike: the task threw, the task returned null,
                    // or the task was ended before it ran.
                    if (this.result == null)
                    {
                        throw new Exception("Some error occured while executing task.");
                    }
                    return this.result;
                }
            }

            internal void End()
            {
                lock (this.syncObj)
                {
                    this.ending = true;
                    Monitor.PulseAll(this.syncObj);
                }
            }
        }
    }
}
