/*
 * Hands out the installer's components, each built on first read from the prerequisite sets and
 * task factories that match the integration mode, then kept in a static field. The constructor
 * picks an AD or non-AD pair of factories and then clears every static cache, so any instance will
 * rebuild from its own factories once a cache is empty. Plain components wrap a PrereqsSet in a
 * GenericComponent. Web app and ADFS components also take a task factory, which later produces
 * their post-install tasks. Reading AllWebApps or AllADFS builds their members through the same
 * getters.
 */
using System.Collections.Generic;
using WELVALIA.Services.Interfaces;
using WELVALIA.Services.Interfaces.StringEnums;
using WELVALIA.Installer.Shared.Tasks;
using WELVALIA.Installer.Shared.Prerequisites;
using NLog;

namespace WELVALIA.Installer.Shared.Components
{
    /// <summary>
    /// Builds installable components lazily. The cached components are static, so they are shared
    /// by every instance, and each constructor call clears them all.
    /// </summary>
    public class InstallableComponentFactory
    {
        /// <summary>
        /// Static, so one logger serves every instance; in this class it is used only for the
        /// unknown-mode warning.
        /// </summary>
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Kept after construction only for the SharePoint getter, which passes the mode on so its
        /// component can decide whether to resolve app pool SIDs.
        /// </summary>
        private readonly IntegrationMode _integrationMode;
        /// <summary>
        /// Set once in the constructor and read by every getter on a cache miss; it is null when
        /// the mode matched neither case.
        /// </summary>
        private IPrerequisiteFactory _prerequisiteFactory;
        /// <summary>
        /// Source of the post-install task factories handed to the web app and ADFS components; the
        /// GenericComponent getters never read it.
        /// </summary>
        private ITaskFactory _taskFactory;

        // IMPORTANT - MAKE SURE TO RESET NEW FEATURES IN "ReinitFeatures". THIS IS JUST THAT IF THE
        // UNDERLYING PREREQUISITE SET IS REINITIALIZED, WE KNOW TO RESET TO THE SINGLETON ON THE FEATURE.
        private static IInstallableComponent _authenticationServerBasic;
        /// <summary>
        /// Each static field is filled by exactly one getter; null means not built since the last
        /// ReinitFeatures call.
        /// </summary>
        private static IInstallableComponent _authenticationServer;
        private static IInstallableComponent _authenticationServerComplete;
        private static IInstallableComponent _elasticsearch;
        private static IInstallableComponent _managementTools;
        private static IInstallableComponent _windowsLocalCredentialProvider;
        private static IInstallableComponent _radiusServer;
        private static IInstallableComponent _RDPCredentialProvider;
        private static IInstallableComponent _schemaExtensions;

        /// <summary>
        /// Web app caches; each getter fills one with a component whose prerequisite lists come
        /// from the factory's WebApp set.
        /// </summary>
        private static IInstallableComponent _exchange;
        private static IInstallableComponent _dynamics;
        private static IInstallableComponent _sharepoint;
        private static IInstallableComponent _rdweb;
        private static IInstallableComponent _remoteWebAccess;

        /// <summary>
        /// Cache for ADFS3, which is also the only member of the AllADFS list.
        /// </summary>
        private static IInstallableComponent _ADFS3;

        /// <summary>
        /// Filled by the IdentityProviderConnector getter, whose name differs from this field's.
        /// </summary>
        private static IInstallableComponent _identityProvider;

        /// <summary>
        /// Picks the prerequisite and task factories that match the integration mode.
        /// </summary>
        public InstallableComponentFactory(IntegrationMode integrationMode)
        {
            // Stored for the SharePoint getter, which passes it on to its component.
            _integrationMode = integrationMode;
            // Each case pairs a prerequisite factory with the task factory of the same mode, so a
            // component's prerequisites and tasks come from one mode.
            switch (_integrationMode)
            {
                case IntegrationMode.ActiveDirectory:
                    _prerequisiteFactory = new ADPrerequisiteFactory();
                    _taskFactory = new ADTaskFactory();
                    break;
                case IntegrationMode.Database:
                    _prerequisiteFactory = new NonADPrerequisiteFactory();
                    _taskFactory = new NonADTaskFactory();
                    break;
                // For an unknown mode both factories stay null; the constructor only logs, and any
                // later component getter will throw a NullReferenceException.
                default:
                    // Logs the value as it was passed in; an out-of-range enum value prints as its
                    // number.
                    Logger.Warn("Unknown integration mode {0} while initializing installable components.", integrationMode);
                    break;
            }

            // Clears the static caches so no component built for an earlier mode outlives this
            // instance.
            ReinitFeatures();
        }

