/*
 * Gives derived service wrappers one WCF proxy that is checked, and rebuilt if needed, before
 * every call, and turns transport and server errors into the program's own exception types. A call
 * goes from WithAllTheHelpICanGet to WithWelvaliaExceptions, then to Retryable, which runs
 * SetupServiceEndpoint and then runs the wrapped delegate once. Under a lock, setup pings the
 * proxy. On failure it rebuilds the proxy with the cached endpoint and then with rediscovery, but
 * access-denied and failed-2FA errors stop it at once. WCF faults, and HTTP 400 bodies that name
 * an exception class and a message, are rethrown as the exception the fault maps to.
 */
using System;
using System.IO;
using System.ServiceModel;
using System.Text;
using WELVALIA.Services.Interfaces.Exceptions;
using WELVALIA.Services.Interfaces.Services;
using NLog;
using Newtonsoft.Json;
using WELVALIA.Utilities;

namespace WELVALIA.Services.Connector.Services
{
    /// <summary>
    /// TService must extend IRetryableService so that setup can call Ping on any proxy; derived
    /// classes also implement TService by forwarding each member through WithAllTheHelpICanGet.
    /// </summary>
    public abstract class AutoRetryableService<TService> where TService : IRetryableService
    {
        readonly private ServiceCreator _createServiceFunction;
        /// <summary>
        /// Current proxy. It is null until the first setup and is reset to default whenever a proxy
        /// is closed, so the next setup builds a new one.
        /// </summary>
        private TService _service;

        /// <summary>
        /// Guards the creation, ping and replacement of _service; the wrapped call itself runs
        /// outside this lock.
        /// </summary>
        private object serviceLockObj = new object();

        protected AutoRetryableService(ServiceCreator createServiceFunction)
        {
            _createServiceFunction = createServiceFunction;
        }

        /// <summary>
        /// Setup calls it with (false, false) for a first proxy, (false, true) for the
        /// cached-endpoint retry and (true, true) for the rediscovery retry.
        /// </summary>
        public delegate TService ServiceCreator(bool refreshDiscovery, bool forceTest);

        /// <summary>
        /// Read without the lock, so a derived class's delegate sees whichever proxy setup left
        /// last.
        /// </summary>
        protected TService Service => _service;

        private void SetupServiceEndpoint()
        {
            lock (serviceLockObj)
            {
                if (_service == null)
                {
                    Logger.Trace("Creating service handler...");
                    _service = _createServiceFunction(false, false);
                }

                // The ping goes through WithWelvaliaExceptions, so a server fault reaches
                // HandleNoAccess as the exception it maps to and not as a raw FaultException.
                try
                {
                    //test service 
                    this.WithWelvaliaExceptions(() => _service.Ping(), "Ping");
                }
                catch (Exception e)
                {
                    // Rethrows at once for access denied or failed 2FA, so those errors skip both
                    // rebuild attempts.
                    HandleNoAccess(e);

                    Logger.Trace("Service Ping failed; recreating with cached endpoint...");
                    try
                    {
                        WcfUtils.Close((IClientChannel)_service);
                        // Cleared before the factory runs, so if the factory throws, the next
                        // setup starts from a new proxy instead of reusing the closed one.
                        _service = default(TService);
                        _service = _createServiceFunction(false, true);
                        // A second failure falls to the catch below, which checks again for access
                        // errors before the last attempt.
                        this.WithWelvaliaExceptions(() => _service.Ping(), "Ping");
                    }
                    catch(Exception ex)
                    {
                        HandleNoAccess(ex);

                        Logger.Trace("Service Ping failed; re-discovering endpoint...");
                        WcfUtils.Close((IClientChannel)_service);
                        _service = default(TService);
                        // The rediscovered proxy is not pinged; if it still cannot connect, the
                        // wrapped call that follows is the one that fails.
                        _service = _createServiceFunction(true, true);
                    }
                }
            }
        }

        /// <summary>
        /// Drops the proxy and rethrows a new, detail-free exception of the same type only for
        /// WelvaliaNoAccessException and WelvaliaFailed2FA; for any other exception it returns and the caller
        /// continues.
        /// </summary>
        public void HandleNoAccess(Exception e)
        {
            if (e is WelvaliaNoAccessException || e is WelvaliaFailed2FA)
            {
                // The original exception, with its details, survives only in this trace log entry.
                Logger.Trace(e, "Not retrying - access denied.");
                WcfUtils.Close((IClientChannel)_service);
                _service = default(TService);
                if (e is WelvaliaNoAccessException)
                {
                    throw new WelvaliaNoAccessException();
                }
                else if (e is WelvaliaFailed2FA)
                {
                    throw new WelvaliaFailed2FA();
                }
            }
        }

        [Obsolete("The Ping method is only to be used internally by AutoRetryableService", true)]
        public bool Ping()
        {
            // Meets IRetryableService.Ping for derived wrappers, while the Obsolete error flag
            // makes direct calls on this class fail to build. Through the full path it pings once
            // during setup and then once more here.
            return WithAllTheHelpICanGet(() => _service.Ping());
        }

        protected T WithAllTheHelpICanGet<T>(Func<T> f)
        {
            // Exceptions from both setup and the call pass through fault translation; the
            // delegate's method name is used only in log messages.
            return this.WithWelvaliaExceptions(() => Retryable(f), f.Method.Name);
        }

        protected void WithAllTheHelpICanGet(Action f)
        {
            WithWelvaliaExceptions(() => Retryable(f), f.Method.Name);
        }

