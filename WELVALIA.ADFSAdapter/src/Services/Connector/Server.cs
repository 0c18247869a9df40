/*
 * Describes one server endpoint by host and port and tracks its health through the last recorded
 * connection exception. IsAlive is true until SetException is first called. Nothing in the class
 * clears the exception, so a marked Server stays not alive. IsActive starts false.
 */
using System;
using WELVALIA.Utilities.Collections;

namespace WELVALIA.Services.Connector
{
    public class Server
    {

        private Option<Exception> _exception = new None<Exception>();

        public string Hostname { get; private set; }
        public UInt16 Port { get; private set; }

        public Option<Exception> ConnectionException { get { return _exception; } }

        public void SetException(Exception ex)
        {
            // A later call replaces the stored exception, so ConnectionException always holds the
            // most recent one.
            _exception = new Some<Exception>(ex);
        }

        public Boolean IsAlive
        {
            get
            {
                return !_exception.HasValue;
            }
        }

        public String Version { get; set; }

        public Boolean IsActive { get; set; }

        public Server(String hostname, UInt16 port)
        {
            Hostname = hostname;
            Port = port;
            IsActive = false;
        }

    }
}