        /// <summary>
        /// Every static component field must be reset here; a field left out would keep a component
        /// built with the previous mode's prerequisites.
        /// </summary>
        private void ReinitFeatures()
        {
            // Order does not matter: each assignment only drops a cached reference, and the next
            // getter read rebuilds that component from the reading instance's factories.
            _authenticationServerBasic = null;
            _authenticationServer = null;
            _authenticationServerComplete = null;
            _elasticsearch = null;
            _managementTools = null;
            _windowsLocalCredentialProvider = null;
            _radiusServer = null;
            _RDPCredentialProvider = null;
            _schemaExtensions = null;
            _exchange = null;
            _dynamics = null;
            _sharepoint = null;
            _rdweb = null;
            _remoteWebAccess = null;
            _ADFS3 = null;
            _identityProvider = null;
        }

        /// <summary>
        /// The three authentication server variants share one title and differ only in their
        /// prerequisite sets.
        /// </summary>
        public IInstallableComponent AuthenticationServerBasic
        {
            get
            {
                // Cache miss: only here is the prerequisite factory read, so later reads return
                // the same object until another factory instance is constructed.
                if (_authenticationServerBasic == null)
                {
                    // Prereqs becomes the component's Prerequisites and Prereqs_uninstall becomes
                    // its UninstallPrerequisites; both lists are passed on as they are.
                    PrereqsSet prereqs = _prerequisiteFactory.AuthenticationServerBasic;

                    _authenticationServerBasic = new GenericComponent(
                        Title: InstallableComponentTitles.AuthenticationServer.GetStringValue(),
                        Prerequisites: prereqs.Prereqs,
                        UninstallPrerequisites: prereqs.Prereqs_uninstall
                        );
                }

                // Repeated reads return this one object, so changes made to it are seen by every
                // later caller.
                return (_authenticationServerBasic);
            }
        }

        /// <summary>
        /// Same pattern as AuthenticationServerBasic, but reads the factory's AuthenticationServer
        /// set.
        /// </summary>
        public IInstallableComponent AuthenticationServer
        {
            get
            {
                if (_authenticationServer == null)
                {
                    PrereqsSet prereqs = _prerequisiteFactory.AuthenticationServer;

                    _authenticationServer = new GenericComponent(
                        Title: InstallableComponentTitles.AuthenticationServer.GetStringValue(),
                        Prerequisites: prereqs.Prereqs,
                        UninstallPrerequisites: prereqs.Prereqs_uninstall
                        );
                }

                return (_authenticationServer);
            }
        }

        /// <summary>
        /// Reads the AuthenticationServerComplete set; because all three variants share one title,
        /// a caller cannot tell them apart by Title.
        /// </summary>
        public IInstallableComponent AuthenticationServerComplete
        {
            get
            {
                if (_authenticationServerComplete == null)
                {
                    PrereqsSet prereqs = _prerequisiteFactory.AuthenticationServerComplete;

                    _authenticationServerComplete = new GenericComponent(
                        Title: InstallableComponentTitles.AuthenticationServer.GetStringValue(),
                        Prerequisites: prereqs.Prereqs,
                        UninstallPrerequisites: prereqs.Prereqs_uninstall
                        );
                }

                return (_authenticationServerComplete);
            }
        }

        /// <summary>
        /// Title and both prerequisite lists come straight from the factory's Elasticsearch set.
        /// </summary>
        public IInstallableComponent Elasticsearch
        {
            get
            {
                if (_elasticsearch == null)
                {
                    PrereqsSet prereqs = _prerequisiteFactory.Elasticsearch;

                    _elasticsearch = new GenericComponent(
                            Title: InstallableComponentTitles.Elasticsearch.GetStringValue(),
                            Prerequisites: prereqs.Prereqs,
                            UninstallPrerequisites: prereqs.Prereqs_uninstall
                        );
                }

                return (_elasticsearch);
            }
        }

