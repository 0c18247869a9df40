/*
 * Hooks an inspector into every endpoint of the host. The inspector leaves requests untouched and,
 * just before each reply is sent, finds or creates the reply's HTTP response property and writes
 * the headers into it. The Strict-Transport-Security choice is read from BindingConfig on every
 * reply rather than fixed when the behavior is applied.
 */
using System.Collections.ObjectModel;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using WELVALIA.Core.Services;

namespace WELVALIA.Core.Wcf
{
    /// <summary>
    /// Adds the security headers to every HTTP reply of the host: X-Frame-Options always,
    /// Strict-Transport-Security when StrictTransportSecurityEnabled is set.
    /// </summary>
    public class SecurityHeadersInspectorBehavior : IServiceBehavior
    {
        public void AddBindingParameters(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase, Collection<ServiceEndpoint> endpoints, BindingParameterCollection bindingParameters)
        {
        }

        public void ApplyDispatchBehavior(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase)
        {
            foreach (ChannelDispatcher channelDispatcher in serviceHostBase.ChannelDispatchers)
                foreach (EndpointDispatcher endpointDispatcher in channelDispatcher.Endpoints)
                    endpointDispatcher.DispatchRuntime.MessageInspectors.Add(new SecurityHeadersInspector());
        }

        public void Validate(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase)
        {
        }
    }

    public class SecurityHeadersInspector : IDispatchMessageInspector
    {
        /// <summary>
        /// Returns null, so BeforeSendReply receives no correlation state.
        /// </summary>
        public object AfterReceiveRequest(ref Message request, IClientChannel channel, InstanceContext instanceContext)
        {
            return null;
        }

        public void BeforeSendReply(ref Message reply, object correlationState)
        {
            // Without a reply message there is nothing to carry the headers.
            if (reply == null)
                return;

            HttpResponseMessageProperty httpResponse;
            // Reusing an existing property keeps any headers and status already set on it, whereas
            // adding a second property under the same name would fail.
            if (reply.Properties.ContainsKey(HttpResponseMessageProperty.Name))
            {
                httpResponse = (HttpResponseMessageProperty)reply.Properties[HttpResponseMessageProperty.Name];
            }
            else
            {
                httpResponse = new HttpResponseMessageProperty();
                reply.Properties.Add(HttpResponseMessageProperty.Name, httpResponse);
            }

            // The indexer replaces any earlier value for the header instead of adding a second
            // one.
            httpResponse.Headers["X-Frame-Options"] = "DENY";
            // max-age is given in seconds: 31536000 is 365 × 86400, so one year.
            if (BindingConfig.StrictTransportSecurityEnabled)
                httpResponse.Headers["Strict-Transport-Security"] = "max-age=31536000";
        }
    }
}
