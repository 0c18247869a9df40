/*
 * Adds a BasicAuthInspector, built once from the access string, to the client runtime's message
 * inspectors. The binding, dispatch and validation hooks are empty, so only outgoing client calls
 * are affected.
 */
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;

namespace WELVALIA.Services.Connector.Inspecting
{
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
            // The same inspector instance is shared by every client runtime this behavior is
            // applied to.
            clientRuntime.MessageInspectors.Add(inspector);
        }

        public void ApplyDispatchBehavior(ServiceEndpoint endpoint, EndpointDispatcher endpointDispatcher)
        {
        }

        public void Validate(ServiceEndpoint endpoint)
        {
        }
    }
}