        /// <summary>
        /// Built like the other GenericComponent getters, from the ManagementTools set.
        /// </summary>
        public IInstallableComponent ManagementTools
        {
            get
            {
                if (_managementTools == null)
                {
                    PrereqsSet prereqs = _prerequisiteFactory.ManagementTools;

                    _managementTools = new GenericComponent(
                        Title: InstallableComponentTitles.ManagementTools.GetStringValue(),
                        Prerequisites: prereqs.Prereqs,
                        UninstallPrerequisites: prereqs.Prereqs_uninstall
                        );
                }

                return (_managementTools);
            }
        }

        /// <summary>
        /// The getter name, the cache field and the title differ (WindowsLocal,
        /// _windowsLocalCredentialProvider, WindowsLocalCredentialProvider), but all three refer to
        /// this one component.
        /// </summary>
        public IInstallableComponent WindowsLocal
        {
            get
            {
                if (_windowsLocalCredentialProvider == null)
                {
                    PrereqsSet prereqs = _prerequisiteFactory.WindowsLocal;
                    _windowsLocalCredentialProvider = new GenericComponent(
                        Title: InstallableComponentTitles.WindowsLocalCredentialProvider.GetStringValue(),
                        Prerequisites: prereqs.Prereqs,
                        UninstallPrerequisites: prereqs.Prereqs_uninstall
                        );
                }

                return (_windowsLocalCredentialProvider);
            }
        }

        public IInstallableComponent RadiusServer
        {
            get
            {
                if (_radiusServer == null)
                {
                    PrereqsSet prereqs = _prerequisiteFactory.RadiusServer;

                    _radiusServer = new GenericComponent(
                            Title: InstallableComponentTitles.RadiusServer.GetStringValue(),
                            Prerequisites: prereqs.Prereqs,
                            UninstallPrerequisites: prereqs.Prereqs_uninstall
                        );
                }

                return (_radiusServer);
            }
        }

        // This is technically a CredentialProvider, but it's for the remote desktop CP
        public IInstallableComponent CredentialProvider
        {
            get
            {
                if (_RDPCredentialProvider == null)
                {
                    // Reads the factory's CredentialProvider set, but the component gets the
                    // RDPCredentialProvider title and is cached in _RDPCredentialProvider.
                    PrereqsSet prereqs = _prerequisiteFactory.CredentialProvider;

                    _RDPCredentialProvider = new GenericComponent(
                            Title: InstallableComponentTitles.RDPCredentialProvider.GetStringValue(),
                            Prerequisites: prereqs.Prereqs,
                            UninstallPrerequisites: prereqs.Prereqs_uninstall
                        );
                }

                return (_RDPCredentialProvider);
            }
        }

        public IInstallableComponent SchemaExtensions
        {
            get
            {
                if (_schemaExtensions == null)
                {
                    // The positional arguments follow the Title, Prerequisites,
                    // UninstallPrerequisites order that the other getters name.
                    PrereqsSet prereqs = _prerequisiteFactory.SchemaExtensions;

                    // Built with a null title, unlike the other components.
                    _schemaExtensions = new GenericComponent(null, prereqs.Prereqs, prereqs.Prereqs_uninstall);
                }

                return (_schemaExtensions);
            }
        }

        public IInstallableComponent Exchange
        {
            get
            {
                if (_exchange == null)
                {
                    // All web app components take the shared WebApp prerequisite lists plus their
                    // own base prerequisite, which each component constructor adds to the shared
                    // list.
                    PrereqsSet prereqs = _prerequisiteFactory.WebApp;
                    // The task factory comes from its own read of _taskFactory.WebApp; with the
                    // factories in TaskFactory.cs, each read returns a new instance.
                    _exchange = new ExchangeWebComponent(
                        _taskFactory.WebApp,
                        _prerequisiteFactory.Exchange_Base,
                        prereqs.Prereqs,
                        prereqs.Prereqs_uninstall);
                }

                return (_exchange);
            }
        }

