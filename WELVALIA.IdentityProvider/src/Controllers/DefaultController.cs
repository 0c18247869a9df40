/*
 * Acts as a SAML2 proxy between service providers and one upstream identity provider per
 * configuration path. Service providers send login and logout requests, the proxy sends its own
 * requests upstream, and it answers the original service provider once the upstream login and a
 * login-screen step driven by an external authenticator have both completed. Per-user progress is
 * kept in the ASP.NET session under keys that end in the configuration path: the login state
 * (mapped user, name ID, upstream response), the pending service-provider request, and the pending
 * upstream logout request ID. Login and the IdP-initiated actions store the service-provider state
 * first; LoginResponse then fills the login state, WebLoginScreenHandler runs the screen step
 * guarded by a per-session token, and TryFinalize builds the answer. Logout follows the same
 * pattern in reverse, and metadata, certificate downloads and static resources are served for the
 * same configurations.
 */
using ITfoxtec.Identity.Saml2;
using ITfoxtec.Identity.Saml2.Mvc;
using ITfoxtec.Identity.Saml2.Schemas;
using ITfoxtec.Identity.Saml2.Schemas.Metadata;
using NLog;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Globalization;
using Microsoft.IdentityModel.Tokens.Saml2;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Security;
using System.Security.Authentication;
using System.Security.Claims;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Web.Mvc;
using WELVALIA.ExternalComponentCommon;
using WELVALIA.ExternalComponentCommon.TFA;
using WELVALIA.ExternalComponentCommon.WebLoginScreen;
using WELVALIA.IdentityProvider.Config;
using WELVALIA.IdentityProvider.TFA;
using WELVALIA.IdentityProvider.Utils;
using WELVALIA.Services.Connector;
using WELVALIA.Services.Interfaces.ApiDTOs;
using WELVALIA.WebUtilities.Assets;
using Newtonsoft.Json;
using IWebLoginScreenHandlerCallbacks = WELVALIA.ExternalComponentCommon.WebLoginScreen.IWebLoginScreenHandlerCallbacks;

namespace WELVALIA.IdentityProvider.Controllers
{
    /// <summary>
    /// A new instance is created for each request and builds its own ConfigProvider. The resource
    /// manager, registration getter, random source and token lock are static and shared by all
    /// requests.
    /// </summary>
    public class DefaultController : Controller
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Serves embedded files from this assembly's Resources_Public namespace. It is built once
        /// in the static constructor and used by StaticResourceFile.
        /// </summary>
        private static IResourceManager resourceManager_public;

        /// <summary>
        /// Makes the read-then-create sequence in CreateWebLoginScreenActionsToken atomic. Because
        /// it is static, this one lock is shared by every session and every configuration.
        /// </summary>
        private static readonly object webLoginScreenActionsTokenLock = new object();
        /// <summary>
        /// Used both as the session key of the actions token and as the parameter name the login
        /// screen must send the token back under. Unlike the state keys below it carries no
        /// configuration-path suffix, so one token covers every configuration in a browser session.
        /// </summary>
        private const string WebLoginScreenActionsTokenKey = "alrilix_web_login_screen_actions_token";
        /// <summary>
        /// Cryptographic random source for the 128-byte actions tokens, shared across all requests.
        /// </summary>
        private static readonly RNGCryptoServiceProvider webLoginScreenActionsTokenRandom = new RNGCryptoServiceProvider();

        /// <summary>
        /// Prefixes of the three per-configuration session entries; the GetSessionKey_* methods
        /// append an underscore and the configuration path.
        /// </summary>
        private const string SessionKeyPrefix_LoginState = "alrilix_login_state";
        private const string SessionKeyPrefix_IdPCommState = "alrilix_idp_process_state";
        private const string SessionKeyPrefix_SPCommState = "alrilix_sp_process_state";

        /// <summary>
        /// Relay-state key that carries the URL the upstream identity provider is asked to post its
        /// login response back to.
        /// </summary>
        private const string relayStateReturnUrl = "ReturnUrl";

        /// <summary>
        /// Supplies the component registration, meaning the list of configurations and the site
        /// URL. GetConfigForConfiguration uses it, and so do the authenticator settings built in
        /// WebLoginScreenHandler.
        /// </summary>
        private static readonly IComponentRegistrationGetter componentRegistrationGetter = new ComponentRegistrationGetter_External(true);

        /// <summary>
        /// Resolves configuration paths through GetConfigForConfiguration into the SAML settings
        /// used toward both sides.
        /// </summary>
        private readonly ConfigProvider configProvider;

        static DefaultController()
        {
            // This is the only need when we store everything in the external assembly.
            // The problem was that with webresources_public in the external resources path, inside
            // WELVALIA.WebUtilities, it was only using the stuff inside of WELVALIA.WebUtilities,
            // not adding anything for the external project.
            // So here, I am passing my external assembly manually into the Resource Manager.

            Assembly externalAssembly = Assembly.GetExecutingAssembly();
            // The assembly's simple name is used as the prefix of the embedded resource namespace
            // passed below.
            string externalAssemblyPath = externalAssembly.GetName().Name;

            resourceManager_public = new ResourceManager(
                new WELVALIA.WebUtilities.Assets.Mime.ManualMimeTypeMapper(),
                externalAssembly,
                externalAssemblyPath + ".Resources_Public");


            // A missing setting leaves HSTS off. A value that bool.Parse rejects throws here,
            // which fails the type initializer and with it every use of the controller.
            string strictTransportSecurityEnabled = ConfigurationManager.AppSettings["StrictTransportSecurityEnabled"];
            StrictTransportSecurityEnabled = (strictTransportSecurityEnabled != null) && bool.Parse(strictTransportSecurityEnabled);
        }

        public DefaultController()
        {
            // Passes an instance method so that configuration lookups can read this request's URL
            // when an unsaved configuration is allowed.
            configProvider = new ConfigProvider(GetConfigForConfiguration);
        }

        [HttpGet]
        public ActionResult Info(string configurationPath)
        {
            TrySetSecurityHeaders();
            TrySetNoCacheHeaders();

            return Content("ALRILIX Identity Provider Connector is running here. Please use a correct configuration path to access the web pages.");
        }

        [HttpGet]
        public ActionResult Status(string configurationPath)
        {
            TrySetSecurityHeaders();
            TrySetNoCacheHeaders();

            List<RelyingParty> serviceProviders = null;
            try
            {
                // Any failure while loading the service providers, including an unknown
                // configuration path, produces a plain text page instead of an error status.
                serviceProviders = configProvider.GetConfig_ToServiceProviders(configurationPath);
            }
            catch (Exception)
            {
                return Content("Configuration was not found. Maybe it was not saved yet.");
            }

            // Creates an empty login state in the session if none exists, so a visitor who has not
            // logged in sees Authenticated as false.
            LoginState loginState = GetState_Login(configurationPath);

            ViewBag.Authenticated = loginState.Authenticated;
            ViewBag.UserName = loginState.NameId;
            ViewBag.ConfigurationPath = configurationPath;
            ViewBag.ServiceProviders = serviceProviders;

            return View();
        }

