/*
 * Adds a PreferredLanguagesInspector, created once from the language string and the isHttp flag,
 * to the client runtime's message inspectors. The binding, dispatch and validation hooks are left
 * empty, so only outgoing client messages are affected.
 */
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;

namespace WELVALIA.Services.Connector.Inspecting
{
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
            // One inspector instance is reused for every client runtime the behavior is applied
            // to.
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
