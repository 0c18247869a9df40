using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Dispatcher;

namespace WELVALIA.Core.Wcf
{
    /// <summary>
    /// The JWT check reads the request body (its jwtHash) while or after the operation runs. Mono
    /// does not keep the body once it has been deserialized, so there a copy is kept with the
    /// operation context; elsewhere the request itself stays readable.
    /// </summary>
    public class RequestCopyInspector : IDispatchMessageInspector
    {
        private const string RequestCopyProperty = "WELVALIA.RequestCopy";

        public object AfterReceiveRequest(ref Message request, IClientChannel channel, InstanceContext instanceContext)
        {
            if (OperationContext.Current != null && !request.IsEmpty)
            {
                var buffer = request.CreateBufferedCopy(int.MaxValue);
                request = buffer.CreateMessage();
                OperationContext.Current.IncomingMessageProperties[RequestCopyProperty] = buffer;
            }
            return null;
        }

        public void BeforeSendReply(ref Message reply, object correlationState)
        {
        }

        /// <summary>
        /// The request as text, from the kept copy when there is one.
        /// </summary>
        public static string GetRequestText(OperationContext operationContext)
        {
            object buffer;
            if (operationContext.IncomingMessageProperties.TryGetValue(RequestCopyProperty, out buffer))
            {
                return ((MessageBuffer)buffer).CreateMessage().ToString();
            }
            return operationContext.RequestContext.RequestMessage.ToString();
        }
    }
}
