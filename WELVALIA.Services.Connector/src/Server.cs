/*
 * Describes one service endpoint by host and port, with a settable version and active flag and an
 * optional connection exception. The exception starts as None; after SetException it holds Some,
 * IsAlive becomes false, and nothing here resets it.
 */
using System;
using WELVALIA.Utilities.Collections;

namespace WELVALIA.Services.Connector
{
    public class Server
    {
        public Server(string hostname, ushort port)
        {
            Hostname = hostname;
            Port = port;
            IsActive = false;
        }

        public string Hostname { get; private set; }
        public ushort Port { get; private set; }
        public string Version { get; set; }
        public bool IsActive { get; set; }

        public Option<Exception> ConnectionException
        {
            get { return _exception; }
        }

        private Option<Exception> _exception =
            new None<Exception>();

        public void SetException(Exception ex)
        {
            _exception = new Some<Exception>(ex);
        }

        public bool IsAlive
        {
            get { return !_exception.HasValue; }
        }
    }
}