        public IInstallableComponent Sharepoint
        {
            get
            {
                if (_sharepoint == null)
                {
                    PrereqsSet prereqs = _prerequisiteFactory.WebApp;
                    // The only web app component that receives the integration mode; it uses the
                    // mode to choose between resolving the app pool SID and leaving it null.
                    _sharepoint = new SharePointWebComponent(_integrationMode, _taskFactory.WebApp, _prerequisiteFactory.Sharepoint_Base,
                        prereqs.Prereqs, prereqs.Prereqs_uninstall);
                }

                return (_sharepoint);
            }
        }

        public IInstallableComponent Dynamics
        {
            get
            {
                if (_dynamics == null)
                {
                    PrereqsSet prereqs = _prerequisiteFactory.WebApp;
                    // Dynamics adds its Dynamics_Base prerequisite to lists taken from its own
                    // read of the WebApp property.
                    _dynamics = new DynamicsWebComponent(_taskFactory.WebApp, _prerequisiteFactory.Dynamics_Base,
                        prereqs.Prereqs, prereqs.Prereqs_uninstall);
                }

                return (_dynamics);
            }
        }

        public IInstallableComponent RemoteDesktopWeb
        {
            get
            {
                if (_rdweb == null)
                {
                    PrereqsSet prereqs = _prerequisiteFactory.WebApp;
                    // RemoteDesktopWebComponent adds a .NET 4.0 full check to the lists before its
                    // RemoteDesktopWeb_Base prerequisite.
                    _rdweb = new RemoteDesktopWebComponent(_taskFactory.WebApp, _prerequisiteFactory.RemoteDesktopWeb_Base,
                        prereqs.Prereqs, prereqs.Prereqs_uninstall);
                }

                return (_rdweb);
            }
        }

        public IInstallableComponent RemoteWebAccess
        {
            get
            {
                if (_remoteWebAccess == null)
                {
                    PrereqsSet prereqs = _prerequisiteFactory.WebApp;
                    // Remote Web Access adds only its RemoteWebAccess_Base prerequisite to the
                    // lists.
                    _remoteWebAccess = new RemoteWebAccessComponent(_taskFactory.WebApp, _prerequisiteFactory.RemoteWebAccess_Base,
                        prereqs.Prereqs, prereqs.Prereqs_uninstall);
                }

                return (_remoteWebAccess);
            }
        }

        /// <summary>
        /// Each read returns a new list, so adding or removing entries has no effect on the caches,
        /// but the component objects inside are the cached ones.
        /// </summary>
        public IList<IInstallableComponent> AllWebApps
        {
            get
            {
                // Reading this list builds any web app component that is not yet cached, in this
                // order.
                return new List<IInstallableComponent>() { Dynamics, Sharepoint, Exchange, RemoteDesktopWeb, RemoteWebAccess };
            }
        }

        public IInstallableComponent ADFS3
        {
            get
            {
                if (_ADFS3 == null)
                {
                    PrereqsSet prereqs = _prerequisiteFactory.ADFS;
                    // Uses the ADFS prerequisite set and the ADFS task factory for the current
                    // mode.
                    _ADFS3 = new ADFS3Component(_taskFactory.ADFS, prereqs.Prereqs, prereqs.Prereqs_uninstall);
                }

                return (_ADFS3);
            }
        }

        public IList<IInstallableComponent> AllADFS
        {
            get
            {
                // Each read returns a new one-element list, filled through the ADFS3 getter, so
                // the component is built on first use.
                return new List<IInstallableComponent>() { ADFS3 };
            }
        }


        /// <summary>
        /// Built like the other GenericComponent getters, from the IdentityProviderConnector set
        /// and title.
        /// </summary>
        public IInstallableComponent IdentityProviderConnector
        {
            get
            {
                if (_identityProvider == null)
                {
                    PrereqsSet prereqs = _prerequisiteFactory.IdentityProviderConnector;
                    _identityProvider = new GenericComponent(
                        Title: InstallableComponentTitles.IdentityProviderConnector.GetStringValue(),
                        Prerequisites: prereqs.Prereqs,
                        UninstallPrerequisites: prereqs.Prereqs_uninstall
                        );
                }

                return (_identityProvider);
            }
        }
    }
}
