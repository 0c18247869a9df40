/*
 * Adapts the standard web HTTP pieces of WCF so that a web endpoint works under Mono.
 * CreateBinding swaps the web message encoding element for one whose encoder turns an empty body
 * into an empty JSON message and writes fault messages without a body. ApplyDispatchBehavior wraps
 * every operation's formatter and invoker. On a request, the formatter parses wrapped JSON itself
 * and stores the body text; the invoker runs the authorization check and the operation, and on an
 * exception it returns the error handlers' fault as a FaultReply, which SerializeReply sends with
 * the status set on the outgoing response. AddServiceTypeBehaviors is applied to the host before
 * it opens.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Runtime.Serialization.Json;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.ServiceModel.Security;
using System.ServiceModel.Web;
using System.Xml;
using WELVALIA.Core.Wcf;

namespace WELVALIA.Core.WindowsService
{
    /// <summary>
    /// The web endpoints as Mono's WCF hosts them. Its formatter reads only the first parameter of
    /// a wrapped JSON request; the fault it writes itself for an exception ends the process, as
    /// does an empty request body; the error handlers' fault goes out without their HTTP status.
    /// This behavior reads every wrapped parameter, keeping the body it read for the JWT check
    /// (WcfRuntime.GetRequestText), and answers an operation's exception with the fault and status
    /// the error handlers provide; its binding accepts empty requests and writes no body for Mono's
    /// own faults. Before each operation it asks the host's authorization manager, which Mono's
    /// dispatcher never calls; a refusal is answered like an operation's exception.
    /// </summary>
    public class MonoWebHttpBehavior : WebHttpBehavior
    {
        public static Binding CreateBinding(WebHttpBinding binding)
        {
            // Works on the element list so that the transport and other elements stay as the
            // WebHttpBinding configured them; only the encoder changes.
            var elements = binding.CreateBindingElements();
            var encoding = elements.Find<WebMessageEncodingBindingElement>();
            // Replaced at the same index, which keeps the element order of the stack.
            elements[elements.IndexOf(encoding)] = new EncodingBindingElement(encoding);
            return new CustomBinding(elements);
        }

        /// <summary>
        /// Mono's ServiceHost, given the service object, leaves out the service behaviors its type
        /// carries as attributes (the error handling among them).
        /// </summary>
        public static void AddServiceTypeBehaviors(ServiceHost host)
        {
            // Requires a host built with a service object, because SingletonInstance is read.
            // Inherited attributes are included, and a behavior is added only when none of its
            // type is present yet, so an already configured behavior of that type is kept.
            foreach (IServiceBehavior behavior in host.SingletonInstance.GetType().GetCustomAttributes(typeof(IServiceBehavior), true))
            {
                if (!host.Description.Behaviors.Contains(behavior.GetType()))
                    host.Description.Behaviors.Add(behavior);
            }
        }

        public override void ApplyDispatchBehavior(ServiceEndpoint endpoint, EndpointDispatcher endpointDispatcher)
        {
            // The base sets up the standard formatters and invokers first; the wrappers then
            // delegate to them.
            base.ApplyDispatchBehavior(endpoint, endpointDispatcher);
            foreach (var operation in endpointDispatcher.DispatchRuntime.Operations)
            {
                // Matched by name; the description supplies the parameter names and types the
                // formatter needs.
                var description = endpoint.Contract.Operations.Find(operation.Name);
                operation.Formatter = new Formatter(operation.Formatter, description, GetBodyStyle(description));
                operation.Invoker = new Invoker(operation.Invoker);
            }
        }

        private WebMessageBodyStyle GetBodyStyle(OperationDescription operation)
        {
            var invoke = operation.Behaviors.Find<WebInvokeAttribute>();
            // An explicitly set BodyStyle on WebInvoke wins; otherwise, and for operations without
            // WebInvoke, the behavior's DefaultBodyStyle applies.
            return invoke != null && invoke.IsBodyStyleSetExplicitly ? invoke.BodyStyle : DefaultBodyStyle;
        }

        /// <summary>
        /// What an operation answers when it threw: the fault its error handlers provided.
        /// </summary>
        private class FaultReply
        {
            /// <summary>
            /// Always non-null when a FaultReply is returned, because Invoke rethrows instead when
            /// no handler produced a fault.
            /// </summary>
            public Message Fault;
        }

        private class Invoker : IOperationInvoker
        {
            private readonly IOperationInvoker _inner;

            public Invoker(IOperationInvoker inner)
            {
                _inner = inner;
            }

            /// <summary>
            /// Only the synchronous Invoke is wrapped; the other members pass straight to the inner
            /// invoker.
            /// </summary>
            public bool IsSynchronous { get { return _inner.IsSynchronous; } }
            public object[] AllocateInputs() { return _inner.AllocateInputs(); }
            public IAsyncResult InvokeBegin(object instance, object[] inputs, AsyncCallback callback, object state) { return _inner.InvokeBegin(instance, inputs, callback, state); }
            public object InvokeEnd(object instance, out object[] outputs, IAsyncResult result) { return _inner.InvokeEnd(instance, out outputs, result); }

            public object Invoke(object instance, object[] inputs, out object[] outputs)
            {
                try
                {
                    // Mono's dispatcher never asks the host's authorization manager; WCF asks it
                    // before every operation (none set: access granted).
                    var authorization = OperationContext.Current.Host.Authorization.ServiceAuthorizationManager;
                    if (authorization != null && !authorization.CheckAccess(OperationContext.Current))
                        throw new SecurityAccessDeniedException();
                    return _inner.Invoke(instance, inputs, out outputs);
                }
                catch (Exception e)
                {
                    // An invoker that calls through reflection wraps the operation's exception in
                    // TargetInvocationException, so the handlers see the inner exception instead.
                    var error = e is TargetInvocationException && e.InnerException != null ? e.InnerException : e;
                    var errorHandlers = OperationContext.Current.EndpointDispatcher.ChannelDispatcher.ErrorHandlers;
                    Message fault = null;
                    // Each handler may replace the fault passed by ref, so the last one that sets
                    // it wins; MessageVersion.None suits these plain HTTP endpoints.
                    foreach (var handler in errorHandlers)
                        handler.ProvideFault(error, MessageVersion.None, ref fault);
                    // HandleError runs after ProvideFault and stops at the first handler that
                    // returns true.
                    foreach (var handler in errorHandlers)
                        if (handler.HandleError(error))
                            break;
                    // When no handler produced a fault, the caught exception is rethrown to Mono's
                    // own handling.
                    if (fault == null)
                        throw;
                    // The out parameter must be assigned; the FaultReply then reaches
                    // SerializeReply in place of an operation result.
                    outputs = new object[0];
                    return new FaultReply { Fault = fault };
                }
            }
        }

        private class Formatter : IDispatchMessageFormatter
        {
            private readonly IDispatchMessageFormatter _inner;
            private readonly OperationDescription _operation;
            private readonly bool _wrappedRequest;

            public Formatter(IDispatchMessageFormatter inner, OperationDescription operation, WebMessageBodyStyle bodyStyle)
            {
                _inner = inner;
                _operation = operation;
                // Only the wrapped request styles are parsed here, and bare bodies go to the inner
                // formatter.
                _wrappedRequest = bodyStyle == WebMessageBodyStyle.Wrapped || bodyStyle == WebMessageBodyStyle.WrappedRequest;
            }

            public void DeserializeRequest(Message message, object[] parameters)
            {
                object format;
                message.Properties.TryGetValue(WebBodyFormatMessageProperty.Name, out format);
                // Non-JSON bodies and messages without a body format property also fall back to
                // the inner formatter.
                if (!_wrappedRequest || !(format is WebBodyFormatMessageProperty) || ((WebBodyFormatMessageProperty)format).Format != WebContentFormat.Json)
                {
                    _inner.DeserializeRequest(message, parameters);
                    return;
                }

                // Makes WebOperationContext.Current available to the operation and to
                // SerializeReply, adding it only when it is absent.
                if (WebOperationContext.Current == null)
                    OperationContext.Current.Extensions.Add(new WebOperationContext(OperationContext.Current));

                var document = new XmlDocument();
                // For an empty message, such as the one the encoder builds for an empty body, the
                // document stays without a root and every parameter gets its default.
                if (!message.IsEmpty)
                {
                    var reader = message.GetReaderAtBodyContents();
                    reader.MoveToContent();
                    // The JSON reader presents the body as XML, with one child element per member,
                    // and loading it whole lets each parameter be found by name.
                    document.Load(reader);
                }
                // Stores the XML text of the JSON mapping rather than the raw bytes; an empty
                // request stores an empty string.
                OperationContext.Current.IncomingMessageProperties[WcfRuntime.RequestBodyProperty] = document.OuterXml;

                // Parameters are matched to the input parts by position, and each part supplies
                // the member name and type.
                var parts = _operation.Messages.First(m => m.Direction == MessageDirection.Input).Body.Parts;
                for (int i = 0; i < parameters.Length; i++)
                {
                    var part = parts[i];
                    var element = document.DocumentElement == null ? null : document.DocumentElement.ChildNodes.OfType<XmlElement>().FirstOrDefault(e => e.LocalName == part.Name);
                    // A missing member leaves its parameter at the default. For example, body
                    // {"a":1} for int parameters a and b gives a=1 and b=0, and a missing string
                    // would be null. Each present member is read with the part name as root name,
                    // since the element carries that name.
                    parameters[i] = element == null
                        ? (part.Type.IsValueType ? Activator.CreateInstance(part.Type) : null)
                        : new DataContractJsonSerializer(part.Type, part.Name).ReadObject(new XmlNodeReader(element));
                }
            }

            public Message SerializeReply(MessageVersion messageVersion, object[] parameters, object result)
            {
                var faultReply = result as FaultReply;
                // Normal results are serialized by the inner formatter.
                if (faultReply == null)
                    return _inner.SerializeReply(messageVersion, parameters, result);

                var response = WebOperationContext.Current.OutgoingResponse;
                // Copies the status and content type the error handlers set on the outgoing
                // response; other response headers are not copied.
                var httpResponse = new HttpResponseMessageProperty { StatusCode = response.StatusCode };
                if (response.ContentType != null)
                    httpResponse.Headers[HttpResponseHeader.ContentType] = response.ContentType;
                // Attached as the HTTP response property so that the transport sends this status
                // with the fault.
                faultReply.Fault.Properties[HttpResponseMessageProperty.Name] = httpResponse;
                return faultReply.Fault;
            }
        }

        private class EncodingBindingElement : MessageEncodingBindingElement
        {
            private readonly WebMessageEncodingBindingElement _inner;

            public EncodingBindingElement(WebMessageEncodingBindingElement inner)
            {
                _inner = inner;
            }

            public override MessageVersion MessageVersion { get { return _inner.MessageVersion; } set { _inner.MessageVersion = value; } }
            /// <summary>
            /// Wraps the inner factory's encoder so that the streamed read and write can behave
            /// differently.
            /// </summary>
            public override MessageEncoderFactory CreateMessageEncoderFactory() { return new EncoderFactory(_inner.CreateMessageEncoderFactory().Encoder); }
            public override BindingElement Clone() { return new EncodingBindingElement((WebMessageEncodingBindingElement)_inner.Clone()); }
            public override T GetProperty<T>(BindingContext context) { return _inner.GetProperty<T>(context); }
            public override bool CanBuildChannelListener<TChannel>(BindingContext context) { return context.CanBuildInnerChannelListener<TChannel>(); }

            public override IChannelListener<TChannel> BuildChannelListener<TChannel>(BindingContext context)
            {
                // Adds itself to the binding parameters, where the transport below looks for the
                // message encoder, and adds no channel of its own.
                context.BindingParameters.Add(this);
                return context.BuildInnerChannelListener<TChannel>();
            }
        }

        private class EncoderFactory : MessageEncoderFactory
        {
            private readonly MessageEncoder _encoder;

            public EncoderFactory(MessageEncoder inner)
            {
                _encoder = new Encoder(inner);
            }

            public override MessageEncoder Encoder { get { return _encoder; } }
            public override MessageVersion MessageVersion { get { return _encoder.MessageVersion; } }
        }

        private class Encoder : MessageEncoder
        {
            private readonly MessageEncoder _inner;

            public Encoder(MessageEncoder inner)
            {
                _inner = inner;
            }

            public override string ContentType { get { return _inner.ContentType; } }
            public override string MediaType { get { return _inner.MediaType; } }
            public override MessageVersion MessageVersion { get { return _inner.MessageVersion; } }
            public override bool IsContentTypeSupported(string contentType) { return _inner.IsContentTypeSupported(contentType); }
            /// <summary>
            /// Buffered reads and writes delegate unchanged; only the streamed overloads below
            /// differ.
            /// </summary>
            public override Message ReadMessage(ArraySegment<byte> buffer, BufferManager bufferManager, string contentType) { return _inner.ReadMessage(buffer, bufferManager, contentType); }
            public override ArraySegment<byte> WriteMessage(Message message, int maxMessageSize, BufferManager bufferManager, int messageOffset) { return _inner.WriteMessage(message, maxMessageSize, bufferManager, messageOffset); }

            public override Message ReadMessage(Stream stream, int maxSizeOfHeaders, string contentType)
            {
                // The whole body is copied into memory to learn its length before parsing.
                var body = new MemoryStream();
                stream.CopyTo(body);
                body.Position = 0;
                if (body.Length > 0)
                    return _inner.ReadMessage(body, maxSizeOfHeaders, contentType);

                // For an empty body, builds a message with no body and no action, marked as JSON
                // so the formatter treats it as an empty wrapped request.
                var message = Message.CreateMessage(MessageVersion.None, (string)null);
                message.Properties.Add(WebBodyFormatMessageProperty.Name, new WebBodyFormatMessageProperty(WebContentFormat.Json));
                // Records this encoder on the message, as a message read through an encoder would
                // carry.
                message.Properties.Encoder = this;
                return message;
            }

            public override void WriteMessage(Message message, Stream stream)
            {
                // Messages marked as faults are written with an empty body.
                if (!message.IsFault)
                    _inner.WriteMessage(message, stream);
            }
        }
    }
}
