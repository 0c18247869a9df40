using System;
using System.Linq;
using System.Web;
using NLog;
using WELVALIA.IISFilter.Realms;

namespace WELVALIA.IISFilter
{
    using System.Reflection;
    using System.Security.Principal;

    using WELVALIA.IISFilter.Assets;
    using WELVALIA.IISFilter.Environment;
    using WELVALIA.IISFilter.Handler;
    using WELVALIA.Services.Connector;
    using WELVALIA.Services.Connector.ConnectionConfig;
    using WELVALIA.Utilities.Logging;

    /// <summary>
    /// An HttpModule that hooks into the IIS request pipeline and, when acting on IIS, interercepts authentication 
    /// requests and passes them onto the 2Factor service to determine whether authentication is allowed.
    /// </summary>
    public class TwoFactorModule : IHttpModule
    {
        #region Private fields

        /// <summary>
        /// The logger used in this class.
        /// </summary>
        private static readonly Logger Logger;

        /// <summary>
        /// Gets the name of the log file for the filter.
        /// </summary>
        private const string LogFileName = "IISFilter";

        /// <summary>
        /// The application handler that deals with incoming events.
        /// </summary>
        private readonly IApplicationHandler _handler;

        /// <summary>
        /// The runtime environment that the filter is operating in.
        /// </summary>
        private static IEnvironment environment;

        /// <summary>
        /// An object used when locking threads for environment
        /// </summary>
        private static readonly object environmentPadlock;

        #endregion
        
        /// <summary>
        /// Captured in the static constructor, so this is the identity of the worker process when
        /// the type is first used, not of any request.
        /// </summary>
        private static readonly WindowsIdentity startupIdentity;

