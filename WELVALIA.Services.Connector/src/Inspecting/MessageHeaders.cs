/*
 * Puts a named header on an outgoing WCF message and reads one from a reply. When isHttp is set,
 * AddHeader first makes sure the message carries an HttpRequestMessageProperty, so the value goes
 * into the HTTP request headers. Otherwise, unless such a property is already there, the value
 * becomes a SOAP message header. GetHeaderOrNull reads only HTTP response headers and returns null
 * when the reply has none, as over TCP.
 */
using System.ServiceModel.Channels;

namespace WELVALIA.Services.Connector.Inspecting
{
    public static class MessageHeaders
    {
        public static void AddHeader(Message request, string name, string value, bool isHttp)
        {
            if (isHttp)
            {
                EnsureHasHttpRequestMessageProperty(request);
            }

            object httpRequestProperty;
            // The branch depends on whether the property is present, not on isHttp. A message that
            // already has an HTTP request property therefore gets an HTTP header even when isHttp
            // is false.
            if (request.Properties.TryGetValue(HttpRequestMessageProperty.Name, out httpRequestProperty))
            {
                // HTTP: Add header to HttpRequestMessageProperty
                ((HttpRequestMessageProperty)httpRequestProperty).Headers[name] = value;
            }
            else
            {
                // TCP: Add header to WCF MessageHeaders
                var header = MessageHeader.CreateHeader(name, "http://tempuri.org", value);
                request.Headers.Add(header);
            }
        }

        public static string GetHeaderOrNull(Message reply, string name)
        {
            object httpResponseProperty;
            if (reply.Properties.TryGetValue(HttpResponseMessageProperty.Name, out httpResponseProperty))
            {
                return ((HttpResponseMessageProperty)httpResponseProperty).Headers[name];
            }
            return null;
        }

        private static void EnsureHasHttpRequestMessageProperty(Message request)
        {
            var messageProperties = request.Properties;
            if (!messageProperties.ContainsKey(HttpRequestMessageProperty.Name))
            {
                messageProperties.Add(HttpRequestMessageProperty.Name, new HttpRequestMessageProperty());
            }
        }
    }
}
