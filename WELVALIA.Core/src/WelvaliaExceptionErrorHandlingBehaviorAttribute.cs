/*
 * Applied to a WCF service, it registers a new WelvaliaExceptionErrorHandler on each
 * ChannelDispatcher when the host builds its dispatchers. Validate and AddBindingParameters do
 * nothing.
 */
using System;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;

namespace WELVALIA.Core
{
    /// <summary>
    /// Applies a global error handler that takes care of WelvaliaExceptions
    /// and logging.
    /// </summary>
    public class WelvaliaExceptionErrorHandlingBehaviorAttribute : Attribute, IServiceBehavior
    {
        public void ApplyDispatchBehavior(ServiceDescription serviceDescription, System.ServiceModel.ServiceHostBase serviceHostBase)
        {
            foreach (var channelDispatcherBase in serviceHostBase.ChannelDispatchers)
            {
                var channelDispatcher = channelDispatcherBase as ChannelDispatcher;
                // Dispatchers that are not ChannelDispatcher instances are skipped; each matching
                // dispatcher gets its own handler instance.
                if (channelDispatcher != null)
                    channelDispatcher.ErrorHandlers.Add(new WelvaliaExceptionErrorHandler());
            }
        }

        public void Validate(ServiceDescription serviceDescription, System.ServiceModel.ServiceHostBase serviceHostBase)
        {
        }

        public void AddBindingParameters(ServiceDescription serviceDescription, System.ServiceModel.ServiceHostBase serviceHostBase,
            System.Collections.ObjectModel.Collection<ServiceEndpoint> endpoints,
            BindingParameterCollection bindingParameters)
        {
        }
    }
}
