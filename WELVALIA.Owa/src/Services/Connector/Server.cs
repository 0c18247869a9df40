namespace WELVALIA.Services.Connector
{
    using System;

    using WELVALIA.Utilities.Collections;

    /// <summary>
    /// Defines a service provider
    /// </summary>
    public class Server
    {
        /// <summary>
        /// _exception
        /// </summary>
        private Option<Exception> _exception = new None<Exception>();

        /// <summary>
        /// Initializes a new instance of the <see cref="Server"/> class.
        /// </summary>
        /// <param name="hostname">
        /// The hostname.
        /// </param>
        /// <param name="port">
        /// The port.
        /// </param>
        public Server(string hostname, ushort port)
        {
            // New servers start inactive with no exception, so IsAlive is true until SetException
            // is called.
            Hostname = hostname;
            Port = port;
            IsActive = false;
        }

        /// <summary>
        /// Gets or sets the hostname.
        /// </summary>
        /// <value>
        /// The hostname.
        /// </value>
        public string Hostname { get; private set; }

        /// <summary>
        /// Gets or sets the port.
        /// </summary>
        /// <value>
        /// The port.
        /// </value>
        public ushort Port { get; private set; }

        /// <summary>
        /// Gets or sets the version.
        /// </summary>
        /// <value>
        /// The version.
        /// </value>
        public string Version { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether is active.
        /// </summary>
        /// <value>
        /// Whether server is active.
        /// </value>
        public bool IsActive { get; set; }

        /// <summary>
        /// Gets the connection exception.
        /// </summary>
        /// <value>
        /// The connection exception.
        /// </value>
        public Option<Exception> ConnectionException
        {
            get
            {
                return _exception;
            }
        }

        /// <summary>
        /// The set exception.
        /// </summary>
        /// <param name="ex">
        /// The ex.
        /// </param>
        public void SetException(Exception ex)
        {
            // Once an exception is set, IsAlive stays false. Nothing shown clears it again.
            _exception = new Some<Exception>(ex);
        }

        /// <summary>
        /// Gets a value indicating whether is alive.
        /// </summary>
        /// <value>
        /// Whether the connection is alive.
        /// </value>
        public bool IsAlive
        {
            get { return !_exception.HasValue; }
        }
    }
}
