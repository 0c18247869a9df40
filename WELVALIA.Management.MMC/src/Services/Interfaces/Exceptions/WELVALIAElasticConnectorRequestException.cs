using System;

namespace WELVALIA.Services.Interfaces.Exceptions
{
    /// <summary>
    /// Represents errors that occur during communication with elastic server.
    /// </summary>
    [Serializable]
    public class WELVALIAElasticConnectorRequestException : WELVALIAElasticConnectorException
    {
        /// <summary>
        /// Default constructor
        /// </summary>
        public WELVALIAElasticConnectorRequestException()
            : base("Error during communication with elastic server.")
        { }
        /// <summary>
        /// Constructor that takes arbitrary exception message.
        /// </summary>
        /// <param name="message">Exception message.</param>
        public WELVALIAElasticConnectorRequestException(String message) : base(message) { }
        /// <summary>
        /// Serialization constructor.
        /// </summary>
        protected WELVALIAElasticConnectorRequestException(String message, ReCreateConstructorMarker_DoNotUseThisConstructor m) : base(message, m) { }
    }
}
