/*
 * Makes WCF REST client calls whose operations use a wrapped body send a JSON request when running
 * on Mono. On Mono, AddBindingParameters replaces the endpoint's binding with a CustomBinding copy
 * whose message encoding element is wrapped, so the encoder reports a JSON content type.
 * GetRequestClientFormatter swaps in a formatter that builds the request body itself. That
 * formatter asks the standard formatter for a request with all-null arguments to get its action,
 * headers and HTTP properties. It then attaches a body writer that serializes each parameter as
 * one member of a JSON object. Replies pass through the standard formatter and encoder unchanged.
 */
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
    /// JSON request with an empty body it cannot encode, and sends every request as XML, so there
    /// such requests are written here (a JSON object with a member per parameter, written with the
    /// same JSON serializer WCF uses) and sent as JSON.
    /// </summary>
    public class WrappedJsonClientWebHttpBehavior : WebHttpBehavior
    {
        /// <summary>
        /// Checked once per process: the Mono runtime defines the type Mono.Runtime and other
        /// runtimes don't, so every switch below depends on this one value.
        /// </summary>
        private static readonly bool IsMono = Type.GetType("Mono.Runtime") != null;

        public override void AddBindingParameters(ServiceEndpoint endpoint, BindingParameterCollection bindingParameters)
        {
            base.AddBindingParameters(endpoint, bindingParameters);
            // A binding that is already a CustomBinding is left as it is, so the replaced binding
            // is never wrapped a second time; on other runtimes the binding is never touched.
            if (IsMono && !(endpoint.Binding is CustomBinding))
            {
                var binding = new CustomBinding(endpoint.Binding);
                // Find returns the first MessageEncodingBindingElement, and the wrapper goes into
                // that same index, so the encoder keeps its place in the stack relative to the
                // transport element.
                var encoding = binding.Elements.Find<MessageEncodingBindingElement>();
                binding.Elements[binding.Elements.IndexOf(encoding)] = new JsonEncodingBindingElement(encoding);
                endpoint.Binding = binding;
            }
        }

        protected override IClientMessageFormatter GetRequestClientFormatter(OperationDescription operationDescription, ServiceEndpoint endpoint)
        {
            var formatter = base.GetRequestClientFormatter(operationDescription, endpoint);
            var invoke = operationDescription.Behaviors.Find<WebInvokeAttribute>();
            // Only operations declared with WebInvoke and a WrappedRequest or Wrapped body style
            // get the replacement formatter; WebGet operations, bare bodies and every call off
            // Mono keep the base formatter.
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
                // Serializing an array of the same length but all nulls yields a message with the
                // URI, HTTP method and headers WCF would use; only that metadata is kept, and the
                // real values never go through the base formatter.
                var empty = _formatter.SerializeRequest(messageVersion, new object[parameters.Length]);
                var request = Message.CreateMessage(empty.Version, empty.Headers.Action, new ParametersBodyWriter(_operation, parameters));
                request.Headers.CopyHeadersFrom(empty);
                request.Properties.CopyProperties(empty.Properties);
                // Marking the body format as Json makes the web encoder write the XML infoset from
                // the body writer as JSON text rather than as XML.
                request.Properties[WebBodyFormatMessageProperty.Name] = new WebBodyFormatMessageProperty(WebContentFormat.Json);
                return request;
            }

            public object DeserializeReply(Message message, object[] parameters)
            {
                // Replies need nothing special, so the base formatter reads them.
                return _formatter.DeserializeReply(message, parameters);
            }
        }

        private class ParametersBodyWriter : BodyWriter
        {
            private readonly OperationDescription _operation;
            private readonly object[] _parameters;

            /// <summary>
            /// Passing true marks the body as buffered, so the message can be written more than
            /// once, for example when it is copied.
            /// </summary>
            public ParametersBodyWriter(OperationDescription operation, object[] parameters) : base(true)
            {
                _operation = operation;
                _parameters = parameters;
            }

            protected override void OnWriteBodyContents(XmlDictionaryWriter writer)
            {
                // An element named root with type="object" is the JSON mapping that
                // DataContractJsonSerializer's XML writer understands, so the whole body comes out
                // as one JSON object.
                writer.WriteStartElement("root");
                writer.WriteAttributeString("type", "object");
                // Parts are taken in index order, and each takes its value from the parameter at
                // the same index; parts a (index 0) and b (index 1) with arguments 5 and "x" give
                // {"a":5,"b":"x"}.
                foreach (var part in _operation.Messages[0].Body.Parts.OrderBy(p => p.Index))
                {
                    // A new serializer per part uses the part's name as its root name, so it
                    // writes one named member inside the open root object.
                    new DataContractJsonSerializer(part.Type, part.Name).WriteObject(writer, _parameters[part.Index]);
                }
                writer.WriteEndElement();
            }
        }
    
        /// <summary>The web encoding, with requests sent as JSON.</summary>
        private class JsonEncodingBindingElement : MessageEncodingBindingElement
        {
            /// <summary>
            /// All settings and properties are delegated to this inner element; only the encoder
            /// factory it builds is wrapped.
            /// </summary>
            private readonly MessageEncodingBindingElement _inner;

            public JsonEncodingBindingElement(MessageEncodingBindingElement inner)
            {
                _inner = inner;
            }

            public override MessageVersion MessageVersion
            {
                get { return _inner.MessageVersion; }
                set { _inner.MessageVersion = value; }
            }

            /// <summary>
            /// The inner factory is wrapped, so the inner encoder still does all the reading and
            /// writing.
            /// </summary>
            public override MessageEncoderFactory CreateMessageEncoderFactory()
            {
                return new JsonEncoderFactory(_inner.CreateMessageEncoderFactory());
            }

            /// <summary>
            /// Cloning the inner element and wrapping the clone keeps the JSON encoder on every
            /// copy of the binding.
            /// </summary>
            public override BindingElement Clone()
            {
                return new JsonEncodingBindingElement((MessageEncodingBindingElement)_inner.Clone());
            }

            public override IChannelFactory<TChannel> BuildChannelFactory<TChannel>(BindingContext context)
            {
                // An encoding element adds itself to the binding parameters, which is how the
                // transport below finds its message encoder; the rest of the stack is then built
                // unchanged.
                context.BindingParameters.Add(this);
                return context.BuildInnerChannelFactory<TChannel>();
            }

            public override T GetProperty<T>(BindingContext context)
            {
                return _inner.GetProperty<T>(context);
            }
        }

        private class JsonEncoderFactory : MessageEncoderFactory
        {
            private readonly MessageEncoderFactory _inner;

            public JsonEncoderFactory(MessageEncoderFactory inner)
            {
                _inner = inner;
            }

            public override MessageEncoder Encoder
            {
                // A new JsonEncoder around the inner encoder is returned on every get; it differs
                // from the inner one only in the content type it reports.
                get { return new JsonEncoder(_inner.Encoder); }
            }

            public override MessageVersion MessageVersion
            {
                get { return _inner.MessageVersion; }
            }
        }

        private class JsonEncoder : MessageEncoder
        {
            private readonly MessageEncoder _inner;

            public JsonEncoder(MessageEncoder inner)
            {
                _inner = inner;
            }

            /// <summary>
            /// The transport takes the Content-Type header of outgoing requests from here, so the
            /// request is labelled as JSON.
            /// </summary>
            public override string ContentType
            {
                get { return "application/json; charset=utf-8"; }
            }

            public override string MediaType
            {
                get { return "application/json"; }
            }

            public override MessageVersion MessageVersion
            {
                get { return _inner.MessageVersion; }
            }

            /// <summary>
            /// Everything else is delegated, so reading replies and writing bodies stay with the
            /// inner web encoder, which picks JSON or XML per message from its body format
            /// property.
            /// </summary>
            public override bool IsContentTypeSupported(string contentType)
            {
                return _inner.IsContentTypeSupported(contentType);
            }

            public override Message ReadMessage(ArraySegment<byte> buffer, BufferManager bufferManager, string contentType)
            {
                return _inner.ReadMessage(buffer, bufferManager, contentType);
            }

            public override Message ReadMessage(System.IO.Stream stream, int maxSizeOfHeaders, string contentType)
            {
                return _inner.ReadMessage(stream, maxSizeOfHeaders, contentType);
            }

            public override ArraySegment<byte> WriteMessage(Message message, int maxMessageSize, BufferManager bufferManager, int messageOffset)
            {
                return _inner.WriteMessage(message, maxMessageSize, bufferManager, messageOffset);
            }

            public override void WriteMessage(Message message, System.IO.Stream stream)
            {
                _inner.WriteMessage(message, stream);
            }
        }
    }
}