        [HttpPost]
        public ActionResult LoginToProxy(string configurationPath)
        {
            return IdpInitiatedLogin_Internal(configurationPath, null);
        }

        [HttpPost]
        public ActionResult LoginToSP(string configurationPath, string serviceProviderId)
        {
            return IdpInitiatedLogin_Internal(configurationPath, serviceProviderId);
        }

        /// <summary>
        /// Starts a login from the proxy's own page. A null serviceProviderId only logs the user
        /// into the proxy; otherwise the chosen service provider later receives a response that has
        /// no InResponseTo.
        /// </summary>
        private ActionResult IdpInitiatedLogin_Internal(string configurationPath, string serviceProviderId)
        {
            TrySetSecurityHeaders();
            TrySetNoCacheHeaders();

            try
            {
                // Drops any pending service-provider request, so an earlier SP-initiated login is
                // not answered by this flow.
                ResetState_SPComm(configurationPath);

                ServiceProviderCommState state = GetState_SPComm(configurationPath);
                if (serviceProviderId != null)
                {
                    // Single throws when no configured relying party, or more than one, produces
                    // this ID; the catch then returns status 500.
                    state.RelyingParty = configProvider
                        .GetConfig_ToServiceProviders(configurationPath)
                        .Single(rp => rp.CreateId() == serviceProviderId);
                }
                // A fresh session index is generated for each new login and is later placed in the
                // response to the service provider.
                state.SessionIndex = Guid.NewGuid().ToString();

                // If the session already holds a completed login for this configuration, the
                // response is issued at once and the upstream identity provider is not contacted.
                var result = TryFinalize(configurationPath);
                if (result != null)
                {
                    return result;
                }

                // Otherwise an AuthnRequest is sent upstream by redirect. Its relay state names
                // the page to return to; for configuration "main" that is the normalized site URL
                // followed by "/main/LoginResponse".
                Saml2RedirectBinding binding = new Saml2RedirectBinding();
                binding.SetRelayStateQuery(new Dictionary<string, string>
                {
                    { relayStateReturnUrl, $"{configProvider.GetConfig(configurationPath, false).SiteUrl}/{configurationPath}/LoginResponse" }
                });

                return binding
                    .Bind(new Saml2AuthnRequest(configProvider.GetConfig_ToIdentityProvider(configurationPath)))
                    .ToActionResult();
            }
            catch (Exception exception)
            {
                Logger.Error(exception, "Error in IdpInitiatedLogin");
                return new HttpStatusCodeResult((int)HttpStatusCode.InternalServerError);
            }
        }

        [HttpGet]
        public ActionResult Login(string configurationPath)
        {
            TrySetSecurityHeaders();
            TrySetNoCacheHeaders();

            Saml2RedirectBinding binding = new Saml2RedirectBinding();
            // The request's Issuer is read before Unbind checks anything. It only selects which
            // relying party configuration, and so which certificate, the request is verified
            // against.
            RelyingParty relyingParty = configProvider.GetConfig_ToServiceProvider(
                configurationPath,
                ReadRelyingPartyFromLoginRequest(configurationPath, binding));
            Saml2AuthnRequest request = null;
            try
            {
                // Unbind verifies the signature. The loop tries RSA-SHA256 and then RSA-SHA1 and
                // rethrows the last failure, so a request is accepted when it verifies with either
                // algorithm.
                for (int i = 0; i < possibleSignatureAlgorithms.Length; ++i)
                {
                    request = new Saml2AuthnRequest(relyingParty.Configuration)
                    {
                        SignatureAlgorithm = possibleSignatureAlgorithms[i]
                    };
                    try
                    {
                        binding.Unbind(Request.ToGenericHttpRequest(), request);
                        break;
                    }
                    catch (Exception exception)
                    {
                        Logger.Trace(exception, "Unbind failed. Maybe it will succeed with another signature algorithm.");
                        if (i == possibleSignatureAlgorithms.Length - 1)
                        {
                            throw;
                        }
                    }
                }

                // Stores everything TryFinalize needs to answer this service provider later: the
                // request ID for InResponseTo, the relay state and the relying party.
                ResetState_SPComm(configurationPath);

                ServiceProviderCommState state = GetState_SPComm(configurationPath);
                state.AuthRequestId = request.Id.Value;
                state.RelayState = binding.RelayState;
                state.RelyingParty = relyingParty;
                state.SessionIndex = Guid.NewGuid().ToString();

                // Skips the upstream login when the session already holds a completed login.
                var result = TryFinalize(configurationPath);
                if (result != null)
                {
                    return result;
                }

                // The relay state sent upstream points back to this configuration's LoginResponse,
                // the same as in IdpInitiatedLogin_Internal.
                Saml2RedirectBinding identityProviderBinding = new Saml2RedirectBinding();
                identityProviderBinding.SetRelayStateQuery(new Dictionary<string, string>
                {
                    { relayStateReturnUrl, $"{configProvider.GetConfig(configurationPath, false).SiteUrl}/{configurationPath}/LoginResponse" }
                });

                return identityProviderBinding
                    .Bind(new Saml2AuthnRequest(configProvider.GetConfig_ToIdentityProvider(configurationPath)))
                    .ToActionResult();
            }
            catch (Exception exception)
            {
                // Failures inside the try are reported back to the service provider as a response
                // with Responder status instead of an error page.
                Logger.Error(exception, "Error in Login");

                // Send error to service provider

                return CreateLoginResponseToSP(configurationPath, request.Id, Saml2StatusCodes.Responder, binding.RelayState, relyingParty);
            }
        }

