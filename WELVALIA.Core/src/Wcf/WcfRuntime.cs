using System;
using System.ServiceModel;

namespace WELVALIA.Core.Wcf
{
    /// <summary>
    /// Where the hosting runs on Mono's WCF, whose web endpoints differ in what they keep and
    /// write.
    /// </summary>
    public static class WcfRuntime
    {
        public static readonly bool IsMono = Type.GetType("Mono.Runtime") != null;

        /// <summary>
        /// The request body the web hosting kept after reading it (Mono's request message can't be
        /// read a second time).
        /// </summary>
        public const string RequestBodyProperty = "WELVALIA.RequestBody";

        /// <summary>
        /// The request as text: the kept body where there is one, else the request message.
        /// </summary>
        public static string GetRequestText(OperationContext operationContext)
        {
            object body;
            if (operationContext.IncomingMessageProperties.TryGetValue(RequestBodyProperty, out body))
            {
                return (string)body;
            }
            return operationContext.RequestContext.RequestMessage.ToString();
        }
    }
}
