/*
 * Adds outgoing headers to client WCF requests: two endpoint behaviors attach message inspectors,
 * and a static helper writes headers either into the HTTP request property or as SOAP headers. An
 * endpoint behavior creates its inspector once, in its constructor, and registers it only on the
 * client runtime. WCF then calls that inspector's BeforeSendRequest for each outgoing message.
 * BasicAuthInspector uses MessageHeaders.AddHeader to set an HTTP Authorization header.
 * MessageHeaders.GetHeaderOrNull reads a header back from an HTTP reply.
 */
using System.Collections.Generic;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using WELVALIA.Utilities;
using System;
using System.Text;
using System.ServiceModel;
using NLog;
using System.Net.Sockets;

namespace WELVALIA.Services.Connector.Inspecting
{
    /// <summary>
    /// Client-only behavior. The constructor creates one inspector, and ApplyClientBehavior adds
    /// that same instance, so every channel built from the endpoint shares it. The other hooks are
    /// empty, so the behavior adds no binding parameters, does nothing on the service side and
    /// rejects no endpoint.
    /// </summary>
    public class BasicAuthInspectingBehavior : IEndpointBehavior
    {
        private BasicAuthInspector inspector;

        public BasicAuthInspectingBehavior(string access)
        {
            inspector = new BasicAuthInspector(access);
        }

        public void AddBindingParameters(ServiceEndpoint endpoint, BindingParameterCollection bindingParameters)
        {
        }

        public void ApplyClientBehavior(ServiceEndpoint endpoint, ClientRuntime clientRuntime)
        {
            clientRuntime.MessageInspectors.Add(inspector);
        }

        public void ApplyDispatchBehavior(ServiceEndpoint endpoint, EndpointDispatcher endpointDispatcher)
        {
        }

        public void Validate(ServiceEndpoint endpoint)
        {
        }
    }

    public static class MessageHeaders
    {
        /// <summary>
        /// With isHttp true, the HTTP request property is created first, so the header always
        /// becomes an HTTP header. With isHttp false, an HTTP property added earlier by another
        /// component is still reused, and only when none exists is a SOAP header added. Setting the
        /// same name twice on the HTTP path overwrites the earlier value.
        /// </summary>
        public static void AddHeader(Message request, string name, string value, bool isHttp)
        {
            if (isHttp)
            {
                EnsureHasHttpRequestMessageProperty(request);
            }

            object value2;
            if (request.Properties.TryGetValue(HttpRequestMessageProperty.Name, out value2))
            {

                ((value2) as HttpRequestMessageProperty).Headers[name] = value;

            }
            else
            {
                // Fallback for non-HTTP transports: the value travels as a SOAP message header in
                // the given namespace, under the given name.
                MessageHeader welvaliaSessionKeyHeader = MessageHeader.CreateHeader(name, "http://tempuri.org", value);
                request.Headers.Add(welvaliaSessionKeyHeader);
            }
        }

        /// <summary>
        /// Returns null when the reply carries no HTTP response property, for example on a TCP
        /// binding. Otherwise it uses the web header collection's indexer, which also gives null
        /// for a missing header.
        /// </summary>
        public static string GetHeaderOrNull(Message reply, string name)
        {
            object value2;
            if (reply.Properties.TryGetValue(HttpResponseMessageProperty.Name, out value2))
            {
                return ((value2) as HttpResponseMessageProperty).Headers[name];
            }

            return null;
        }

        private static void EnsureHasHttpRequestMessageProperty(Message request)
        {
            MessageProperties properties = request.Properties;
            // An existing property is kept, not replaced, so headers that were set on it earlier
            // survive.
            if (!properties.ContainsKey(HttpRequestMessageProperty.Name))
            {
                properties.Add(HttpRequestMessageProperty.Name, new HttpRequestMessageProperty());
            }
        }
    }

    /// <summary>
    /// Same pattern as the basic-auth behavior: one inspector, built from the language string and
    /// the transport flag, is shared by all client channels of the endpoint.
    /// </summary>
    public class PreferredLanguagesInspectingBehavior : IEndpointBehavior
	{
        private PreferredLanguagesInspector inspector;

		public PreferredLanguagesInspectingBehavior(string preferredLanguages, bool isHttp)
		{
            inspector = new PreferredLanguagesInspector(preferredLanguages, isHttp);
		}

		public void AddBindingParameters(ServiceEndpoint endpoint, BindingParameterCollection bindingParameters)
		{
		}

		public void ApplyClientBehavior(ServiceEndpoint endpoint, ClientRuntime clientRuntime)
		{
			clientRuntime.MessageInspectors.Add(inspector);
		}

		public void ApplyDispatchBehavior(ServiceEndpoint endpoint, EndpointDispatcher endpointDispatcher)
		{
		}

		public void Validate(ServiceEndpoint endpoint)
		{
		}
	}

    /// <summary>
    /// Holds the configured access string and, before each request, turns it into an HTTP Basic
    /// Authorization header. Replies are not inspected.
    /// </summary>
    class BasicAuthInspector : IClientMessageInspector
    {
        private string access;

        public BasicAuthInspector(string access)
        {
            this.access = access;
        }

        public void AfterReceiveReply(ref Message reply, object correlationState)
        {
        }
        public object BeforeSendRequest(ref Message request, IClientChannel channel)
        {
            // An empty access string means no Authorization header is sent at all.
            if (access != "")
            {
                // The access string is split by the StringJoin helper, built with ':' and '\\',
                // and only the first two parts are used. Example: parts "u" and "p" are joined to
                // "u:p", which is UTF-8 encoded and Base64 encoded, giving "Basic dTpw".
                List<string> accessParts = new StringJoin(':', '\\').Split(access);
                string headerValue = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(accessParts[0] + ":" + accessParts[1]));

                // isHttp is true, so the value always goes into the HTTP request headers, never
                // into a SOAP header.
                MessageHeaders.AddHeader(request, "Authorization", headerValue, true);
            }

            // No correlation state is needed, because AfterReceiveReply does nothing.
            return null;
        }
    }
}