        [HttpPost]
        public ActionResult LoginResponse(string configurationPath)
        {
            TrySetSecurityHeaders();
            TrySetNoCacheHeaders();

            // From here:

            string redirectContent = RedirectToSelf.CreateRedirectContent_OrNull(
                Request,
                configProvider.GetConfig(configurationPath, false).SiteUrl + $"/{configurationPath}/Auth/LoginResponse");
            // A non-null result from RedirectToSelf is returned as the page, and the SAML response
            // is not processed during this request.
            if (redirectContent != null)
            {
                return Content(redirectContent);
            }

            // To here.

            Saml2PostBinding binding = new Saml2PostBinding();
            Saml2AuthnResponse response = null;
            // Uses the same fallback from RSA-SHA256 to RSA-SHA1 as Login. Here the last failure
            // is not caught and escapes the action.
            for (int i = 0; i < possibleSignatureAlgorithms.Length; ++i)
            {
                response = new Saml2AuthnResponse(configProvider.GetConfig_ToIdentityProvider(configurationPath))
                {
                    SignatureAlgorithm = possibleSignatureAlgorithms[i]
                };
                binding.ReadSamlResponse(Request.ToGenericHttpRequest(), response);
                try
                {
                    binding.Unbind(Request.ToGenericHttpRequest(), response);
                    break;
                }
                catch (Exception exception)
                {
                    Logger.Trace(exception, "Unbind failed. Maybe it will succeed with another signature algorithm.");
                    if (i == possibleSignatureAlgorithms.Length - 1)
                    {
                        throw;
                    }
                }
            }

            // A non-success status from the identity provider ends the request with an exception
            // before any session state is changed.
            if (response.Status != Saml2StatusCodes.Success)
            {
                throw new AuthenticationException($"SAML Response status: {response.Status}");
            }

            Logger.Trace("Claims from original IP:");
            var claims = response?.ClaimsIdentity?.Claims;
            if (claims != null)
            {
                foreach (var claim in claims)
                {
                    Logger.Trace("{0} = {1}", claim.Type, claim.Value);
                }
            }

            binding.GetRelayStateQuery();

            // A response with no InResponseTo is unsolicited, so any stored service-provider
            // request is dropped and TryFinalize only redirects to the proxy page.
            if (response.InResponseTo == null)
            {
                ResetState_SPComm(configurationPath);
            }

            // Single throws unless the response has exactly one NameIdentifier claim.
            string nameId = response.ClaimsIdentity.Claims.Single(c => c.Type == ClaimTypes.NameIdentifier).Value;

            // The name ID is split at '@'. For "user@corp" the user is "user" and, when no fixed
            // realm is set, the realm ID becomes "esaidpconnector_corp" with the name "corp";
            // parts after a second '@' are ignored.
            string[] nameIdSplitted = nameId.Split('@');
            WELVALIA.IdentityProvider.Config.ProxyConfiguration conf = configProvider.GetConfig(configurationPath, false);
            UserAndRealm userAndRealm;
            // In SELECTED_REALM mode with a realm configured, every user is placed in that realm
            // and anything after '@' is ignored.
            if (conf.Configuration != null
                && conf.Configuration.RealmMode == IdentityProviderRealmMode.SELECTED_REALM
                && !string.IsNullOrEmpty(conf.Configuration.Realm))
            {
                userAndRealm = new UserAndRealm
                {
                    UserName = nameIdSplitted[0],
                    Realm = new WELVALIA.Services.Interfaces.DTOs.UserRealm_WithAutoRegParams
                    {
                        Type = "auth",
                        IsVerified = true,
                        Id = conf.Configuration.Realm,
                        Name = conf.Configuration.RealmName,
                        Category = "custom"
                    }
                };
            }
            else
            {
                // Without a fixed realm, the part after '@' is required, so a name ID that
                // contains no '@' is rejected.
                if (nameIdSplitted.Length < 2)
                {
                    throw new AuthenticationException("Name ID does not contain a realm");
                }
                userAndRealm = new UserAndRealm
                {
                    UserName = nameIdSplitted[0],
                    Realm = new WELVALIA.Services.Interfaces.DTOs.UserRealm_WithAutoRegParams
                    {
                        Type = "auth",
                        IsVerified = true,
                        Id = "esaidpconnector_" + nameIdSplitted[1],
                        Name = nameIdSplitted[1],
                        Category = "custom"
                    }
                };
            }

            LoginState state = GetState_Login(configurationPath);

            // The upstream response is kept because TryFinalize copies its claims and name ID into
            // the response to the service provider.
            state.ResponseFromIdentityProvider = response;

            // When no user is stored yet, or the stored user name or realm differs, all earlier
            // progress is discarded. When the same user is recognized, Authenticated and the
            // collected login data stay as they were.
            if (state.User == null || userAndRealm.UserName != state.User.UserName || userAndRealm.Realm != state.User.Realm)
            {
                state.User = userAndRealm;
                state.NameId = nameId;
                state.Authenticated = false;
                state.AlrilixLoginData.Clear();
            }

            // The view receives the session's actions token, which WebLoginScreenHandler requires
            // in every later request.
            ViewBag.webLoginScreenActionsToken = CreateWebLoginScreenActionsToken();
            ViewBag.configurationPath = configurationPath;

            return View();
        }

        /// <summary>
        /// Sends a logout for the current user to the upstream identity provider, started from the
        /// proxy's own page.
        /// </summary>
        [HttpPost]
        public ActionResult IdpInitiatedLogout(string configurationPath)
        {
            TrySetSecurityHeaders();
            TrySetNoCacheHeaders();

            try
            {
                // The name ID is read before the login state is cleared, because the logout
                // request below needs it.
                string nameId = GetState_Login(configurationPath).NameId;

                ResetState_Login(configurationPath);
                ResetState_SPComm(configurationPath);

                // A service-provider state with no relying party is stored, so that LogoutResponse
                // redirects to the proxy page instead of answering a service provider.
                ServiceProviderCommState commState = GetState_SPComm(configurationPath);
                commState.AuthRequestId = null;
                commState.RelayState = null;
                commState.RelyingParty = null;
                commState.SessionIndex = Guid.NewGuid().ToString();

                Saml2PostBinding binding = new Saml2PostBinding();

                Saml2LogoutRequest request = new Saml2LogoutRequest(configProvider.GetConfig_ToIdentityProvider(configurationPath))
                {
                    NameId = new Saml2NameIdentifier(nameId)
                };

                ActionResult result = binding.Bind(request).ToActionResult();

                IdentityProviderCommState idpCommState = GetState_IdPComm(configurationPath);
                // LogoutResponse later accepts only a response whose InResponseTo equals this
                // stored request ID.
                idpCommState.RequestId = request.Id.Value;

                return result;
            }
            catch (Exception exception)
            {
                Logger.Error(exception, "Error in GlobalLogout");
                return new HttpStatusCodeResult((int)HttpStatusCode.InternalServerError);
            }
        }

