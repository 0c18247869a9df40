using System;

namespace WELVALIA.Services.Interfaces.Exceptions
{
    /// <summary>
    /// Base class for all WELVALIA Elastic connector exceptions.
    /// </summary>
    [Serializable]
    public abstract class WELVALIAElasticConnectorException : WelvaliaException
    {
        /// <summary>
        /// Default constructor
        /// </summary>
        protected WELVALIAElasticConnectorException() : base() { }
        /// <summary>
        /// Constructor that takes arbitrary exception message.
        /// </summary>
        /// <param name="message">Exception message.</param>
        protected WELVALIAElasticConnectorException(String message) : base(message) { }
        /// <summary>
        /// Serialization constructor.
        /// </summary>
        protected WELVALIAElasticConnectorException(String message, ReCreateConstructorMarker_DoNotUseThisConstructor m) : base(message, m) { }
    }
}
