using WELVALIA.Utilities.Network;
using NLog;
using WELVALIA.Owa.AuthenticationServices;
using WELVALIA.Owa.Settings;

namespace WELVALIA.Owa
{
    /// <summary>
    /// This objects acts as a proxy between the OWA plugin and the AuthenticationService object
    /// </summary>
    public sealed class AuthenticationServer : AuthenticationServices.IOwaAuthenticationService
    {
        /// <summary>
        /// Proxy over the single authentication service that Init selects. Callers go through
        /// Instance, which is null until Init has run.
        /// </summary>
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Volatile, so other threads reading _instance outside the lock see the fully built
        /// service once it is assigned.
        /// </summary>
        private static volatile AuthenticationServices.IOwaAuthenticationService _instance;
        private static object syncRoot = new object();

        /// <summary>
        /// Gets the authentication service to be used.
        /// </summary>
        public static IOwaAuthenticationService Instance
        {
            get { return _instance; }
        }

        /// <summary>
        /// Initializes the Authentication module to be used with OWA. Only needs to be called once when the application starts.
        /// </summary>
        public static void Init(Manager settingsManager)
        {
            Logger.Debug("OWA Authentication plugin initilized. Checking URI value...");
            // The unlocked check keeps later calls from taking the lock. The second check inside
            // the lock stops two racing first calls from each creating a service.
            if (_instance == null)
            {
                lock (syncRoot)
                {
                    if (_instance == null)
                    {

                        Logger.Debug("The WELVALIA Authentication service will be used to authenticate the user");
                        _instance = new WelvaliaAuthenticationService();
                    }
                }
            }
        }

        /// <summary>
        ///  Authenticates a user using the username and credential provied. The credentials are at the moment only
        ///  re-routed to the registered authentication service.
        /// </summary>
        /// <param name="username">The username.</param>
        /// <param name="credential">The credential trying to be validated</param>
        /// <returns>True only if the user has authenticated. False otherwise</returns>
        public bool Authenticate(string username, string credential)
        {
            Logger.Debug("Authenticating the user {0} with specified credential", username);
            // Throws NullReferenceException if Init has not run, because _instance is still null.
            return _instance.Authenticate(username, credential);
        }

        /// <summary>
        /// Gets the description of the failure in the last authentication
        /// </summary>
        /// <value>A <see cref="string"/></value>
        public string GetLastFailureDescription
        {
            get
            {
                // Reads from the shared instance. It therefore returns the description of the most
                // recent failure recorded there.
                return _instance.GetLastFailureDescription;
            }
        }

    }
}