        /// <summary>
        /// Logout endpoint for service providers. GET requests are redirected to the proxy page;
        /// POST requests are verified, relayed upstream, and answered later in LogoutResponse.
        /// </summary>
        [AcceptVerbs("Get", "Post")]
        public ActionResult Logout(string configurationPath)
        {
            TrySetSecurityHeaders();
            TrySetNoCacheHeaders();

            // From here:

            string redirectContent = RedirectToSelf.CreateRedirectContent_OrNull(
                Request,
                configProvider.GetConfig(configurationPath, false).SiteUrl + $"/{configurationPath}/Auth/Logout");
            if (redirectContent != null)
            {
                return Content(redirectContent);
            }

            // To here.

            Saml2RedirectBinding getBinding = null;
            Saml2PostBinding postBinding = null;
            string rpFromLogout = null;

            // GET is answered with a redirect and no SAML data is read.
            if (Request.HttpMethod == "GET")
            {
                Logger.Trace("For GET Logout, doing redirect to the ALRILIX IdP page (regardless of whether SAML data are received)");

                return Redirect(configProvider.GetConfig(configurationPath, false).SiteUrl + $"/{configurationPath}");
            }

            postBinding = new Saml2PostBinding();
            // The Issuer is read before verification, only to pick the relying party whose
            // configuration checks the request.
            rpFromLogout = ReadRelyingPartyFromLogoutRequest(configurationPath, postBinding);
            var conf_ServiceProv = configProvider.GetConfig_ToServiceProvider(configurationPath, rpFromLogout);

            Saml2LogoutRequest unbindedRequest = null;
            try
            {
                // Tries each signature algorithm in order, as Login does; the last failure goes to
                // the catch, which answers the service provider.
                for (int i = 0; i < possibleSignatureAlgorithms.Length; ++i)
                {
                    unbindedRequest = new Saml2LogoutRequest(conf_ServiceProv.Configuration)
                    {
                        SignatureAlgorithm = possibleSignatureAlgorithms[i]
                    };
                    try
                    {
                        if (getBinding != null)
                        {
                            getBinding.Unbind(Request.ToGenericHttpRequest(), unbindedRequest);
                        }
                        else
                        {
                            postBinding.Unbind(Request.ToGenericHttpRequest(), unbindedRequest);
                        }
                        break;
                    }
                    catch (Exception exception)
                    {
                        Logger.Trace(exception, "Unbind failed. Maybe it will succeed with another signature algorithm.");
                        if (i == possibleSignatureAlgorithms.Length - 1)
                        {
                            throw;
                        }
                    }
                }

                // Only a logout for the name ID that is logged in to this configuration is
                // accepted. Anything else reaches the catch, which sends a Responder error to the
                // service provider.
                string nameIdAsLoggedIn = GetState_Login(configurationPath).NameId;
                string requestNameId = unbindedRequest.NameId.Value;
                if (requestNameId == null || requestNameId != nameIdAsLoggedIn)
                {
                    throw new Exception("Invalid name ID");
                }

                // Reset the login state.
                ResetState_Login(configurationPath);
                // Reset the state for the service provider.
                ResetState_SPComm(configurationPath);
                // Set the state for the service provider.
                ServiceProviderCommState spCommState = GetState_SPComm(configurationPath);
                // Stores the service provider's request ID, relay state and relying party, so
                // LogoutResponse can answer it once the upstream logout completes.
                spCommState.AuthRequestId = unbindedRequest.Id.Value;
                spCommState.RelayState = (getBinding != null) ? getBinding.RelayState : postBinding.RelayState;
                spCommState.RelyingParty = conf_ServiceProv;
                spCommState.SessionIndex = Guid.NewGuid().ToString();

                Saml2PostBinding newPostBinding = new Saml2PostBinding();
                Saml2LogoutRequest identityProviderRequest = new Saml2LogoutRequest(configProvider.GetConfig_ToIdentityProvider(configurationPath))
                {
                    NameId = new Saml2NameIdentifier(unbindedRequest.NameId.Value)
                };

                ActionResult result = newPostBinding.Bind(identityProviderRequest).ToActionResult();

                // Set the identity provider state
                IdentityProviderCommState idpCommState = GetState_IdPComm(configurationPath);
                // This stored ID is the value LogoutResponse compares against InResponseTo.
                idpCommState.RequestId = identityProviderRequest.Id.Value;

                // Go to IP.
                return result;
            }
            catch (Exception exception)
            {
                Logger.Error(exception, "Error in Logout");

                // Send error to service provider

                return CreateLogoutResponseToSP(
                    configurationPath,
                    unbindedRequest.Id,
                    Saml2StatusCodes.Responder,
                    (getBinding != null) ? getBinding.RelayState : postBinding.RelayState,
                    unbindedRequest.SessionIndex,
                    conf_ServiceProv);
            }
        }

        /// <summary>
        /// Receives the upstream identity provider's logout response, using the redirect binding
        /// for GET and the POST binding otherwise.
        /// </summary>
        [AcceptVerbs("Get", "Post")]
        public ActionResult LogoutResponse(string configurationPath)
        {
            TrySetSecurityHeaders();
            TrySetNoCacheHeaders();

            // From here:

            string redirectContent = RedirectToSelf.CreateRedirectContent_OrNull(
                Request,
                configProvider.GetConfig(configurationPath, false).SiteUrl + $"/{configurationPath}/Auth/LogoutResponse");
            if (redirectContent != null)
            {
                return Content(redirectContent);
            }

            // To here.

            Saml2RedirectBinding getBinding = null;
            Saml2PostBinding postBinding = null;
            if (Request.HttpMethod == "GET")
            {
                getBinding = new Saml2RedirectBinding();
            }
            else
            {
                postBinding = new Saml2PostBinding();
            }

            Saml2LogoutResponse response = null;
            // Same signature-algorithm fallback as the other endpoints; the last failure escapes
            // the action.
            for (int i = 0; i < possibleSignatureAlgorithms.Length; ++i)
            {
                response = new Saml2LogoutResponse(configProvider.GetConfig_ToIdentityProvider(configurationPath))
                {
                    SignatureAlgorithm = possibleSignatureAlgorithms[i]
                };
                try
                {
                    if (getBinding != null)
                    {
                        getBinding.Unbind(Request.ToGenericHttpRequest(), response);
                    }
                    else
                    {
                        postBinding.Unbind(Request.ToGenericHttpRequest(), response);
                    }
                    break;
                }
                catch (Exception exception)
                {
                    Logger.Trace(exception, "Unbind failed. Maybe it will succeed with another signature algorithm.");
                    if (i == possibleSignatureAlgorithms.Length - 1)
                    {
                        throw;
                    }
                }
            }

            // A non-success status throws before any state is reset, so the local login remains in
            // place.
            if (response.Status != Saml2StatusCodes.Success)
            {
                throw new AuthenticationException($"SAML Response status: {response.Status}");
            }

            // Check that the response belongs to the prior LogoutRequest.
            IdentityProviderCommState idpCommState = GetState_IdPComm(configurationPath);
            // A fresh state has a null RequestId, and a null InResponseTo value is rejected first,
            // so a response that arrives with no pending logout request always fails here.
            if (response.InResponseTo == null || response.InResponseTo.Value == null
                || response.InResponseTo.Value != idpCommState.RequestId)
            {
                throw new Exception("Unknown response");
            }

            // Reset the state of the IP control and the login state.
            ResetState_IdPComm(configurationPath);
            // The service-provider state is left in place because it is read next to decide where
            // the user goes.
            ResetState_Login(configurationPath);

            // Get the state of the SP control.
            var spCommState = GetState_SPComm(configurationPath);

            // A relying party is present only when the logout began at a service provider through
            // Logout. IdpInitiatedLogout leaves it null, which leads to the redirect.
            if (spCommState.RelyingParty != null)
            {
                // Send the logout response to the service provider.
                return CreateLogoutResponseToSP(
                    configurationPath,
                    new Saml2Id(spCommState.AuthRequestId),
                    Saml2StatusCodes.Success,
                    spCommState.RelayState,
                    spCommState.SessionIndex,
                    spCommState.RelyingParty);
            }
            else
            {
                return Redirect(configProvider.GetConfig(configurationPath, false).SiteUrl + $"/{configurationPath}");
            }
        }