        #region Constructor and public methods
        /// <summary>
        /// Initializes static members of the <see cref="TwoFactorModule"/> class.
        /// </summary>
        static TwoFactorModule()
        {
            // The logger is assigned first so that the catch below can log a failure in the rest
            // of the setup.
            Logger = LogManager.GetCurrentClassLogger();
            environmentPadlock = new object();
            startupIdentity = WindowsIdentity.GetCurrent();
            try
            {
                WelvaliaLoggingConfiguration.ConfigureApplicationLogging(LogFileName, false);
                Connector.SetDefaultConfig(ConfigCreator.CreateForAuthComponents("iis_owa", 10));
            }
            catch (Exception e)
            {
                Logger.Error(e, "Exception in TwoFactorModule static initialization.");
                // Rethrowing from a static constructor leaves the type unusable for the lifetime
                // of the AppDomain.
                throw;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TwoFactorModule" /> class
        /// </summary>
        public TwoFactorModule()
        {
            try
            {
                if (startupIdentity == null)
                {
                    Logger.Warn("Could not save Windows Identity at startup.");
                }
                else
                {
                    // Mono has no Windows SIDs (WindowsIdentity.User throws there): the name alone is logged.
                    Logger.Trace("Saved startup Windows Identity '{0}' ({1})", startupIdentity.Name,
                        System.Environment.OSVersion.Platform == PlatformID.Unix ? null : startupIdentity.User);
                }

                // A null handler marks the module as inactive; Init then registers no events.
                this._handler = Environment != null ? Environment.CreateApplicationHandler() : null;
            }
            catch (Exception e)
            {
                Logger.Error(e, "Exception in TwoFactorModule initialization.");
                throw;
            }
        }

        /// <summary>
        /// Runs the given action while impersonating the Windows identity the module was started with.
        /// </summary>
        /// <param name="action">The action to run.</param>
        public static void RunAsStartupIdentity(Action action)
        {
            // The impersonation ends when the using block is disposed, even if the action throws.
            using (startupIdentity.Impersonate())
            {
                action.Invoke();
            }
        }


        /// <summary>
        /// Gets the current environment being used
        /// </summary>
        public static IEnvironment Environment
        {
            get {
                try {
                    lock (environmentPadlock) {
                        // Lazily creates the environment once and shares it across all module
                        // instances under the lock. A null result is not cached, so creation is
                        // retried on each access.
                        return environment ?? (environment = EnvironmentFactory.CreateEnvironment());
                    }
                } catch (Exception e) {
                    Logger.Error(e, "Exception in Environment getting.");
                    throw;
                }
            }
        }

        /// <summary>
        /// Init the module, registering with IIS to be alerted when a Begin Request 
        /// and a Post Authenticate Request event happens
        /// </summary>
        /// <param name="context">The http application to register with</param>
        public void Init(HttpApplication context)
        {
            try {
                if (this._handler == null) {
                    Logger.Error("No runtime environment configured; TwoFactorModule is inactive");
                    return;
                }

                Logger.Debug("Initialising TwoFactorModule");

                // Runs for every HttpApplication instance that IIS creates, so asset setup may run
                // more than once.
                AssetManager.Setup(Environment.UseVirtualPathProvider);

                // These events fire in pipeline order: BeginRequest, PostAuthenticateRequest,
                // EndRequest. Error may fire at any point between them.
                context.BeginRequest += this.BeginRequest;
                context.PostAuthenticateRequest += this.PostAuthenticateRequest;
                context.EndRequest += this.EndRequest;
                context.Error += this.Error;
            } catch (Exception e) {
                Logger.Error(e, "Exception in Init.");
                throw;
            }
        }

        /// <summary>
        /// Disposes of the module; nothing needs to be released.
        /// </summary>
        public void Dispose()
        {
        }

        /// <summary>
        /// Begin request handler. This just passes the request onto the pipeline.
        /// </summary>
        /// <param name="source">The source of the event</param>
        /// <param name="e">The event arguments</param>
        private void BeginRequest(object source, EventArgs e)
        {
            try
            {
                if (!ShouldRunHandlers("BeginRequest"))
                {
                    return;
                }

                var application = (HttpApplication)source;
                // A fresh request context is built for each event rather than shared across the
                // stages of one request.
                this._handler.HandleBeginRequest(Environment.CreateRequestContext(application.Context));
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Exception in BeginRequest.");
                throw;
            }
        }

        /// <summary>
        /// Post authenticate request handler. This just passes the request onto the pipeline.
        /// </summary>
        /// <param name="source">The source of the event</param>
        /// <param name="e">The event arguments</param>
        private void PostAuthenticateRequest(object source, EventArgs e)
        {
            try
            {
                if (!ShouldRunHandlers("PostAuthenticateRequest"))
                {
                    return;
                }

                var application = (HttpApplication)source;
                this._handler.HandlePostAuthenticateRequest(Environment.CreateRequestContext(application.Context));
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Exception in PostAuthenticateRequest.");
                throw;
            }
        }
        #endregion

        #region Private methods

        /// <summary>
        /// End request handler. This just passes the request onto the pipeline.
        /// </summary>
        /// <param name="source">The source of the event</param>
        /// <param name="e">The event arguments</param>
        private void EndRequest(object source, EventArgs e) {
            try {
                if (!ShouldRunHandlers("EndRequest")) {
                    return;
                }

                var application = (HttpApplication)source;
                this._handler.HandleEndRequest(Environment.CreateRequestContext(application.Context));
            } catch (Exception ex) {
                Logger.Error(ex, "Exception in EndRequest.");
                throw;
            }
        }

        /// <summary>
        /// Called when an unhanded exception occurs - currently this logs some information about the exception.
        /// </summary>
        /// <param name="sender">The application with the unhandled exception</param>
        /// <param name="e">The event arguments</param>
        private void Error(object sender, EventArgs e)
        {
            try
            {
                var application = (HttpApplication)sender;
                // Only exceptions whose throwing method lives in this assembly are logged.
                // Exceptions without a TargetSite throw inside this check and fall to the Trace
                // path below.
                var ex = application.Server.GetLastError();
                // Only if the exception is within our own assemly
                if (ex != null && ex.TargetSite.Module.Assembly.FullName == Assembly.GetExecutingAssembly().FullName)
                {
                    Logger.Error(ex, "Exception thrown while handling request.");
                }
            }
            catch (Exception ex)
            {
                // Failures here are swallowed so that error logging cannot itself raise a new
                // error.
                Logger.Trace(ex, "Unable to log error from request");
            }
        }

        /// <summary>
        /// Returns whether or not the filter should run the request event handlers
        /// </summary>
        /// <param name="handlerName">The name of the handler that shouldrun</param>
        /// <returns>Whether or not the handler should run</returns>
        private static bool ShouldRunHandlers(string handlerName)
        {
            // Don't do anything if no environment has been specified automatically
            if (Environment == null)
            {
                Logger.Trace("No environment available; Not intercepting {0} event", handlerName);
                return false;
            }

            return true;
        }
        #endregion
    }
}
