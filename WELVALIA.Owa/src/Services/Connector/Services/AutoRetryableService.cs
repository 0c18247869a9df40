using System;
using System.ServiceModel;
using WELVALIA.Services.Interfaces.Exceptions;
using WELVALIA.Services.Interfaces.Services;
using NLog;

namespace WELVALIA.Services.Connector.Services
{
    /// <summary>
    /// Base for connector services that check the endpoint before each call and rebuild the service
    /// when a ping fails. Subclasses reach the current instance through Service, never a cached
    /// copy, because it is replaced on failure.
    /// </summary>
    public abstract class AutoRetryableService<TService> where TService : IRetryableService
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Passing true asks the creator to redo discovery instead of reusing cached endpoint
        /// information.
        /// </summary>
        public delegate TService ServiceCreator(bool refreshDiscovery = false);

        private readonly ServiceCreator _createServiceFunction;

        private TService _service;

        protected AutoRetryableService(ServiceCreator createServiceFunction)
        {
            _createServiceFunction = createServiceFunction;
            // The constructor creates the first service eagerly, so a failing creator throws here
            // rather than on first use.
            _service = _createServiceFunction(false);
        }

        protected TService Service
        {
            get { return _service; }
        }

        private void SetupServiceEndpoint()
        {
            try
            {
                // Try calling ping on our service to prove we still have a good endpoint
                _service.Ping();
            }
            catch
            {
                // This failed, either there's no endpoint, or it's bad. Recreate to get a new one from
                // our disover service
                // Don't re-discover just yet. It's likely that the discovery service is not able to return the right info. Try to get the old stuff from cache. Clear the cache only if this doesn't work.
                
                Logger.Trace("Service Ping failed; recreating with cached endpoint...");
                // Recreating from cache first avoids a discovery round trip when only the channel
                // went bad.
                _service = _createServiceFunction(false);

                try
                {
                    _service.Ping();
                }
                catch
                {
                    Logger.Trace("Service Ping failed; re-discovering endpoint...");
                    // No ping follows this recreation; if discovery still yields a bad endpoint,
                    // the failure surfaces from the real call.
                    _service = _createServiceFunction(true);
                }
            }
        }

        /// <summary>
        /// Marked obsolete with error set to true, so any external call fails to compile.
        /// </summary>
        [Obsolete("The Ping method is only to be used internally by AutoRetryableService", true)]
        public bool Ping()
        {
            return WithAllTheHelpICanGet(() => _service.Ping());
        }

        /// <summary>
        /// Fault translation wraps the retry, so faults thrown by the call itself become local
        /// exceptions and endpoint failures become WelvaliaServerConnectionFailed.
        /// </summary>
        protected T WithAllTheHelpICanGet<T>(Func<T> f)
        {
            return WithWelvaliaExceptions(() => Retryable(f));
        }

        protected void WithAllTheHelpICanGet(Action f)
        {
            WithWelvaliaExceptions(() => Retryable(f));
        }

        [Obsolete("Are you sure you don't want WithAllTheHelpICanGet?")]
        protected T Retryable<T>(Func<T> f)
        {
            // Runs on every call, so each call costs at least one extra ping round trip.
            SetupServiceEndpoint();

            try
            {
                Logger.Trace($"Calling Function {f.Method.Name}");
                return f();
            }
            catch (EndpointNotFoundException e)
            {
                //// This shouldn't happen, since we just created the service.
                Logger.ErrorException($"Endpoint not found when calling function {f.Method.Name}", e);
                // Only EndpointNotFoundException is mapped; other communication errors propagate
                // unchanged.
                throw new WelvaliaServerConnectionFailed();
            }
        }

        [Obsolete("Are you sure you don't want WithAllTheHelpICanGet?")]
        protected void Retryable(Action f)
        {
            SetupServiceEndpoint();

            try
            {
                Logger.Trace($"Calling Action {f.Method.Name}");
                f();
            }
            catch (EndpointNotFoundException e)
            {
                //// This shouldn't happen, since we just created the service.
                Logger.ErrorException($"Endpoint not found when calling function {f.Method.Name}", e);
                throw new WelvaliaServerConnectionFailed();
            }
        }

        [Obsolete("Are you sure you don't want WithAllTheHelpICanGet?")]
        protected T WithWelvaliaExceptions<T>(Func<T> f)
        {
            try
            {
                return f();
            }
            catch (FaultException<WelvaliaFault> e)
            {
                Logger.Trace($"WelvaliaFault ({e.GetType()} received while calling method {f.Method.Name}");
                // The fault detail builds the local exception, so the server decides which local
                // error type is thrown.
                throw e.Detail.GetException();
            }
        }

        [Obsolete("Are you sure you don't want WithAllTheHelpICanGet?")]
        protected void WithWelvaliaExceptions(Action f)
        {
            try
            {
                f();
            }
            catch (FaultException<WelvaliaFault> e)
            {
                Logger.Trace($"WelvaliaFault ({e.GetType()} received while calling method {f.Method.Name}");
                throw e.Detail.GetException();
            }
        }
    }
}