        /// <summary>
        /// Handles a logout request pushed by the upstream identity provider and always replies
        /// with a logout response.
        /// </summary>
        [HttpPost]
        public ActionResult SingleLogout(string configurationPath)
        {
            TrySetSecurityHeaders();
            TrySetNoCacheHeaders();

            // From here:

            string redirectContent = RedirectToSelf.CreateRedirectContent_OrNull(
                Request,
                configProvider.GetConfig(configurationPath, false).SiteUrl + $"/{configurationPath}/Auth/SingleLogout");
            if (redirectContent != null)
            {
                return Content(redirectContent);
            }

            // To here.

            Saml2StatusCodes status;
            Saml2PostBinding binding = new Saml2PostBinding();
            Saml2LogoutRequest request = null;
            try
            {
                // Verifies the request with RSA-SHA256 first and then RSA-SHA1; the last failure
                // turns into RequestDenied.
                for (int i = 0; i < possibleSignatureAlgorithms.Length; ++i)
                {
                    request = new Saml2LogoutRequest(configProvider.GetConfig_ToIdentityProvider(configurationPath))
                    {
                        SignatureAlgorithm = possibleSignatureAlgorithms[i]
                    };
                    try
                    {
                        binding.Unbind(Request.ToGenericHttpRequest(), request);
                        break;
                    }
                    catch (Exception exception)
                    {
                        Logger.Trace(exception, "Unbind failed. Maybe it will succeed with another signature algorithm.");
                        if (i == possibleSignatureAlgorithms.Length - 1)
                        {
                            throw;
                        }
                    }
                }

                // With no local login the request is accepted without any name ID check. With a
                // login, the name ID must match before the state is cleared.
                string nameId = GetState_Login(configurationPath).NameId;
                if (nameId != null)
                {
                    if (nameId != request.NameId.Value)
                    {
                        throw new Exception("Invalid name ID");
                    }
                    ResetState_SPComm(configurationPath);
                    ResetState_Login(configurationPath);
                }

                status = Saml2StatusCodes.Success;
            }
            catch (Exception exception)
            {
                // Any failure, including a bad signature or a mismatched name ID, is answered with
                // RequestDenied instead of an error page.
                Logger.Trace(exception, "Logout request will be denied.");
                status = Saml2StatusCodes.RequestDenied;
            }

            // The response echoes the request's ID and relay state back to the identity provider.
            Saml2PostBinding responseBinding = new Saml2PostBinding
            {
                RelayState = binding.RelayState
            };
            Saml2LogoutResponse response = new Saml2LogoutResponse(configProvider.GetConfig_ToIdentityProvider(configurationPath))
            {
                InResponseToAsString = request.IdAsString,
                Status = status
            };

            return responseBinding.Bind(response).ToActionResult();
        }

        /// <summary>
        /// Publishes the identity-provider side of the proxy for service providers to consume:
        /// signing and encryption certificates, the redirect-binding SSO endpoint and the POST
        /// logout endpoint.
        /// </summary>
        [HttpGet]
        public ActionResult ToServiceProviders(string configurationPath)
        {
            TrySetSecurityHeaders();
            TrySetNoCacheHeaders();

            var entityDescriptor = new EntityDescriptor(configProvider.GetConfig_ToServiceProviders_ForOurMetadata(configurationPath))
            {
                ValidUntil = 365
            };
            entityDescriptor.IdPSsoDescriptor = new IdPSsoDescriptor
            {
                SigningCertificates = new[] { configProvider.GetConfig_ToServiceProviders_ForOurMetadata(configurationPath).SigningCertificate },
                EncryptionCertificates = new[] { configProvider.GetConfig_ToServiceProviders_ForOurMetadata(configurationPath).DecryptionCertificate },
                SingleSignOnServices = new[]
                {
                        new SingleSignOnService
                        {
                            Binding = ProtocolBindings.HttpRedirect,
                            Location = configProvider.GetConfig_ToServiceProviders_ForOurMetadata(configurationPath).SingleSignOnDestination
                        }
                    },
                SingleLogoutServices = new[]
                {
                        new SingleLogoutService
                        {
                            Binding = ProtocolBindings.HttpPost,
                            Location = configProvider.GetConfig_ToServiceProviders_ForOurMetadata(configurationPath).SingleLogoutDestination
                        }
                    },
                NameIDFormats = new[] { NameIdentifierFormats.Unspecified }
            };

            return new Saml2Metadata(entityDescriptor).CreateMetadata().ToActionResult();
        }

        /// <summary>
        /// Publishes the service-provider side of the proxy for the upstream identity provider,
        /// pointing its login and logout endpoints at this site's /Auth paths.
        /// </summary>
        [HttpGet]
        public ActionResult ToIdentityProvider(string configurationPath)
        {
            TrySetSecurityHeaders();
            TrySetNoCacheHeaders();

            var entityDescriptor = new EntityDescriptor(configProvider.GetConfig_ToIdentityProvider_ForOurMetadata(configurationPath))
            {
                ValidUntil = 365
            };
            entityDescriptor.SPSsoDescriptor = new SPSsoDescriptor
            {
                WantAssertionsSigned = true,
                SigningCertificates = new[] { configProvider.GetConfig_ToIdentityProvider_ForOurMetadata(configurationPath).SigningCertificate },
                EncryptionCertificates = new[] { configProvider.GetConfig_ToIdentityProvider_ForOurMetadata(configurationPath).DecryptionCertificate },
                SingleLogoutServices = new[]
                {
                        new SingleLogoutService
                        {
                            Binding = ProtocolBindings.HttpPost,
                            Location = new Uri(configProvider.GetConfig(configurationPath, true).SiteUrl + $"/{configurationPath}/Auth/SingleLogout"),
                            ResponseLocation = new Uri(configProvider.GetConfig(configurationPath, true).SiteUrl + $"/{configurationPath}/Auth/LogoutResponse")
                        }
                    },
                NameIDFormats = new[] { NameIdentifierFormats.Unspecified },
                AssertionConsumerServices = new[]
                {
                        new AssertionConsumerService
                        {
                            Binding = ProtocolBindings.HttpPost,
                            Location = new Uri(configProvider.GetConfig(configurationPath, true).SiteUrl + $"/{configurationPath}/Auth/LoginResponse")
                        }
                    },
                AttributeConsumingServices = new[]
                {
                        new AttributeConsumingService
                        {
                            ServiceName = new LocalizedNameType("SP", "en"),
                            RequestedAttributes = CreateRequestedAttributes()
                        }
                    }
            };

            return new Saml2Metadata(entityDescriptor).CreateMetadata().ToActionResult();
        }

