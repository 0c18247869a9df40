/*
 * Attaches a separate MultipleSetCookieWorkaroundInspector to the dispatch runtime of each
 * endpoint in every channel dispatcher of the host. It also supplies a comparer under which two
 * keys match only when they are the same object. ApplyDispatchBehavior does all the work; the
 * other two interface methods do nothing.
 */
using System.Collections;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;

namespace WELVALIA.Core.Wcf.MultipleSetCookieWorkaround
{
    /// <summary>
    /// Puts the MultipleSetCookieWorkaroundInspector on every endpoint of the host.
    /// </summary>
    public class MultipleSetCookieWorkaroundInspectorBehavior : IServiceBehavior
    {
        public void AddBindingParameters(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase, Collection<ServiceEndpoint> endpoints, BindingParameterCollection bindingParameters)
        {
        }

        public void ApplyDispatchBehavior(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase)
        {
            // Each endpoint gets its own inspector instance, so no inspector state is shared
            // between endpoints.
            foreach (ChannelDispatcher channelDispatcher in serviceHostBase.ChannelDispatchers)
                foreach (EndpointDispatcher endpointDispatcher in channelDispatcher.Endpoints)
                    endpointDispatcher.DispatchRuntime.MessageInspectors.Add(new MultipleSetCookieWorkaroundInspector());
        }

        public void Validate(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase)
        {
        }
    }

    /// <summary>
    /// Compares keys by reference, so equal strings held in separate instances stay separate keys.
    /// </summary>
    class ObjectReferenceEqualityComparer : IEqualityComparer
    {
        public static readonly ObjectReferenceEqualityComparer Default = new ObjectReferenceEqualityComparer();

        /// <summary>
        /// The new modifier hides the static object.Equals(object, object) while still satisfying
        /// IEqualityComparer.Equals.
        /// </summary>
        public new bool Equals(object x, object y)
        {
            return ReferenceEquals(x, y);
        }

        public int GetHashCode(object obj)
        {
            // RuntimeHelpers.GetHashCode ignores any GetHashCode override, which keeps hashes
            // consistent with the reference test above.
            return RuntimeHelpers.GetHashCode(obj);
        }
    }
}