        [Obsolete("Are you sure you don't want WithAllTheHelpICanGet?")]
        protected T Retryable<T>(Func<T> f)
        {
            // Only EndpointNotFoundException raised by the call itself becomes
            // WelvaliaServerConnectionFailed; the call is not repeated.
            SetupServiceEndpoint();
            try
            {
                Logger.Trace("Calling Function {0}", f.Method.Name);
                return f();
            }
            catch (EndpointNotFoundException e)
            {
                Logger.Error(e, "Endpoint not found when calling function {0}", f.Method.Name);
                // The EndpointNotFoundException is logged at error level but is not kept as an
                // inner exception.
                throw new WelvaliaServerConnectionFailed();
            }
        }

        [Obsolete("Are you sure you don't want WithAllTheHelpICanGet?")]
        protected void Retryable(Action f)
        {
            SetupServiceEndpoint();
            try
            {
                Logger.Trace("Calling Action {0}", f.Method.Name);
                f();
            }
            catch (EndpointNotFoundException e)
            {
                Logger.Error(e, "Endpoint not found when calling function {0}", f.Method.Name);
                throw new WelvaliaServerConnectionFailed();
            }
        }

        [Obsolete("Are you sure you don't want WithAllTheHelpICanGet?")]
        protected T WithWelvaliaExceptions<T>(Func<T> f, string methodName)
        {
            try
            {
                try
                {
                    return f();
                }
                catch (Exception e)
                {
                    Logger.Trace("Received exception");

                    // May throw a FaultException<WelvaliaFault> built from an HTTP 400 body; that
                    // exception replaces the original and is caught by the outer handler below.
                    TryThrowFaultExceptionFromWebResponse(e);

                    // Rethrows the original exception, with its stack trace intact, when the
                    // response held no usable fault.
                    throw;
                }
            }
            catch (FaultException<WelvaliaFault> e)
            {
                Logger.Trace("WelvaliaFault ({0} received while calling method {1}", e.GetType(), methodName);
                // GetException on the fault detail builds the exception that is thrown; the
                // FaultException itself is not passed on.
                throw e.Detail.GetException();
            }
            catch (Exception e)
            {
                Logger.Trace("Exception ({0} received while calling method {1}", e.GetType(), methodName);
                throw;
            }
        }

        /// <summary>
        /// A static field in a generic class, so each closed TService type has its own copy.
        /// </summary>
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Returns without throwing unless the exception or its inner exception is a WebException
        /// carrying an HTTP 400 response whose body names both ExceptionClass and Message.
        /// </summary>
        static private void TryThrowFaultExceptionFromWebResponse(Exception e)
        {
            // Mono's WCF client throws the WebException itself rather than wrapping it.
            var webEx = e.InnerException as System.Net.WebException ?? e as System.Net.WebException;
            if (webEx == null)
                return;

            Logger.Trace("Received WebException");

            // Without an HTTP response there is no body to parse, so the caller rethrows the
            // original exception.
            var response = webEx.Response as System.Net.HttpWebResponse;
            if (response == null)
                return;

            Logger.Trace("Exception contains response");

            if (response.StatusCode != System.Net.HttpStatusCode.BadRequest)
                return;

            Logger.Trace("Has status code of WelvaliaException");

            string responseString;
            // Reads the whole body as UTF-8, which consumes the response stream.
            using (var stream = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
            {
                responseString = stream.ReadToEnd();
            }

            Logger.Trace("Trying to convert to FaultException containing WelvaliaFault");

            // Cheap text check before any parsing; a 400 body without this word returns, and the
            // original exception is rethrown.
            if (!responseString.Contains("ExceptionClass"))
                return;

            Logger.Trace("Has ExceptionClass");
            
            string exceptionClass = null;
            string message = null;

            // A body that starts with an opening brace is parsed as JSON into WelvaliaFault;
            // anything else is treated as XML.
            if (responseString.StartsWith("{"))
            {
                Logger.Trace("JSON response");

                WelvaliaFault welvaliaFault = JsonConvert.DeserializeObject<WelvaliaFault>(responseString);
                exceptionClass = welvaliaFault.ExceptionClass;
                message = welvaliaFault.Message;

                Logger.Trace("ExceptionClass: {0}", exceptionClass);
                Logger.Trace("Message: {0}", message);
            }
            else
            {
                Logger.Trace("XML response");

                var doc = XmlUtils.CreateSafeXmlDocument();
                doc.LoadXml(responseString);
                var el = doc.DocumentElement;
                // Only a root element named root with the attribute type="object" is accepted; any
                // other XML returns without throwing.
                if (el.Name != "root" || el.GetAttribute("type") != "object")
                    return;

                // If an element name repeats, the last one wins; both values are trimmed of
                // surrounding whitespace.
                foreach (var node in el.ChildNodes)
                {
                    var childEl = node as System.Xml.XmlElement;
                    if (childEl.Name == "ExceptionClass")
                    {
                        exceptionClass = childEl.InnerText.Trim();
                        Logger.Trace("Found ExceptionClass: {0}", exceptionClass);
                    }
                    if (childEl.Name == "Message")
                    {
                        message = childEl.InnerText.Trim();
                        Logger.Trace("Found Message: {0}", message);
                    }
                }
            }

            // Both values are required. For example, a 400 body with ExceptionClass but no Message
            // returns here and leaves the original exception to be rethrown.
            if (exceptionClass == null || message == null)
                return;

            Logger.Trace("Throwing FaultException");
            throw new FaultException<WelvaliaFault>(new WelvaliaFault() { ExceptionClass = exceptionClass, Message = message });
        }

        [Obsolete("Are you sure you don't want WithAllTheHelpICanGet?")]
        protected void WithWelvaliaExceptions(Action f, string methodName)
        {
            // Wraps the action as a function that returns null, so both overloads share one error
            // path.
            WithWelvaliaExceptions(
                 () =>
                 {
                     f();
                     return null as object;
                 }, methodName);
        }
    }
}