        [HttpGet]
        public ActionResult Certificate(string configurationPath, string to, string certificateType, string fileType)
        {
            TrySetSecurityHeaders();
            TrySetNoCacheHeaders();

            StringBuilder configurationName = new StringBuilder();
            configurationName.Append("AlrilixIdentityProvider_");
            // Only the two fixed values are accepted for each argument, so the setting name is
            // always one of four known keys. Example:
            // "AlrilixIdentityProvider_ToIdentityProvider_SigningCertificateHash".
            if (to == "ToIdentityProvider")
            {
                configurationName.Append("ToIdentityProvider");
            }
            else if (to == "ToServiceProviders")
            {
                configurationName.Append("ToServiceProviders");
            }
            else
            {
                throw new Exception("Invalid argument");
            }
            configurationName.Append("_");
            if (certificateType == "Signing")
            {
                configurationName.Append("Signing");
            }
            else if (certificateType == "Decryption")
            {
                configurationName.Append("Decryption");
            }
            else
            {
                throw new Exception("Invalid argument");
            }
            configurationName.Append("CertificateHash");
            X509Certificate2 certificate = configProvider.LoadCertificate(configurationName.ToString());

            // The file type "text" shows the PEM inline, "pem" and "cer" download the PEM or DER
            // bytes, and any other value throws.
            if (fileType == "text")
            {
                return Content(CertificateToPem(certificate), "text/plain", Encoding.UTF8);
            }

            // Both parts were matched against fixed values above, so the header filename holds no
            // quotes. Example: "ToIdentityProvider" with "Signing" gives
            // esaidentityprovider_ToIdentityProvider_Signing.pem.
            string filename = $"esaidentityprovider_{to}_{certificateType}";

            if (fileType == "pem")
            {
                Response.Headers.Add("Content-Disposition", $"attachment; filename=\"{filename}.pem\"");
                return File(Encoding.UTF8.GetBytes(CertificateToPem(certificate)), "application/force-download");
            }
            if (fileType == "cer")
            {
                Response.Headers.Add("Content-Disposition", $"attachment; filename=\"{filename}.cer\"");
                return File(certificate.Export(X509ContentType.Cert), "application/force-download");
            }

            throw new Exception("Invalid file type");
        }

        /// <summary>
        /// Wraps the DER bytes as PEM. InsertLineBreaks splits the Base64 text every 76 characters,
        /// and the result sits between the standard BEGIN and END lines.
        /// </summary>
        private static string CertificateToPem(X509Certificate2 certificate)
        {
            StringBuilder builder = new StringBuilder();
            builder.AppendLine("-----BEGIN CERTIFICATE-----");
            builder.AppendLine(Convert.ToBase64String(certificate.RawData, Base64FormattingOptions.InsertLineBreaks));
            builder.AppendLine("-----END CERTIFICATE-----");
            return builder.ToString();
        }

        /// <summary>
        /// Attributes requested in the proxy's metadata toward the identity provider; only the
        /// surname is marked as required.
        /// </summary>
        private IEnumerable<RequestedAttribute> CreateRequestedAttributes()
        {
            yield return new RequestedAttribute("urn:oid:2.5.4.4", true); // sn - Surname
            yield return new RequestedAttribute("urn:oid:2.5.4.3"); // cn - Common Name
        }

        /// <summary>
        /// Returns this configuration's login state, creating and storing an empty one when the
        /// entry is missing or of another type. Callers change the returned object directly and do
        /// not write it back.
        /// </summary>
        private LoginState GetState_Login(string configurationPath)
        {
            if (!(Session[GetSessionKey_LoginState(configurationPath)] is LoginState state))
            {
                state = new LoginState();
                Session[GetSessionKey_LoginState(configurationPath)] = state;
            }
            return state;
        }

        /// <summary>
        /// Holds the ID of the pending upstream logout request, which LogoutResponse checks.
        /// </summary>
        private IdentityProviderCommState GetState_IdPComm(string configurationPath)
        {
            if (!(Session[GetSessionKey_IdPCommState(configurationPath)] is IdentityProviderCommState state))
            {
                state = new IdentityProviderCommState();
                Session[GetSessionKey_IdPCommState(configurationPath)] = state;
            }
            return state;
        }

        /// <summary>
        /// Holds the pending service-provider request that TryFinalize or LogoutResponse answers.
        /// </summary>
        private ServiceProviderCommState GetState_SPComm(string configurationPath)
        {
            if (!(Session[GetSessionKey_SPCommState(configurationPath)] is ServiceProviderCommState state))
            {
                state = new ServiceProviderCommState();
                Session[GetSessionKey_SPCommState(configurationPath)] = state;
            }
            return state;
        }

        /// <summary>
        /// Setting the entry to null removes it, so the next GetState_Login call starts with a
        /// fresh state.
        /// </summary>
        private void ResetState_Login(string configurationPath)
        {
            Session[GetSessionKey_LoginState(configurationPath)] = null;
        }

        private void ResetState_IdPComm(string configurationPath)
        {
            Session[GetSessionKey_IdPCommState(configurationPath)] = null;
        }

        private void ResetState_SPComm(string configurationPath)
        {
            Session[GetSessionKey_SPCommState(configurationPath)] = null;
        }

        /// <summary>
        /// Reads the login request only to obtain its Issuer, which names the relying party. The ?.
        /// operator yields null when ReadSamlRequest returns nothing.
        /// </summary>
        private string ReadRelyingPartyFromLoginRequest(string configurationPath, Saml2Binding binding)
        {
            return binding.ReadSamlRequest(
                Request.ToGenericHttpRequest(),
                new Saml2AuthnRequest(configProvider.GetConfig_ToServiceProviders_ForOurMetadata(configurationPath)))
                ?.Issuer;
        }

        private string ReadRelyingPartyFromLogoutRequest(string configurationPath, Saml2Binding binding)
        {
            return binding.ReadSamlRequest(
                Request.ToGenericHttpRequest(),
                new Saml2LogoutRequest(configProvider.GetConfig_ToServiceProviders_ForOurMetadata(configurationPath)))
                ?.Issuer;
        }

        /// <summary>
        /// Builds an AuthnResponse that is POSTed to the relying party's SSO destination. Claims
        /// are first translated by that relying party's rules, and an assertion is added only for a
        /// Success status with claims, so error responses carry just the status.
        /// </summary>
        private ActionResult CreateLoginResponseToSP(
            string configurationPath,
            Saml2Id inResponseTo,
            Saml2StatusCodes status,
            string relayState,
            RelyingParty relyingParty,
            string sessionIndex = null,
            IEnumerable<Claim> claims = null,
            Saml2NameIdentifier nameId = null)
        {
            if (claims != null)
            {
                claims = ClaimsTranslator.Translate(claims, relyingParty.ClaimsTranslationRules);
            }

            Saml2PostBinding binding = new Saml2PostBinding
            {
                RelayState = relayState
            };
            Saml2AuthnResponse response = new Saml2AuthnResponse(relyingParty.Configuration)
            {
                InResponseTo = inResponseTo,
                Status = status,
                Destination = relyingParty.SingleSignOnDestination
            };
            if (status == Saml2StatusCodes.Success && claims != null)
            {
                response.SessionIndex = sessionIndex;
                ClaimsIdentity claimsIdentity = new ClaimsIdentity(claims);
                // Uses the upstream name ID when one is given. Otherwise the NameIdentifier claim,
                // which must occur exactly once, becomes a persistent name ID.
                response.NameId = nameId ?? new Saml2NameIdentifier(
                    claimsIdentity.Claims.Where(c => c.Type == ClaimTypes.NameIdentifier)
                    .Select(c => c.Value).Single(), NameIdentifierFormats.Persistent);
                response.ClaimsIdentity = claimsIdentity;
                response.CreateSecurityToken(relyingParty.Issuer.OriginalString, subjectConfirmationLifetime: 5, issuedTokenLifetime: 60);
            }
            return binding.Bind(response).ToActionResult();
        }

