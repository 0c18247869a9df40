using System;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Json;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.ServiceModel.Web;
using System.Xml;

namespace WELVALIA.Core.Wcf
{
    /// <summary>
    /// The REST behavior of the HTTP hosts (WebHttpBehavior). Mono's WCF cannot read a wrapped JSON request with
    /// more than one parameter, so there such requests are read here: each member of the JSON
    /// object goes to the parameter of its name (missing ones keep their defaults), read with the
    /// same JSON serializer WCF uses; the body is kept for the JWT check, which reads it later.
    /// </summary>
    public class WrappedJsonWebHttpBehavior : WebHttpBehavior
    {
        private const string RequestBodyProperty = "WELVALIA.RequestBody";

        /// <summary>
        /// The request as text: the request message where it can still be read, else the body kept
        /// when the request was read here.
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

        /// <summary>
        /// Mono also ignores service behaviors given as attributes of the service class, so the
        /// core's error handler is added here when its attribute did not take effect.
        /// </summary>
        protected override void AddServerErrorHandlers(ServiceEndpoint endpoint, EndpointDispatcher endpointDispatcher)
        {
            base.AddServerErrorHandlers(endpoint, endpointDispatcher);
            var description = endpointDispatcher.ChannelDispatcher.Host.Description;
            if (WcfRuntime.IsMono && description.Behaviors.Find<WelvaliaExceptionErrorHandlingBehaviorAttribute>() == null &&
                description.ServiceType.GetCustomAttributes(typeof(WelvaliaExceptionErrorHandlingBehaviorAttribute), true).Length > 0)
            {
                endpointDispatcher.ChannelDispatcher.ErrorHandlers.Add(new WelvaliaExceptionErrorHandler());
            }
        }

        protected override IDispatchMessageFormatter GetRequestDispatchFormatter(OperationDescription operationDescription, ServiceEndpoint endpoint)
        {
            var formatter = base.GetRequestDispatchFormatter(operationDescription, endpoint);
            var invoke = operationDescription.Behaviors.Find<WebInvokeAttribute>();
            if (!WcfRuntime.IsMono || invoke == null || (invoke.BodyStyle != WebMessageBodyStyle.WrappedRequest && invoke.BodyStyle != WebMessageBodyStyle.Wrapped))
            {
                return formatter;
            }
            return new WrappedJsonRequestFormatter(operationDescription, formatter);
        }

        private class WrappedJsonRequestFormatter : IDispatchMessageFormatter
        {
            private readonly OperationDescription _operation;
            private readonly IDispatchMessageFormatter _formatter;

            public WrappedJsonRequestFormatter(OperationDescription operation, IDispatchMessageFormatter formatter)
            {
                _operation = operation;
                _formatter = formatter;
            }

            public void DeserializeRequest(Message message, object[] parameters)
            {
                object format;
                if (message.IsEmpty || !message.Properties.TryGetValue(WebBodyFormatMessageProperty.Name, out format) ||
                    ((WebBodyFormatMessageProperty)format).Format != WebContentFormat.Json)
                {
                    _formatter.DeserializeRequest(message, parameters);
                    return;
                }

                var parts = _operation.Messages[0].Body.Parts;
                foreach (var part in parts)
                {
                    parameters[part.Index] = part.Type.IsValueType ? Activator.CreateInstance(part.Type) : null;
                }
                string body;
                using (var bodyReader = message.GetReaderAtBodyContents())
                {
                    bodyReader.MoveToContent();
                    body = bodyReader.ReadOuterXml();
                }
                OperationContext.Current.IncomingMessageProperties[RequestBodyProperty] = body;
                using (var reader = XmlDictionaryReader.CreateDictionaryReader(XmlReader.Create(new StringReader(body))))
                {
                    reader.ReadStartElement();
                    while (reader.IsStartElement())
                    {
                        var part = parts.FirstOrDefault(p => p.Name == reader.LocalName);
                        if (part == null)
                        {
                            reader.Skip();
                            continue;
                        }
                        parameters[part.Index] = new DataContractJsonSerializer(part.Type, part.Name).ReadObject(reader, false);
                    }
                }
            }

            public Message SerializeReply(MessageVersion messageVersion, object[] parameters, object result)
            {
                return _formatter.SerializeReply(messageVersion, parameters, result);
            }
        }
    }
}
