using System;
using System.Linq;
using System.Runtime.Serialization.Json;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.ServiceModel.Web;
using System.Xml;

namespace WELVALIA.Services.Connector
{
    /// <summary>
    /// The REST behavior of the HTTP client channels (WebHttpBehavior). Mono's WCF writes a wrapped
    /// JSON request with an empty body it cannot encode, so there such requests are written here:
    /// a JSON object with a member per parameter, written with the same JSON serializer WCF uses.
    /// </summary>
    public class WrappedJsonClientWebHttpBehavior : WebHttpBehavior
    {
        private static readonly bool IsMono = Type.GetType("Mono.Runtime") != null;

        protected override IClientMessageFormatter GetRequestClientFormatter(OperationDescription operationDescription, ServiceEndpoint endpoint)
        {
            var formatter = base.GetRequestClientFormatter(operationDescription, endpoint);
            var invoke = operationDescription.Behaviors.Find<WebInvokeAttribute>();
            if (!IsMono || invoke == null || (invoke.BodyStyle != WebMessageBodyStyle.WrappedRequest && invoke.BodyStyle != WebMessageBodyStyle.Wrapped))
            {
                return formatter;
            }
            return new WrappedJsonRequestFormatter(operationDescription, formatter);
        }

        private class WrappedJsonRequestFormatter : IClientMessageFormatter
        {
            private readonly OperationDescription _operation;
            private readonly IClientMessageFormatter _formatter;

            public WrappedJsonRequestFormatter(OperationDescription operation, IClientMessageFormatter formatter)
            {
                _operation = operation;
                _formatter = formatter;
            }

            /// <summary>
            /// The request WCF makes (its address and HTTP properties) with the parameters as the body.
            /// </summary>
            public Message SerializeRequest(MessageVersion messageVersion, object[] parameters)
            {
                var empty = _formatter.SerializeRequest(messageVersion, new object[parameters.Length]);
                var request = Message.CreateMessage(empty.Version, empty.Headers.Action, new ParametersBodyWriter(_operation, parameters));
                request.Headers.CopyHeadersFrom(empty);
                request.Properties.CopyProperties(empty.Properties);
                request.Properties[WebBodyFormatMessageProperty.Name] = new WebBodyFormatMessageProperty(WebContentFormat.Json);
                var http = (HttpRequestMessageProperty)request.Properties[HttpRequestMessageProperty.Name];
                http.Headers["Content-Type"] = "application/json";
                return request;
            }

            public object DeserializeReply(Message message, object[] parameters)
            {
                return _formatter.DeserializeReply(message, parameters);
            }
        }

        private class ParametersBodyWriter : BodyWriter
        {
            private readonly OperationDescription _operation;
            private readonly object[] _parameters;

            public ParametersBodyWriter(OperationDescription operation, object[] parameters) : base(true)
            {
                _operation = operation;
                _parameters = parameters;
            }

            protected override void OnWriteBodyContents(XmlDictionaryWriter writer)
            {
                writer.WriteStartElement("root");
                writer.WriteAttributeString("type", "object");
                foreach (var part in _operation.Messages[0].Body.Parts.OrderBy(p => p.Index))
                {
                    new DataContractJsonSerializer(part.Type, part.Name).WriteObject(writer, _parameters[part.Index]);
                }
                writer.WriteEndElement();
            }
        }
    }
}