        /// <summary>
        /// Builds a LogoutResponse POSTed to the relying party's logout response destination,
        /// carrying the request ID, status, relay state and session index.
        /// </summary>
        private ActionResult CreateLogoutResponseToSP(
            string configurationPath,
            Saml2Id inResponseTo,
            Saml2StatusCodes status,
            string relayState,
            string sessionIndex,
            RelyingParty relyingParty)
        {

            Saml2PostBinding binding = new Saml2PostBinding
            {
                RelayState = relayState
            };

            Saml2LogoutResponse response = new Saml2LogoutResponse(relyingParty.Configuration)
            {
                InResponseTo = inResponseTo,
                Status = status,
                Destination = relyingParty.SingleLogoutResponseDestination,
                SessionIndex = sessionIndex
            };
            return binding.Bind(response).ToActionResult();
        }

        /// <summary>
        /// Entry point after the login-screen step. A null from TryFinalize, meaning there is no
        /// user or the login is not complete, is shown as an expired session.
        /// </summary>
        [HttpGet]
        public ActionResult AuthFinalize(string configurationPath)
        {
            TrySetSecurityHeaders();
            TrySetNoCacheHeaders();

            var result = TryFinalize(configurationPath);
            if (result == null)
            {
                Logger.Trace("Unable to finalize - session expired");
                return Content("Your session has expired");
            }

            return result;
        }

        /// <summary>
        /// Returns null until the session holds a mapped user and the callbacks report a completed
        /// login. It then answers the stored service-provider request, or redirects to the proxy
        /// page when there is none.
        /// </summary>
        private ActionResult TryFinalize(string configurationPath)
        {
            LoginState state = GetState_Login(configurationPath);

            if (state.User == null)
            {
                Logger.Trace("Not finalizing - login state is null");
                return null;
            }

            // Whether the login is complete is decided by WebLoginScreenHandlerCallbacks, using
            // the request and the login state.
            WebLoginScreenHandlerCallbacks callbacks = new WebLoginScreenHandlerCallbacks(Request, state);
            if (!callbacks.IsLoggedIn())
            {
                Logger.Trace("Not finalizing - not logged in");
                return null;
            }

            ServiceProviderCommState commState = GetState_SPComm(configurationPath);
            if (commState.RelyingParty != null)
            {
                // A null AuthRequestId, as after LoginToSP, yields a response with no
                // InResponseTo.
                return CreateLoginResponseToSP(
                    configurationPath,
                    (commState.AuthRequestId != null) ? new Saml2Id(commState.AuthRequestId) : null,
                    Saml2StatusCodes.Success,
                    commState.RelayState,
                    commState.RelyingParty,
                    commState.SessionIndex,
                    state.ResponseFromIdentityProvider.ClaimsIdentity.Claims,
                    state.ResponseFromIdentityProvider.NameId);
            }
            else
            {
                return Redirect(configProvider.GetConfig(configurationPath, false).SiteUrl + $"/{configurationPath}");
            }
        }

        [HttpGet]
        public ActionResult Resources(string name, string extension)
        {
            // The name may contain only lowercase ASCII letters, '_' and '-', and the extension
            // only lowercase letters, so no dots or path separators reach the resource lookup.
            // Example: "login-form" with "css" opens "login-form.css", while "Login" is rejected.
            foreach (char c in name)
            {
                if ((c < 'a' || c > 'z') && c != '_' && c != '-')
                {
                    throw new Exception("Invalid file name");
                }
            }
            foreach (char c in extension)
            {
                if (c < 'a' || c > 'z')
                {
                    throw new Exception("Invalid file extension");
                }
            }

            return StaticResourceFile(name + '.' + extension);
        }

        [HttpPost]
        public ActionResult WebLoginScreenHandler(string configurationPath)
        {
            TrySetNoCacheHeaders();
            TrySetSecurityHeaders();

            Logger.Trace("Processing web login screen request");

            object data = null;
            try
            {
                LoginState state = GetState_Login(configurationPath);

                // Without a mapped user from LoginResponse there is nothing to authenticate, so
                // the request is treated as an expired session.
                if (state.User == null)
                {
                    Logger.Trace("Unable to get login state - session expired");
                    throw new ExternalComponentException("Your session has expired.");
                }

                Logger.Trace("User: {0}", state.User);

                // The whole request body is read as UTF-8 and handed to ParamsFromUi for parsing.
                string paramsFromUiString = new StreamReader(Request.InputStream, Encoding.UTF8).ReadToEnd();
                Logger.Trace("Params from UI string length: {0}", paramsFromUiString.Length);
                ParamsFromUi paramsFromUi = new ParamsFromUi(paramsFromUiString);

                // Every check below fails with the same expired-session message, so the client
                // cannot tell a missing token from a wrong one.
                string currentActionsToken = Session[WebLoginScreenActionsTokenKey] as string;
                if (string.IsNullOrEmpty(currentActionsToken))
                {
                    throw new ExternalComponentException("Your session has expired.");
                }

                string requestActionsToken = paramsFromUi.GetParam(WebLoginScreenActionsTokenKey, (string)null);
                if (string.IsNullOrEmpty(requestActionsToken))
                {
                    throw new ExternalComponentException("Your session has expired.");
                }

                // The token sent in the parameters must equal the one that
                // CreateWebLoginScreenActionsToken stored in this session.
                if (currentActionsToken != requestActionsToken)
                {
                    Logger.Trace("Invalid web login screen actions key");
                    throw new ExternalComponentException("Your session has expired.");
                }

                IWebLoginScreenHandlerCallbacks callbacks =
                        new WebLoginScreenHandlerCallbacks(Request, state);

                // The handler receives the session's user, the parsed parameters, an authenticator
                // whose settings come from the registration for this configuration path, and
                // callbacks built over the request and the login state.
                data = new ExternalComponentCommon.WebLoginScreen.WebLoginScreenHandler(
                    state.User,
                    paramsFromUi,
                    new AlrilixAuthenticator_External(
                        new ComponentSettingsGetter_PerConfiguration(componentRegistrationGetter, configurationPath)),
                    callbacks).HandleRequest();
            }
            catch (ExternalComponentException exception)
            {
                // Only ExternalComponentException is turned into a JSON error; other exceptions
                // propagate out of the action.
                Logger.Trace("Returning error");

                return Content(JsonConvert.SerializeObject(new
                {
                    error = exception.DisplayableMessage
                }));
            }

            Logger.Trace("Returning response");

            // Results are returned as a Json.NET object of the form {response: ...}, and errors as
            // {error: ...}.
            return Content(JsonConvert.SerializeObject(new
            {
                response = data
            }));
        }

