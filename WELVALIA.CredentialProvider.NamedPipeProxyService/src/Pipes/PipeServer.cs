/*
 * Start creates one server stream for each allowed instance and gives each its own background
 * thread running Serve. Serve loops: it waits for a client, runs the conversation through the base
 * Pipe's HandlePipeConnection, then disconnects so the instance can take the next client. _streams
 * is shared between those threads and Stop, so every change to it happens under its lock. Stop
 * raises _stopping before it disposes the streams. The exceptions this causes in waiting threads
 * then end those threads quietly instead of being logged and replaced.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Pipes;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Threading;

namespace WELVALIA.CredentialProvider.NamedPipeProxyService.Pipes {
    /// <summary>
    /// Serves a named pipe with a fixed number of instances, each on its own thread, answering every
    /// message with the handler. On Windows the pipe is open to the system account and
    /// administrators, and a public pipe also to authenticated users; other systems have no pipe
    /// ACLs.
    /// </summary>
    public class PipeServer : Pipe {
        private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Used both as the number of threads Start creates and as the instance limit given to
        /// every stream. All streams of one pipe name therefore pass the same limit.
        /// </summary>
        private readonly int _maxNumOfInstances;
        private readonly bool _isPublic;
        /// <summary>
        /// Only Start and Stop touch this list, so it is not locked.
        /// </summary>
        private readonly List<Thread> _threads = new List<Thread>();
        private readonly List<NamedPipeServerStream> _streams = new List<NamedPipeServerStream>();
        /// <summary>
        /// Volatile so that serving threads see Stop's flag without taking a lock.
        /// </summary>
        private volatile bool _stopping;

        public PipeServer(string name, int maxNumOfInstances, Func<IDictionary<string, object>, IDictionary<string, object>> handler, bool isPublic)
            : base(name, handler) {
            _maxNumOfInstances = maxNumOfInstances;
            _isPublic = isPublic;
        }

        public void Start() {
            // Cleared so that a server that was stopped can be started again.
            _stopping = false;
            for (int i = 0; i < _maxNumOfInstances; i++) {
                var stream = CreateStream();
                lock (_streams) {
                    _streams.Add(stream);
                }
                // Background threads do not keep the process alive. For a pipe named "cp" with
                // three instances, the threads are "cp #0", "cp #1" and "cp #2".
                var thread = new Thread(() => Serve(stream)) { IsBackground = true, Name = Name + " #" + i };
                _threads.Add(thread);
                thread.Start();
            }
        }

        /// <summary>
        /// Closing the instances ends their waits; a conversation under way ends with its pipe.
        /// </summary>
        public void Stop() {
            _stopping = true;
            lock (_streams) {
                foreach (var stream in _streams) {
                    // Disposing a stream makes a WaitForConnection blocked on it throw, which ends
                    // that thread's loop through the _stopping check.
                    stream.Dispose();
                }
                _streams.Clear();
            }
            foreach (var thread in _threads) {
                // Waits at most 10 seconds per thread. A thread still running after that is left
                // behind, and since it is a background thread it does not block process exit.
                thread.Join(TimeSpan.FromSeconds(10));
            }
            _threads.Clear();
        }

        private NamedPipeServerStream CreateStream() {
            if (Environment.OSVersion.Platform != PlatformID.Win32NT) {
                // No PipeSecurity is applied here, so the platform's default pipe access applies.
                return new NamedPipeServerStream(Name, PipeDirection.InOut, _maxNumOfInstances, PipeTransmissionMode.Byte, PipeOptions.WriteThrough);
            }
            var security = new PipeSecurity();
            security.AddAccessRule(new PipeAccessRule(new SecurityIdentifier(WellKnownSidType.LocalSystemSid, null), PipeAccessRights.FullControl, AccessControlType.Allow));
            security.AddAccessRule(new PipeAccessRule(new SecurityIdentifier(WellKnownSidType.BuiltinAdministratorsSid, null), PipeAccessRights.FullControl, AccessControlType.Allow));
            if (_isPublic) {
                // Authenticated users get only read and write, not the full control given to the
                // system account and administrators.
                security.AddAccessRule(new PipeAccessRule(new SecurityIdentifier(WellKnownSidType.AuthenticatedUserSid, null), PipeAccessRights.ReadWrite, AccessControlType.Allow));
            }
            return new NamedPipeServerStream(Name, PipeDirection.InOut, _maxNumOfInstances, PipeTransmissionMode.Byte, PipeOptions.WriteThrough, 0, 0, security);
        }

        private void Serve(NamedPipeServerStream stream) {
            while (!_stopping) {
                try {
                    stream.WaitForConnection();
                    HandlePipeConnection(stream, null);
                    // Frees this instance for the next client without creating a new stream.
                    stream.Disconnect();
                }
                catch (Exception e) {
                    // While stopping, exceptions are expected from the disposed streams and are
                    // not logged.
                    if (_stopping) {
                        return;
                    }
                    Logger.Error(e, "Pipe {0} connection failed", Name);
                    // The instance is replaced, since a failed one may not accept connections again.
                    lock (_streams) {
                        _streams.Remove(stream);
                        stream.Dispose();
                        // Checked again under the lock. Stop may have cleared the list after the
                        // first check, and a stream added now would never be disposed.
                        if (_stopping) {
                            return;
                        }
                        stream = CreateStream();
                        _streams.Add(stream);
                    }
                }
            }
        }
    }
}