        /// <summary>
        /// Returns the session's existing token or creates a new one, so the same token serves the
        /// whole session and every configuration in it.
        /// </summary>
        private string CreateWebLoginScreenActionsToken()
        {
            lock (webLoginScreenActionsTokenLock)
            {
                // Create a token for all parameters
                Logger.Trace("Creating web login screen actions token");

                // First try getting the original token
                Logger.Trace("Trying to get existing token");
                string token = Session[WebLoginScreenActionsTokenKey] as string;
                if (token != null)
                {
                    // Return the original token
                    Logger.Trace("Existing token found");
                    return token;
                }

                // Create the new token
                Logger.Trace("Creating new token");
                // 128 random bytes encode to a 172-character Base64 string.
                byte[] key = new byte[128];
                webLoginScreenActionsTokenRandom.GetBytes(key);
                token = Convert.ToBase64String(key);

                // Store the new token
                Logger.Trace("Setting new token");
                Session[WebLoginScreenActionsTokenKey] = token;
                Logger.Trace("New token set");

                return token;
            }
        }

        private ActionResult StaticResourceFile(string filename)
        {
            TrySetSecurityHeaders();

            ResourceFile resource = resourceManager_public.Open(filename);

            // Supports conditional GET. The header is parsed as UTC, and when the resource is not
            // newer than that time, status 304 is returned. A header that cannot be parsed is
            // ignored and the full file is served.
            string ifModifiedSinceHeader = Request.Headers.Get("If-Modified-Since");
            if (!string.IsNullOrEmpty(ifModifiedSinceHeader))
            {
                if (DateTime.TryParse(
                        ifModifiedSinceHeader,
                        CultureInfo.InvariantCulture,
                        DateTimeStyles.AssumeUniversal,
                        out DateTime ifModifiedSince)
                    && resource.LastModified <= DateTime.SpecifyKind(ifModifiedSince, DateTimeKind.Utc))
                {
                    return new HttpStatusCodeResult((int)HttpStatusCode.NotModified);
                }
            }

            // The file name is passed through Path.GetFileName before it goes into the
            // Content-Disposition header.
            string fileName = Path.GetFileName(filename);
            Response.AddHeader("Content-Disposition", string.Format("inline; filename={0}", fileName));

            // Sets Last-Modified so that browsers send If-Modified-Since on later requests.
            Response.Cache.SetLastModified(resource.LastModified);

            return File(resource.Stream, resource.MimeType);
        }

        /// <summary>
        /// A failure while adding headers is logged and ignored, so the calling action still runs.
        /// </summary>
        private void TrySetNoCacheHeaders()
        {
            try
            {
                Response.AddHeader("Cache-Control", "no-cache, no-store, must-revalidate");
                Response.AddHeader("Pragma", "no-cache");
                Response.AddHeader("Expires", "0");
            }
            catch (Exception exception)
            {
                Logger.Warn(exception, "Unable to set cache headers");
            }
        }

        private void TrySetSecurityHeaders()
        {
            try
            {
                Response.AddHeader("X-Frame-Options", "DENY");
                if (StrictTransportSecurityEnabled)
                {
                    // A max-age of 31536000 seconds equals 365 days.
                    Response.AddHeader("Strict-Transport-Security", "max-age=31536000");
                }
            }
            catch (Exception exception)
            {
                Logger.Warn(exception, "Unable to set security");
            }
        }

        private string GetSessionKey_LoginState(string configurationPath)
        {
            // The configuration path is part of the key, so each configuration in one browser
            // session keeps separate state. Example: "alrilix_login_state_main".
            return $"{SessionKeyPrefix_LoginState}_{configurationPath}";
        }

        private string GetSessionKey_IdPCommState(string configurationPath)
        {
            // Suffixed with the configuration path in the same way as the login state key.
            return $"{SessionKeyPrefix_IdPCommState}_{configurationPath}";
        }

        private string GetSessionKey_SPCommState(string configurationPath)
        {
            return $"{SessionKeyPrefix_SPCommState}_{configurationPath}";
        }

        private IdentityProviderConfigurationWithCommonSettings GetConfigForConfiguration(string configurationPath, bool allowUnsaved)
        {
            // The registration is requested on every call, always with the same fixed component
            // name and parameters.
            ComponentRegistration registration = componentRegistrationGetter.GetComponentRegistration("identity_provider_connector", AdditionalParamsCreator.Create_IdentityProviderConnector());
            IdentityProviderConfiguration conf = registration.IdentityProviderConfigurations.SingleOrDefault(x => x.Path == configurationPath);

            if (conf == null && allowUnsaved)
            {
                // Configuration save is still in the progress.

                string[] metadataEndpointLastPartsToIgnore = new string[]
                {
                    "/metadata/ToIdentityProvider",
                    "/metadata/ToServiceProviders"
                };

                // Example: for .../main/metadata/ToIdentityProvider with the path "main", the
                // suffix is cut off, the segment after the last '/' is "main", and a new
                // configuration holding only that Path is used.
                string requestUrl = Request.Url.ToString();
                foreach (string ignore in metadataEndpointLastPartsToIgnore)
                {
                    if (requestUrl.EndsWith(ignore))
                    {
                        requestUrl = requestUrl.Substring(0, requestUrl.Length - ignore.Length);
                        int lastSlashPos = requestUrl.LastIndexOf('/');
                        if (lastSlashPos != -1)
                        {
                            string lastPart = requestUrl.Substring(lastSlashPos + 1);
                            if (lastPart == configurationPath)
                            {
                                conf = new IdentityProviderConfiguration
                                {
                                    Path = lastPart
                                };
                            }
                        }
                    }
                }
            }

            // Outside that metadata case, an unknown path throws; Status turns this into a text
            // message, while other callers fail or return an error.
            if (conf == null)
            {
                throw new Exception("Configuration not found");
            }

            return new IdentityProviderConfigurationWithCommonSettings
            {
                Configuration = conf,
                SiteUrl = NormalizeSiteUrl(registration.Settings.SiteUrl)
            };
        }

        private static string NormalizeSiteUrl(string url)
        {
            return url.ToLowerInvariant().TrimEnd('/');
        }

        /// <summary>
        /// Tried in this order when verifying incoming messages: RSA-SHA256 first and RSA-SHA1 as
        /// the fallback.
        /// </summary>
        private static readonly string[] possibleSignatureAlgorithms = new string[]
        {
            "http://www.w3.org/2001/04/xmldsig-more#rsa-sha256",
            "http://www.w3.org/2000/09/xmldsig#rsa-sha1"
        };

        /// <summary>
        /// Set once in the static constructor from the StrictTransportSecurityEnabled app setting.
        /// </summary>
        private static readonly bool StrictTransportSecurityEnabled;
    }
}
