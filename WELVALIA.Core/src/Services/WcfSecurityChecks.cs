/*
 * Guards WCF service operations by working out who the caller is and whether it may use the
 * management or authentication API, and it issues, refreshes and revokes the web console's JSON
 * web tokens. Each Verify method reads OperationContext.Current and tries HTTP Basic API
 * credentials first. For the newer API it then tries a Windows identity found through an AD group
 * check, and then a JWT whose HMAC must also appear in the XML request body. The first success is
 * stored in WcfContextLoggedInUserExtension, where later calls such as ResolveAuthenticationCaller
 * read it. All state is static, so ProvideStatics must run before any check that needs the
 * injected services, and DisableSecurity switches the class to SIDs imitated from names. Per-user
 * JWT ids are read and written through user storage under a per-user lock.
 */
using System;
using System.Diagnostics;
using System.DirectoryServices.AccountManagement;
using System.Linq;
using System.Security.Principal;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Threading;
using WELVALIA.Constants;
using WELVALIA.Core.Locking;
using WELVALIA.Core.Services.Security;
using WELVALIA.Core.SettingsAccess;
using WELVALIA.Services.Interfaces;
using WELVALIA.Services.Interfaces.DTOs;
using WELVALIA.Services.Interfaces.Exceptions;
using WELVALIA.Services.Interfaces.Services;
using WELVALIA.Utilities;
using WELVALIA.Utilities.Collections;
using WELVALIA.Utilities.Network;
using WELVALIA.Utilities.Realms;
using WELVALIA.Core.Users;
using WELVALIA.Core.Settings;
using WELVALIA.Core.WhitelistFilter;

namespace WELVALIA.Core.Services
{
    /// <summary>
    /// Static, so every field below is shared by all requests and threads at the same time.
    /// </summary>
    public static class WcfSecurityChecks
    {
        private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();
        
        /// <summary>
        /// Starts from the configured binding setting. DisableSecurity can only turn it off, and
        /// nothing here turns it back on. When it is false, role checks stop demanding a caller,
        /// JWTs become optional, and the SID helpers imitate SIDs from names instead of querying
        /// the directory.
        /// </summary>
        private static bool endpointSecurityEnabled = BindingConfig.EnableEndpointSecurity;
        /// <summary>
        /// Null until ProvideStatics runs. Used for domain name lookups, group membership checks
        /// and principal lookups.
        /// </summary>
        private static DomainHelper _domainHelper;
        private static WELVALIA.Core.Settings.ISettingsProvider _settingsProvider;
        private static IUserStorage _userStorage;
        private static IUserAuthenticationService _userAuthenticationService;
        private static IComponentSettingsService _componentSettingsService;
        /// <summary>
        /// Windows group checks run only when this equals IntegrationMode.ActiveDirectory.
        /// </summary>
        private static IntegrationMode _integrationMode;
        private static IWhitelistFilter _whitelistFilter;

        /// <summary>
        /// The role being checked. GetRoleString maps each role to a domain group, and
        /// ValidateApiCredentials maps it to a per-consumer enable flag.
        /// </summary>
        public enum Role
        {
            MANAGEMENT = 0,
            AUTHENTICATION = 1
        }

        /// <summary>
        /// Wires the shared services into the static fields. It must be called before any check
        /// that uses them, because calls made earlier meet null fields. A later call replaces all
        /// seven values for every thread.
        /// </summary>
        public static void ProvideStatics(DomainHelper domainHelper,
                                          WELVALIA.Core.Settings.ISettingsProvider settingsProvider,
                                          IUserAuthenticationService userAuthenticationService,
                                          IntegrationMode integrationMode,
                                          IWhitelistFilter whitelistFilter,
                                          IComponentSettingsService componentSettingsService,
                                          IUserStorage userStorage)
        {
            _domainHelper = domainHelper;
            _settingsProvider = settingsProvider;
            _userAuthenticationService = userAuthenticationService;
            _integrationMode = integrationMode;
            _whitelistFilter = whitelistFilter;
            _componentSettingsService = componentSettingsService;
            _userStorage = userStorage;
        }
        
        /// <summary>
        /// One-way switch. Afterwards VerifyRole_Authentication passes any WCF caller, and
        /// VerifyRole_Management only picks up a JWT if one is present. Caller resolution then uses
        /// the imitation SID scheme.
        /// </summary>
        public static void DisableSecurity()
        {
            endpointSecurityEnabled = false;
        }

        /// <summary>
        /// Passes false for the second-factor requirement, so a session whose 2FA is still pending
        /// can also log out. Every stored JWT id of that user is removed, not only the one in this
        /// request. The token is cleared even when no valid token was found.
        /// </summary>
        public static void JWTLogout()
        {
            Logger.Trace("JWT logout");
            var operationContext = OperationContext.Current;
            JWTData jwtData;

            if (HasJWTSecurity(operationContext, false, out jwtData))
                DeleteAllJWTs(jwtData);

            JsonWebTokens.ClearJWTCookie();
        }

        public static void SetJWTKey(string keyBase64)
        {
            Logger.Trace("Setting JWT key");
            JsonWebTokens.SetJWTKey(keyBase64);
        }

        /// <summary>
        /// First step of web console login. It returns null outside a WCF call, returns a WebUser
        /// on success, and throws WelvaliaNoAccessException on failure. When both username and
        /// password are non-null, the web admin credential check is used. When either is null, the
        /// caller's Windows identity must hold the MANAGEMENT group. Either way, one
        /// WebConsoleLogin audit event records success or failure.
        /// </summary>
        public static WebUser VerifyWebAdmin_InitialLogin(string username, string password)
        {
            var operationContext = OperationContext.Current;

            if (!CalledUsingWcf(operationContext))
                return null;

            Logger.Trace("Verifying webadmin role - login");

            #region get user IP
            string userIP = null;

            try
            {
                // Any exception from reading or casting the remote endpoint property is caught
                // below. Login then continues with a null IP, which is simply left out of the
                // audit detail.
                userIP = ((RemoteEndpointMessageProperty)operationContext.IncomingMessageProperties[RemoteEndpointMessageProperty.Name]).Address;    
            }
            catch (Exception e)
            {
                Logger.Error(e, "Error while getting IP address");
            }

            Logger.Trace("IP address: {0}", userIP);

            #endregion

            #region login with API credentials

            // Supplying only one of the two values falls through to the domain path below, not to
            // a credential failure.
            if (username != null && password != null)
            {
                Logger.Trace("Username and password sent, will log in using web admin credentials: {0}", username);
                // Includes a fixed 250 ms delay, so every attempt through this path takes at least
                // that long.
                var validCredentials = ValidateWebAdminCredentials(username, password);
                Logger.Trace("Credentials valid: {0}", validCredentials);

                #region audit log

                var logUser = username;
                var detailToLog = new DetailForAuditLog();

                detailToLog.Add("user_type", "web admin credentials");
                detailToLog.Add("user_name", username);

                if (!string.IsNullOrWhiteSpace(userIP))
                    detailToLog.Add("user_ip", userIP);

                AuditLog.AuditEvent(AuditEvent.WebConsoleLogin,
                                    logUser,
                                    validCredentials ? EventLogEntryType.SuccessAudit : EventLogEntryType.FailureAudit,
                                    null,
                                    AuditReason.NoReason,
                                    detailToLog.CreateDetail(),
                                    new ReportEventDataSerializable()
                                        .AddUserAndRealm(username, RealmUtils.ExtractRealmKey(StandardRealms.CreateRealmForWebConsole))
                                        .AddComponent("webconsole", "alrilixWebConsole", "ALRILIX Server"));

                #endregion

                // Invalid credentials skip this return and reach the access-denied throw after
                // both branches.
                if (validCredentials)
                {
                    // Web admin users have no domain or SID, hence the two nulls.
                    return new WebUser(username, null, null);
                }
            }

            #endregion

            else
            {
                Logger.Trace("Username and password not sent, will log in using domain authentication");

                #region login with Windows credentials

                // Unlike VerifyRole_Management, no two-factor check is made at this step.
                var windowsIdentityOpt = HasRole_WindowsSecurity(operationContext, Role.MANAGEMENT);
                var validIdentity = windowsIdentityOpt != null;
                Logger.Trace("Valid: {0}", validIdentity);

                #region audit log

                // A rejected caller gets no identity from the role check, so a separate lookup
                // supplies the name, domain and SID for the failure audit.
                var identityToLog = validIdentity
                    ? windowsIdentityOpt
                    : WindowsSecurityRoleCheck.GetUnathorizedWindowsIdentity(_domainHelper, operationContext);

                var logUser = identityToLog.UserName;
                var detailToLog = new DetailForAuditLog();

                detailToLog.Add("user_type", "domain user");
                detailToLog.Add("domain", identityToLog.DomainName);
                detailToLog.Add("SID", identityToLog.Sid);

                if (!string.IsNullOrWhiteSpace(userIP))
                    detailToLog.Add("user_ip", userIP);

                AuditLog.AuditEvent(AuditEvent.WebConsoleLogin,
                                    logUser,
                                    validIdentity ? EventLogEntryType.SuccessAudit : EventLogEntryType.FailureAudit,
                                    null,
                                    AuditReason.NoReason,
                                    detailToLog.CreateDetail(),
                                    new ReportEventDataSerializable()
                                        .AddUserAndRealm(identityToLog.UserName, RealmUtils.ExtractRealmKey(StandardRealms.CreateRealmForAdDomain(identityToLog.DomainName)))
                                        .AddComponent("webconsole", "alrilixWebConsole", "ALRILIX Server"));

                #endregion

                if (validIdentity)
                {
                    return new WebUser(windowsIdentityOpt.UserName, windowsIdentityOpt.DomainName, windowsIdentityOpt.Sid);
                }

                #endregion
            }

            Logger.Warn("Access denied (missing admin role)");
            throw new WelvaliaNoAccessException();
        }

        /// <summary>
        /// Accepts a JWT whose second factor is not yet validated, because false is passed; this is
        /// what distinguishes it from the management check. The token is refreshed through the
        /// callbacks, and its user, domain and id become the WebUser. A missing or invalid token
        /// throws WelvaliaNoAccessException.
        /// </summary>
        public static WebUser VerifyWebAdmin_2FACheck()
        {
            var operationContext = OperationContext.Current;

            if (!CalledUsingWcf(operationContext))
                return null;

            Logger.Trace("Verifying webadmin role - 2FA check");

            JWTData jwtData;
            if (HasJWTSecurity(operationContext, false, out jwtData))
            {
                Logger.Trace("Has JWT security");
                // The four callbacks are: a still-valid check, handling of an existing id,
                // deletion of the stored id, and creation of a new id. All four work through user
                // storage further down.
                JsonWebTokens.UpdateJWTIfNecessary(jwtData,
                                                   false,
                                                   jwt => JwtUserStillValid(jwt),
                                                   (jwt, expDateTime) => HandleJWT(jwt, expDateTime),
                                                   jwt => DeleteJWT(jwt),
                                                   (_domain, user, expDateTime) => CreateJWTToUser(_domain, user, expDateTime));

                return new WebUser(jwtData.user, jwtData.domain, jwtData.id);
            }

            Logger.Warn("Access denied (missing admin role)");
            throw new WelvaliaNoAccessException();
        }

        /// <summary>
        /// Issues a token with false in the slot where CreateFullWebAdminToken passes true. No WCF
        /// context or existing token is checked. CreateJWTToUser stores the new id on the user
        /// record.
        /// </summary>
        public static void Create2FARequestWebAdminToken(string userName, string domain, string id)
        {
            Logger.Trace("Creating 2FA request web admin token");
            JsonWebTokens.SetNewJWT(userName, false, domain, id, (_domain, user, expDateTime) => CreateJWTToUser(_domain, user, expDateTime));
        }

        /// <summary>
        /// Replaces the current token. The stored id of any valid token in the request is deleted
        /// first, even if its 2FA is pending, and then a new token is issued with true. Outside WCF
        /// only the issuing step runs.
        /// </summary>
        public static void CreateFullWebAdminToken(string userName, string domain, string id)
        {
            var operationContext = OperationContext.Current;

            if (CalledUsingWcf(operationContext))
            {
                Logger.Trace("Creating full web admin token");
                JWTData jwtData;
                if (HasJWTSecurity(operationContext, false, out jwtData))
                {
                    Logger.Trace("Has JWT security");
                    DeleteJWT(jwtData);
                }
            }

            JsonWebTokens.SetNewJWT(userName, true, domain, id, (_domain, user, expDateTime) => CreateJWTToUser(_domain, user, expDateTime));
        }

        /// <summary>
        /// The two public entry points differ only in whether a final plain access denial is logged
        /// at warning level.
        /// </summary>
        public static void VerifyRole_Management(bool oldApi)
        {
            Logger.Trace("Verifying role - management");
            VerifyRole_Management(oldApi, true);
        }

        public static void VerifyRole_Management_NoLogAccessDenied(bool oldApi)
        {
            Logger.Trace("Verifying role - management - no log access denied");
            VerifyRole_Management(oldApi, false);
        }

        /// <summary>
        /// Under endpoint security the order is: Basic API credentials; then, for the newer API, a
        /// Windows identity in the admins group that must pass 2FA; then a JWT with a validated
        /// second factor. The first success stores the logged-in user and returns. With oldApi only
        /// header credentials are accepted. A Windows user who fails 2FA can still get in with a
        /// valid JWT.
        /// </summary>
        private static void VerifyRole_Management(bool oldApi, bool logAccessDenied)
        {
            var operationContext = OperationContext.Current;

            if (!CalledUsingWcf(operationContext))
                return;

            if (endpointSecurityEnabled)
            {
                Logger.Trace("Verifying role: MANAGEMENT");

                // Header credentials are audited on every attempt inside this call, whether they
                // are valid or not.
                var apiCredentialsOpt = HasRole_HttpHeaderSecurity(operationContext, Role.MANAGEMENT, oldApi);
                if (apiCredentialsOpt != null)
                {
                    Logger.Trace("Has role - HTTP header security: {0}", apiCredentialsOpt.ApiUsername);
                    WcfContextLoggedInUserExtension.Current.SetUser(CreateLoggedInUserFromCredentials(apiCredentialsOpt));
                    return;
                }

                // Set only by the Windows path below, when the group check passed but
                // VerifyTwoFactorForManagement refused.
                var twoFactorCheckFailedOnExistingJwt = false;

                if (!oldApi)
                {
                    Logger.Trace("Not old API - proceeding to try another authentication mechanisms");

                    #region try Windows security
                    
                    var windowsIdentityOpt = HasRole_WindowsSecurity(operationContext, Role.MANAGEMENT);

                    if (windowsIdentityOpt != null)
                    {
                        Logger.Trace("Windows identity found");

                        // True when web console 2FA is off, when the user has no 2FA, or when the
                        // client IP is whitelisted.
                        if (VerifyTwoFactorForManagement(windowsIdentityOpt.DomainName, windowsIdentityOpt.UserName))
                        {
                            Logger.Trace("Two factor for management verified successfully");
                            
                            WcfContextLoggedInUserExtension.Current.SetUser(
                                new LoggedInUser() 
                                {
                                    Name = windowsIdentityOpt.FullName, 
                                    Id = windowsIdentityOpt.Sid,
                                    Type = LoggedInUserType.DOMAIN_USER
                                });

                            return;
                        }

                        Logger.Trace("Two factor for management not verified");
                        twoFactorCheckFailedOnExistingJwt = true;
                    }

                    #endregion

                    #region try JWT security

                    JWTData jwtData;
                    // Passing true requires the token's second factor to be validated, so a login
                    // still waiting for 2FA is not enough for management calls.
                    if (HasJWTSecurity(operationContext, true, out jwtData))
                    {
                        Logger.Trace("Has JWT security");
                        
                        JsonWebTokens.UpdateJWTIfNecessary(jwtData,
                                                           true,
                                                           jwt => JwtUserStillValid(jwt),
                                                           (jwt, expDateTime) => HandleJWT(jwt, expDateTime),
                                                           jwt => DeleteJWT(jwt),
                                                           (_domain, user, expDateTime) => CreateJWTToUser(_domain, user, expDateTime));

                        WcfContextLoggedInUserExtension.Current.SetUser(
                            new LoggedInUser() 
                            {
                                Name = (jwtData.domain) != null ? string.Format("{0}\\{1}", jwtData.domain, jwtData.user) : jwtData.user, 
                                Id = jwtData.id,
                                Type = (jwtData.domain) != null ? LoggedInUserType.DOMAIN_USER : LoggedInUserType.WEB_CONSOLE_ADMIN
                            });

                        return;
                    }

                    #endregion
                }

                // A Windows user who holds the role but fails 2FA gets a distinct
                // WelvaliaFailed2FA rather than a plain access-denied, so the client can tell the
                // two cases apart.
                if (twoFactorCheckFailedOnExistingJwt)
                {
                    Logger.Warn("Access denied (2fa failed): MANAGEMENT");
                    throw new WelvaliaFailed2FA();
                }

                // The 2FA case above is always logged; only this plain denial can be silenced.
                if (logAccessDenied)
                    Logger.Warn("Access denied (missing role): MANAGEMENT");
                
                throw new WelvaliaNoAccessException();
            }
            else
            {
                #region no endpoint security

                // With security off no credential is required. A valid, fully validated JWT only
                // records who the user is. Without one, the method returns normally and leaves no
                // user set.
                Logger.Trace("EndpointSecurity is disabled, verifying role management in jwt");

                JWTData jwtData;
                if (HasJWTSecurity(operationContext, true, out jwtData))
                {
                    JsonWebTokens.UpdateJWTIfNecessary(jwtData,
                                                       true,
                                                       jwt => JwtUserStillValid(jwt),
                                                       (jwt, expDateTime) => HandleJWT(jwt, expDateTime),
                                                       jwt => DeleteJWT(jwt),
                                                       (_domain, user, expDateTime) => CreateJWTToUser(_domain, user, expDateTime));

                    WcfContextLoggedInUserExtension.Current.SetUser(
                            new LoggedInUser()
                            {
                                Name = jwtData.user,
                                Id = jwtData.id,
                                Type = (jwtData.domain != null) ? LoggedInUserType.DOMAIN_USER : LoggedInUserType.WEB_CONSOLE_ADMIN
                            });
                }

                #endregion
            }
        }

        /// <summary>
        /// Follows the same order as the management check, but without JWTs or 2FA. It accepts
        /// Basic credentials enabled for the auth API, then, for the newer API, a Windows identity
        /// in the services group. With endpoint security off it returns without checking anything
        /// or setting a user.
        /// </summary>
        public static void VerifyRole_Authentication(bool oldApi)
        {
            var operationContext = OperationContext.Current;

            if (!CalledUsingWcf(operationContext))
                return;

            if (endpointSecurityEnabled)
            {
                Logger.Trace("Verifying role: AUTHENTICATION");

                var apiCredentialsOpt = HasRole_HttpHeaderSecurity(operationContext, Role.AUTHENTICATION, oldApi);
                if (apiCredentialsOpt != null)
                {
                    Logger.Trace("Has role - HTTP header security: {0}", apiCredentialsOpt.ApiUsername);

                    WcfContextLoggedInUserExtension.Current.SetUser(CreateLoggedInUserFromCredentials(apiCredentialsOpt));
                    return;
                }

                if (!oldApi)
                {
                    #region try Windows security

                    var windowsIdentityOpt = HasRole_WindowsSecurity(operationContext, Role.AUTHENTICATION);

                    if (windowsIdentityOpt != null)
                    {
                        Logger.Trace("Windows identity found");

                        WcfContextLoggedInUserExtension.Current.SetUser(
                            new LoggedInUser()
                            {
                                Name = windowsIdentityOpt.FullName,
                                Id = windowsIdentityOpt.Sid,
                                Type = LoggedInUserType.DOMAIN_USER
                            });

                        return;
                    }

                    #endregion
                }

                Logger.Warn("Access denied (missing role): AUTHENTICATION");
                throw new WelvaliaNoAccessException();
            }
        }

        #region JWT security

        /// <summary>
        /// Reads the raw request body and returns the text of the first jwtHash element that is a
        /// direct child of the root. For example,
        /// &lt;Req&gt;&lt;jwtHash&gt;abc&lt;/jwtHash&gt;&lt;/Req&gt; yields abc. Without such an
        /// element, an empty string is returned.
        /// </summary>
        private static string GetJWTHashFromRequest(OperationContext operationContext)
        {
            Logger.Trace("Getting JWT hash from request");

            var reqData = WELVALIA.Core.Wcf.WcfRuntime.GetRequestText(operationContext);

            // Only XML message bodies are parsed. Anything else throws WelvaliaWcfInvalidRequest,
            // which HasJWTSecurity rethrows instead of treating it as "no token".
            if (!reqData.StartsWith("<"))
            {
                Logger.Trace("Invalid request data: " + reqData);
                throw new WelvaliaWcfInvalidRequest();
            }

            var xml = XmlUtils.CreateSafeXmlDocument();
            xml.LoadXml(reqData);

            // Only the root's direct children are searched, so a jwtHash nested deeper is ignored.
            // When several are present, only the first counts.
            var jwtHashEntries = xml.SelectNodes("/*/jwtHash");
            Logger.Trace("JWT hash elements found: {0}", jwtHashEntries.Count);

            if (jwtHashEntries.Count > 0)
                return jwtHashEntries.Item(0).InnerText;

            return "";
        }

        /// <summary>
        /// A token counts only if it reads and validates, its HMAC equals the jwtHash sent in the
        /// XML body, and, when tfaValidRequired is true, its second factor is validated. Any
        /// failure returns false, but jwtData still holds whatever ReadJWT produced, so callers
        /// must check the return value first. A non-XML body is rethrown instead, turning the whole
        /// check into an invalid-request error.
        /// </summary>
        private static bool HasJWTSecurity(OperationContext operationContext, bool tfaValidRequired, out JWTData jwtData)
        {
            Logger.Trace("Has JWT security?");
            jwtData = null;

            try
            {
                jwtData = JsonWebTokens.ReadJWT(operationContext);

                if (!JsonWebTokens.ValidateJWT(jwtData))
                {
                    Logger.Trace("JWT not valid");
                    return false;
                }

                // Ties the token to the request body: the body must carry the same HMAC, so the
                // token on its own is not enough.
                if (!GetJWTHashFromRequest(operationContext).Equals(JsonWebTokens.GetJWTHMAC(jwtData)))
                {
                    Logger.Trace("JWT hash from request not valid");
                    return false;
                }

                if (tfaValidRequired && !jwtData.secondFactorValidated)
                {
                    Logger.Trace("Second factor not validated");
                    return false;
                }

                return true;
            }
            catch (WelvaliaWcfInvalidRequest e)
            {
                Logger.Trace(e, "Invalid JWT request");
                throw;
            }
            catch (Exception e)
            {
                Logger.Trace(e, "no valid jwt token found");
                return false;
            }
        }

        #endregion

        #region HTTP header security

        /// <summary>
        /// Returns the consumer settings when Basic credentials are present, match a stored
        /// password and are enabled for the role; otherwise it returns null. Requests without
        /// credentials return null silently. Any request that carries credentials writes an
        /// ApiAuthentication audit event, whether it succeeds or fails.
        /// </summary>
        private static ApiConsumerSettingsInternal HasRole_HttpHeaderSecurity(OperationContext operationContext, Role role, bool oldApi)
        {
            Logger.Trace("Has HTTP header security?");

            var credentialsOpt = TryGetApiCredentials_HttpHeaderSecurity(operationContext);
            if (credentialsOpt == null)
            {
                Logger.Trace("No credentials in headers found");
                return null;
            }

            var settings = ValidateApiCredentials(credentialsOpt.username, credentialsOpt.password, role, oldApi);
            Logger.Trace("Valid: {0}", settings != null);

            #region audit log

            var logUser = credentialsOpt.username;
            var detailToLog = new DetailForAuditLog();

            // The user name and method are added only when the HTTP operation path could be built.
            if (GetCurrentMetodFromHttpOperation_OrNull(operationContext) != null)
            {
                detailToLog.Add("user_name", credentialsOpt.username);
                detailToLog.Add("method", GetCurrentMetodFromHttpOperation_OrNull(operationContext));
            }
            
            AuditLog.AuditEvent(AuditEvent.ApiAuthentication,
                                logUser,
                                settings != null ? EventLogEntryType.SuccessAudit : EventLogEntryType.FailureAudit,
                                null,
                                AuditReason.NoReason,
                                detailToLog.CreateDetail(),
                                null);

            #endregion

            return settings;
        }

        /// <summary>
        /// Joins the endpoint path and the operation name. For example, path /svc/manage/ and
        /// operation GetUsers give /svc/manage/GetUsers, because the trailing slash is trimmed
        /// first. Any missing piece or exception yields null.
        /// </summary>
        private static string GetCurrentMetodFromHttpOperation_OrNull(OperationContext operationContext)
        {
            Logger.Trace("Getting current method from HTTP operation");

            try
            {
                var endpointAddress = operationContext.EndpointDispatcher.EndpointAddress.Uri.PathAndQuery.ToString();

                if (string.IsNullOrEmpty(endpointAddress))
                {
                    Logger.Trace("Unable to get endpoint address");
                    return null;
                }

                var method = operationContext.IncomingMessageProperties["HttpOperationName"].ToString();

                if (string.IsNullOrEmpty(method))
                {
                    Logger.Trace("Unable to get method name");
                    return null;
                }

                return endpointAddress.TrimEnd(new char[] { '/' }) + "/" + method;
            }
            catch (Exception e)
            {
                Logger.Trace(e, "Unable to get current method from HTTP operation");
                return null;
            }
        }

        /// <summary>
        /// Plain holder for the decoded Basic username and password pair.
        /// </summary>
        private class Credentials
        {
            public string username;
            public string password;
        }

        /// <summary>
        /// Parses an HTTP Basic Authorization header into a username and password, or returns null
        /// for anything unusable. Invalid base64 is also turned into null, because the outer catch
        /// absorbs it. It never throws.
        /// </summary>
        private static Credentials TryGetApiCredentials_HttpHeaderSecurity(OperationContext operationContext)
        {
            Logger.Trace("Trying to get API credentials from HTTP header");

            try
            {
                if (operationContext == null)
                {
                    Logger.Trace("No operation context");
                    return null;
                }

                HttpRequestMessageProperty httpRequest = null;

                try
                {
                    // The property read is guarded separately, so a failure there is logged and
                    // treated like a non-HTTP request.
                    if (operationContext.IncomingMessageProperties.ContainsKey("httpRequest"))
                    {
                        httpRequest = operationContext.IncomingMessageProperties["httpRequest"] as HttpRequestMessageProperty;
                    }
                }
                catch (Exception ex)
                {
                    Logger.Trace(ex, "Unable to get HTTP request message");
                }

                if (httpRequest == null)
                {
                    Logger.Trace("Not a HTTP request message");
                    return null;
                }

                string authHeaderValue = httpRequest.Headers["Authorization"];

                // If the Authorization header is not supplied.
                if (string.IsNullOrEmpty(authHeaderValue))
                {
                    Logger.Trace("Missing auth header.");
                    return null;
                }

                // Remove the word "Basic " from the value.
                if (!authHeaderValue.Contains("Basic "))
                {
                    // Couldn't cut out "Basic " therefore invalid value.
                    Logger.Trace("Auth header value not in correct format.");
                    return null;
                }

                // Removes the first occurrence of the scheme word wherever it appears; because
                // Contains is used, it need not be at the start of the header.
                string encodedCred = authHeaderValue.Remove(authHeaderValue.IndexOf("Basic "), "Basic ".Length);

                // If the username and/or password are not supplied in the Authorization header. example [Authorization: Basic ]
                if (string.IsNullOrEmpty(encodedCred))
                {
                    Logger.Trace("No credentials entered in auth header.");
                    return null;
                }

                byte[] base64 = Convert.FromBase64String(encodedCred);
                string decodedCred = System.Text.Encoding.UTF8.GetString(base64);
                // Splits on every colon. Decoded text user1:pw gives two parts and is accepted.
                // Text user1:p:w gives three parts and is rejected below, as is text with no
                // colon, which gives one part.
                var responseSplitted = decodedCred.Split(new char[] { ':' });

                if (responseSplitted.Length != 2)
                {
                    Logger.Trace("Auth header value not in correct format.");
                    return null;
                }

                return new Credentials()
                {
                    username = responseSplitted[0],
                    password = responseSplitted[1]
                };
            }
            catch (Exception e)
            {
                Logger.Trace(e, "no valid header authentication found");
                return null;
            }
        }

        /// <summary>
        /// Looks up the consumer by username, passing true as the second argument for the newer
        /// API. It then checks the password and the enable flag for the requested role. Any failed
        /// step returns null. A role outside the two known values is logged as an error and
        /// rejected.
        /// </summary>
        private static ApiConsumerSettingsInternal ValidateApiCredentials(string username, string password, Role role, bool oldApi)
        {
            Logger.Trace("Validating API credentials: {0}", username);
                        
            var apiAccess = new ApiSettingsAccess(_settingsProvider);
            var settings = apiAccess.GetCustomerAndComponentCredentialsByUsername(username, !oldApi);

            if (settings == null)
                return null;

            if (!AuthenticateApiConsumer(settings, password))
                return null;

            if (role == Role.MANAGEMENT)
            {
                if (!settings.EnabledForManagementApi)
                    return null;
            }
            else
            {
                if (role == Role.AUTHENTICATION)
                {
                    if (!settings.EnabledForAuthApi)
                        return null;
                }
                else
                {
                    Logger.Error("Unhandled role for Header security: {0}", role);
                    return null;
                }
            }

            return settings;
        }

        /// <summary>
        /// Checks a web console admin's username and password. A missing account, whether signalled
        /// by a not-found exception or by null, returns false, and so does a wrong password. The
        /// delay runs first in every case.
        /// </summary>
        public static bool ValidateWebAdminCredentials(string username, string password)
        {
            // Sleep to prevent bruteforce attempts to login to started web console
            Thread.Sleep(250);

            Logger.Trace("Validating web admin credentials");

            var apiAccess = new ApiSettingsAccess(_settingsProvider);
            ApiConsumerSettingsInternal settings = null;            
            try
            {
                settings = apiAccess.GetWebAdminCredentialsByUsername(username);
            }
            catch (WelvaliaItemNotFoundException)
            {
                return false;
            }

            if (settings == null)
                return false;

            if (!AuthenticateApiConsumer(settings, password))
                return false;

            return true;
        }

        /// <summary>
        /// The stored ApiPassword must have been produced by the same HashDataWithoutSalt call on
        /// this combined string; the check is plain string equality.
        /// </summary>
        private static bool AuthenticateApiConsumer(ApiConsumerSettingsInternal consumerSettings, string password)
        {
            // The stored hash covers the password, the literal ".ALRILIX." and the account's salt. For
            // example, password "pw" with salt "ab" is hashed as "pw.ALRILIX.ab".
            return CryptoHelper.HashDataWithoutSalt(password + ".ALRILIX." + consumerSettings.ApiPasswordSalt) == consumerSettings.ApiPassword;
        }

        #endregion

        #region Windows security

        /// <summary>
        /// Works only in Active Directory integration mode. Otherwise, or when the role string
        /// can't be built, it returns null, which callers treat as having no Windows identity.
        /// </summary>
        private static WindowsIdentityInfo HasRole_WindowsSecurity(OperationContext operationContext, Role role)
        {
            Logger.Trace("Has Windows security?");

            if (_integrationMode != IntegrationMode.ActiveDirectory)
            {
                Logger.Trace("Not in AD mode");
                return null;
            }

            var roleName = GetRoleString(role);
            if (roleName == null)
            {
                Logger.Debug("Unhandled role for Windows security: {0}", role);
                return null;
            }

            return WindowsSecurityRoleCheck.HasRole_WindowsSecurity(_domainHelper, operationContext, roleName);
        }

        /// <summary>
        /// Needs a reachable domain. Any exception from the domain lookup returns null, which
        /// disables Windows role checks; JwtUserStillValid then passes null as the group.
        /// </summary>
        private static string GetRoleString(Role role)
        {
            Logger.Trace("Getting role string for: {0}", role);

            // get domain
            string domainName = null;
            try
            {
                domainName = _domainHelper.GetDomain(null).Name;
                Logger.Trace("Domain name: {0}", domainName);
            }
            catch
            {
                Logger.Trace("Domain name not retrieved");
                return null;
            }

            // check group membership
            string roleString = null;

            // Roles map to the groups "DOMAIN\ALRILIX Admins" and "DOMAIN\AlrilixServices". A role not
            // listed here yields null.
            if (role == Role.MANAGEMENT)
                roleString = domainName + "\\ALRILIX Admins";

            if (role == Role.AUTHENTICATION)
                roleString = domainName + "\\AlrilixServices";

            Logger.Trace("Role string: {0}", roleString);

            return roleString;
        }

        /// <summary>
        /// Returns the SID used in settings keys. With security off, the caller name supplied by
        /// the client becomes an imitation SID, and null becomes "&lt;null&gt;". With security on,
        /// the name is ignored and the SID comes from the user stored by a Verify method, so one
        /// must have run earlier in this WCF call. An unknown user or a missing Id throws.
        /// </summary>
        private static string GetCallerSid(string callerName)
        {
            if (!endpointSecurityEnabled)
            {
                if (callerName == null) callerName = "<null>";
                return ConversionImitation_NameToSid(callerName);
            }

            Logger.Trace("Getting caller SID: {0}", callerName);

            var user = GetLoggedInUser();

            if (user.Type == LoggedInUserType.UNKNOWN)
            {
                Logger.Trace("Unknown logged in user");
                throw new Exception("Unknown logged in user");
            }

            var sid = user.Id;

            if (sid == null)
            {
                Logger.Trace("SID is null");
                throw new Exception("SID is null");
            }

            Logger.Trace("Caller sid (from WCF): {0}", sid);

            return sid;
        }

        /// <summary>
        /// Pairs a computer's SID with the name the directory reports for it.
        /// </summary>
        public struct SidAndName
        {
            public string Sid;
            public string Name;
        }

        /// <summary>
        /// With security on, the computer must exist in the directory. Its SID is upper-cased so it
        /// can compare equal to the caller SID in ResolveAuthenticationCaller. The directory's
        /// spelling of the name replaces the given one. With security off, both values are imitated
        /// from the given name.
        /// </summary>
        private static SidAndName VerifyComputerExistsAndGetItsSidAndName(string machineName)
        {
            if (!endpointSecurityEnabled)
            {
                if (machineName == null) machineName = "<null>";
                return new SidAndName()
                {
                    Sid = ConversionImitation_NameToSid(machineName),
                    Name = machineName
                };
            }

            Logger.Trace("Verifying computer: {0}", machineName);

            var computerAccount = new AlrilixAdComputerAccount(_domainHelper, DomainHelper.NormalizeComputerName(machineName));

            using (var principalContext = _domainHelper.GetPrincipalContext(null, null))
            using (var principal = computerAccount.GetPrincipal(principalContext))
            {
                var sid = principal.Sid;
                var fixedMachineName = principal.Name;

                Logger.Trace("Found SID {0} for machine name {1}", sid, machineName);

                return new SidAndName()
                {
                    Sid = sid.ToString().ToUpperInvariant(),
                    Name = fixedMachineName
                };
            }
        }

        /// <summary>
        /// Returns a readable account name for a caller SID that did not match the computer. It
        /// first tries a user account, preferring the DOMAIN\name translation and falling back to
        /// the principal name. It then tries a managed service account whose SAM name must end in
        /// $. If both fail, the exception from the second lookup propagates. With security off, the
        /// imitation is reversed instead.
        /// </summary>
        private static string VerifyItIsNotComputerAndGetName(string sid)
        {
            if (!endpointSecurityEnabled)
            {
                return ConversionImitation_SidToName(sid);
            }

            Logger.Trace("Verifying not computer: {0}", sid);

            #region try user account

            // Any exception here, including the SID not belonging to a user, moves on to the
            // managed service account lookup.
            try
            {
                var userAccount = new AlrilixAdUserAccount(_domainHelper, new SecurityIdentifier(sid));
                using (var principalContext = _domainHelper.GetPrincipalContext(null, null))
                using (var principal = userAccount.GetPrincipal(principalContext))
                {
                    string name = null;
                    
                    try
                    {
                        name = principal.Sid.Translate(typeof (NTAccount)).ToString();
                    }
                    catch (Exception e)
                    {
                        Logger.Trace(e, "Error while trying to get NTAccount name");
                    }

                    if (string.IsNullOrWhiteSpace(name))
                        name = principal.Name;

                    Logger.Trace("Found user name {0} for SID {1}", name, sid);
                    return name;
                }
            }
            catch (Exception e)
            {
                Logger.Trace(e, "It is not user, trying managed service account: " + sid + ".");
            }

            #endregion

            #region try managed service account

            var managedServiceAccount = new AlrilixManagedServiceAccount(_domainHelper, new SecurityIdentifier(sid));
            using (var principalContext = _domainHelper.GetPrincipalContext(null, null))
            using (var principal = managedServiceAccount.GetPrincipal(principalContext))
            {
                var samAccountName = principal.SamAccountName;

                // A SAM account name that does not end in $ is rejected with an exception rather
                // than returned.
                if (!samAccountName.EndsWith("$"))
                {
                    Logger.Trace("Invalid managed service account SAM account name {0} found for {1}", samAccountName, sid);
                    throw new Exception("Invalid managed service account SAM account name");
                }

                var name = principal.Name;
                Logger.Trace("Found managed service account name {0} for SID {1}", name, sid);
                return name;
            }

            #endregion
        }

        #endregion

        /// <summary>
        /// A null context means the method was called outside a WCF operation; callers then skip
        /// their checks.
        /// </summary>
        static bool CalledUsingWcf(OperationContext operationContext)
        {
            if (operationContext == null)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Imitation used when endpoint security is off. A name written as SID:x yields x. Any
        /// other name is prefixed with ?, so pc1 becomes ?pc1.
        /// </summary>
        private static string ConversionImitation_NameToSid(string name)
        {
            if (name.StartsWith("SID:"))
                return name.Substring("SID:".Length);

            return "?" + name;
        }

        /// <summary>
        /// Inverse of ConversionImitation_NameToSid. ?pc1 gives pc1, and any other value x gives
        /// SID:x, so a round trip returns the original name.
        /// </summary>
        private static string ConversionImitation_SidToName(string sid)
        {
            if (sid.StartsWith("?"))
                return sid.Substring("?".Length);

            return "SID:" + sid;
        }

        /// <summary>
        /// Result of resolving who is authenticating and from which machine.
        /// </summary>
        internal class ResolvedCaller
        {
            /// <summary>
            /// Key for per-caller settings: API?&lt;user&gt; for API credentials, and
            /// SID?&lt;caller SID&gt;@&lt;machine SID&gt; for domain callers.
            /// </summary>
            public string SettingsKey;
            public string MachineName_NameOnly;
            public MachineName MachineName_Complete;
            /// <summary>
            /// True only when the caller SID equals the machine SID, meaning the computer account
            /// itself is calling.
            /// </summary>
            public bool MachineNameTrusted;
        }

        /// <summary>
        /// Chooses a path by the user stored for this WCF call. API or component credentials give
        /// an API? key and an untrusted machine name. A domain user, or any caller while security
        /// is off, gives a SID-based key checked against the directory. Any other case, such as a
        /// web console admin with security on, throws.
        /// </summary>
        internal static ResolvedCaller ResolveAuthenticationCaller(string callerName, string machineName, bool withAuthorizedComputerRenaming, bool optional)
        {
            Logger.Trace("Resolving caller: {0}, {1}", callerName, machineName);

            var retVal = new ResolvedCaller();

            var user = GetLoggedInUser();

            if (user.Type == LoggedInUserType.API_CREDENTIALS ||
                user.Type == LoggedInUserType.COMPONENT_CREDENTIALS)
            {
                #region resolve caller using API credentials

                Logger.Trace("Resolving caller using API credentials");

                var apiSettingsAccess = new ApiSettingsAccess(_settingsProvider);
                var credentials = user.ConsumerSettings;

                string fixedMachineName;

                if (credentials.Type == CredentialsType.ComponentCredentials)
                {
                    Logger.Trace("Component credentials");

                    // With renaming allowed, a supplied machine name renames the stored component
                    // credentials, and the renamed record is used from here on. The record's Name
                    // becomes the machine name, so the client's name only matters through
                    // renaming.
                    if (withAuthorizedComputerRenaming && machineName != null)
                    {
                        Logger.Trace("Renaming, provided name: {0}, orig name: {1}", machineName, credentials.Name);
                        credentials = apiSettingsAccess.RenameComponentCredentials_CoreInternalOnly(credentials, machineName);
                    }
                    
                    fixedMachineName = credentials.Name;
                }
                else
                {
                    Logger.Trace("Not component credentials");

                    // The client's machine name is used as given, and it may be null.
                    fixedMachineName = machineName;
                }

                retVal.MachineName_NameOnly = fixedMachineName;
                retVal.SettingsKey = "API?" + user.Name;
                retVal.MachineNameTrusted = false;
                retVal.MachineName_Complete = new MachineName();
                retVal.MachineName_Complete.Name = fixedMachineName;

                // Description priority: the invitation name first, then the core computer flag,
                // then plain API use labelled with the credentials name.
                if (credentials.InvitationName != null)
                {
                    retVal.MachineName_Complete.DescriptionType = MachineNameDescriptionType.INVITED_BY;
                    retVal.MachineName_Complete.DescriptionName = credentials.InvitationName;
                }
                else
                {
                    if (credentials.CoreComputer)
                    {
                        retVal.MachineName_Complete.DescriptionType = MachineNameDescriptionType.AUTHENTICATION_SERVER_COMPUTER;
                    }
                    else
                    {
                        retVal.MachineName_Complete.DescriptionType = MachineNameDescriptionType.USING_API;
                        retVal.MachineName_Complete.DescriptionName = credentials.Name;
                    }
                }                

                #endregion
            }
            else if (!endpointSecurityEnabled || user.Type == LoggedInUserType.DOMAIN_USER)
            {
                #region resolve caller using SIDs

                // Only this path applies optional; callers using API credentials never get null.
                if (optional && machineName == null)
                {
                    Logger.Trace("Caller params not provided, returning null");
                    return null;
                }

                Logger.Trace("Resolving caller using SIDs");

                var callerSid = GetCallerSid(callerName);
                Logger.Trace("Caller SID: {0}", callerSid);

                var machineSidAndName = VerifyComputerExistsAndGetItsSidAndName(machineName);
                Logger.Trace("Machine SID {0} and name {1} retrieved for machineName {2}", machineSidAndName.Sid, machineSidAndName.Name, machineName);

                // A machine name that starts with any settings key prefix, compared
                // case-insensitively, is refused with an exception.
                if (WELVALIAConstants.AllSettingsKeyPrefixes.Any(prefix => machineSidAndName.Name.ToUpperInvariant().StartsWith(prefix.ToUpperInvariant())))
                {
                    Logger.Error("Unexpected machine name: {0}", machineSidAndName.Name);
                    throw new Exception("Unexpected machine name");
                }

                retVal.MachineName_NameOnly = machineSidAndName.Name;
                // For example, caller SID S-1-5-21-9 on machine SID S-1-5-21-7 gives
                // SID?S-1-5-21-9@S-1-5-21-7. With security off, caller pc1 on machine pc1 gives
                // ?pc1 for both, so the key is SID??pc1@?pc1 and the name counts as trusted.
                retVal.SettingsKey = "SID?" + callerSid + "@" + machineSidAndName.Sid;
                Logger.Trace("sidSettingsKey: {0}", retVal.SettingsKey);
                retVal.MachineNameTrusted = callerSid == machineSidAndName.Sid;
                retVal.MachineName_Complete = new MachineName();
                retVal.MachineName_Complete.Name = machineSidAndName.Name;

                if (retVal.MachineNameTrusted)
                {
                    retVal.MachineName_Complete.DescriptionType = MachineNameDescriptionType.NONE;
                    Logger.Trace("Machine SID trusted, using simple machine name: {0}", retVal.MachineName_Complete.CreateText());
                }
                else
                {
                    retVal.MachineName_Complete.DescriptionType = MachineNameDescriptionType.RUNNING_AS;
                    // When another account calls for the machine, that account's name is shown as
                    // RUNNING_AS.
                    retVal.MachineName_Complete.DescriptionName = VerifyItIsNotComputerAndGetName(callerSid);
                    Logger.Trace("Machine SID not trusted, using machine name with user name (which is trusted): {0}", retVal.MachineName_Complete.CreateText());
                }

                #endregion
            }
            else
            {
                throw new Exception("Unable to resolve authentication caller");
            }

            Logger.Trace("resolved caller: settings key={0}, machine name={1}, machine name with description={2}, trusted={3}",
                         retVal.SettingsKey,
                         retVal.MachineName_NameOnly,
                         retVal.MachineName_Complete.CreateText(), retVal.MachineNameTrusted);

            return retVal;
        }

        /// <summary>
        /// Returns the user stored by a Verify method for this WCF call. Outside WCF, or when none
        /// was stored, it returns a new empty LoggedInUser, so it never returns null.
        /// </summary>
        internal static LoggedInUser GetLoggedInUser()
        {
            var operationContext = OperationContext.Current;

            if (!CalledUsingWcf(operationContext))
                return new LoggedInUser();

            Logger.Trace("Getting logged in user");
                       
            var user = WcfContextLoggedInUserExtension.Current.GetUser();

            if (user != null)
            {
                Logger.Trace("Logged in user: {0}", user.Name);
                return user;
            }

            Logger.Trace("No logged in user");
            return new LoggedInUser();
        }

        /// <summary>
        /// Returns the remote address of the current WCF caller. It returns null when there is no
        /// context, no message properties, no remote endpoint property, a property of another type,
        /// or a null or empty address.
        /// </summary>
        public static string GetWcfClientIp()
        {
            Logger.Trace("Getting WCF client IP");

            var operationContext = OperationContext.Current;

            if (operationContext == null)
            {
                Logger.Trace("Context does not exist");
                return null;
            }

            var incomingMessageProperties = operationContext.IncomingMessageProperties;

            if (incomingMessageProperties == null)
            {
                Logger.Trace("IncomingMessageProperties does not exist");
                return null;
            }

            var endpointProperty = incomingMessageProperties[RemoteEndpointMessageProperty.Name];

            if (endpointProperty == null)
            {
                Logger.Trace("RemoteEndpointMessageProperty does not exist");
                return null;
            }

            var remoteEndpointMessageProperty = endpointProperty as RemoteEndpointMessageProperty;

            if (remoteEndpointMessageProperty == null)
            {
                Logger.Trace("RemoteEndpointMessageProperty does not have a valid type");
                return null;
            }

            var ip = remoteEndpointMessageProperty.Address;

            if (ip == null)
            {
                Logger.Trace("IP is null");
                return null;
            }

            if (ip == "")
            {
                Logger.Trace("IP is empty");
                return null;
            }

            Logger.Trace("WCF client IP: {0}", ip);

            return ip;
        }

        /// <summary>
        /// Allows management access for a Windows user unless all three conditions hold: the web
        /// console component's Enabled setting is on, the user has 2FA in their AD domain realm,
        /// and the client IP is not whitelisted for the web console.
        /// </summary>
        private static bool VerifyTwoFactorForManagement(string domainName, string userName)
        {
            Logger.Trace("Verifying two factor for management: {0}, {1}", domainName, userName);

            // (the Management client is considered to be the Web console component)
            var webComponentSettings = _componentSettingsService.RegisterInternalComponent("webconsole", "alrilixWebConsole", "ALRILIX Server", false);            
            var twoFaDisabled = !webComponentSettings.Settings.Enabled.Value;
            if (twoFaDisabled)
            {
                Logger.Trace("2FA disabled");
                return true;
            }

            if (!_userAuthenticationService.HasTwoFactorEnabledInternal(StandardRealms.CreateRealmForAdDomain(domainName), userName))
            {
                Logger.Trace("Non-2FA user");
                return true;
            }

            string wcfClientIp = WcfSecurityChecks.GetWcfClientIp();
            if (_whitelistFilter.IsInWhitelist(wcfClientIp, "webconsole"))
            {
                Logger.Trace("Whitelisted");
                return true;
            }

            Logger.Info("Denying access because 2FA is enabled for Web Console (which applies also to Management Tools) and the user {0} ({1}) has 2FA enabled. How to avoid this problem: use Web Console to login with 2FA, enable Web Console whitelisting for this computer (which applies to Management Tools, too) or use another user (user without 2FA) to access Management Tools.",
                        userName, domainName);
            return false;
        }

        /// <summary>
        /// Callback used during token refresh. Web admin tokens, which have no domain, stay valid
        /// while the account exists and is enabled for the management API. A deleted account
        /// returns false.
        /// </summary>
        private static bool JwtUserStillValid(JWTData jwtData)
        {
            Logger.Trace("Checking if JWT user is still valid: {0}", jwtData.user);
            Logger.Trace(() => jwtData.CreateLogString());

            if (jwtData.domain != null)
            {
                Logger.Trace("Is domain user: {0}", jwtData.domain);
                string userWithDomain = string.Format("{0}\\{1}", jwtData.domain, jwtData.user);
                Logger.Trace("Full user name: {0}", userWithDomain);
                // A domain JWT stays valid only while the user is still in the domain's "ALRILIX
                // Admins" group. Leaving the group revokes existing tokens at their next check.
                var result = _domainHelper.VerifyGroupMembership(userWithDomain, GetRoleString(Role.MANAGEMENT));
                Logger.Trace("Is member of management group: {0}", result);
                return result;
            }

            Logger.Trace("Is API user");
            bool isFullMemberOfApi = false;
            try
            {
                isFullMemberOfApi = new ApiSettingsAccess(_settingsProvider).GetWebAdminCredentialsByUsername(jwtData.user).EnabledForManagementApi;
            }
            catch (WelvaliaItemNotFoundException)
            {
                Logger.Trace("User {0} does not exist", jwtData.user);
            }
            Logger.Trace("Is API user with management: {0}", isFullMemberOfApi);
            return isFullMemberOfApi;
        }

        /// <summary>
        /// Loads the token's user under the per-user lock and lets the user record handle the token
        /// with its expiry. It saves the user and returns the id the record produced. A missing
        /// user throws WelvaliaUserNotFoundException.
        /// </summary>
        private static string HandleJWT(JWTData jwtData, DateTime expDateTime)
        {
            Logger.Trace("Handling JWT");
            Logger.Trace(() => jwtData.CreateLogString());
            
            // Tokens with a domain belong to that AD domain's realm, others to the web console
            // realm. The three methods below repeat the same rule.
            var realm = jwtData.domain != null ?
                        StandardRealms.CreateRealmForAdDomain(jwtData.domain) :
                        StandardRealms.CreateRealmForWebConsole;

            var realmKey = RealmUtils.ExtractRealmKey(realm);
            Logger.Trace("Realm key: {0}", realmKey);

            string id = null;

            var logInfo = LogStrings.UserAndRealm(jwtData.user, realm);

            // Load, change and save all happen inside one lock on user name and realm key, so two
            // locked token updates for the same user are not interleaved.
            using (ObjectsLocking.LockUser(jwtData.user, realmKey))
            {
                var userOpt = _userStorage.GetUser(realmKey, jwtData.user);
                if (!userOpt.HasValue)
                {
                    Logger.Debug("User '{0}' not found.", logInfo);
                    throw WelvaliaUserNotFoundException.Construct(logInfo);
                }
                var user = userOpt.Value;
                
                id = user.HandleJwtUser(jwtData, expDateTime);

                _userStorage.SaveUser(user, false);
            }

            return id;
        }

        /// <summary>
        /// Removes only this token's id, found by its guid; the user's other token ids remain.
        /// </summary>
        private static void DeleteJWT(JWTData jwtData)
        {
            Logger.Trace("Deleting JWT");
            Logger.Trace(() => jwtData.CreateLogString());

            var realm = jwtData.domain != null ?
                        StandardRealms.CreateRealmForAdDomain(jwtData.domain) :
                        StandardRealms.CreateRealmForWebConsole;

            var realmKey = RealmUtils.ExtractRealmKey(realm);
            Logger.Trace("Realm key: {0}", realmKey);

            var logInfo = LogStrings.UserAndRealm(jwtData.user, realm);

            using (ObjectsLocking.LockUser(jwtData.user, realmKey))
            {
                var userOpt = _userStorage.GetUser(realmKey, jwtData.user);
                if (!userOpt.HasValue)
                {
                    Logger.Debug("User '{0}' not found.", logInfo);
                    throw WelvaliaUserNotFoundException.Construct(logInfo);
                }
                var user = userOpt.Value;

                user.DeleteJwtToUser(jwtData.guid);

                _userStorage.SaveUser(user, false);
            }
        }

        /// <summary>
        /// Removes every token id of the user; JWTLogout uses this.
        /// </summary>
        private static void DeleteAllJWTs(JWTData jwtData)
        {
            Logger.Trace("Deleting all JWTs");
            Logger.Trace(() => jwtData.CreateLogString());
            
            var realm = jwtData.domain != null ?
                        StandardRealms.CreateRealmForAdDomain(jwtData.domain) :
                        StandardRealms.CreateRealmForWebConsole;

            var realmKey = RealmUtils.ExtractRealmKey(realm);
            Logger.Trace("Realm key: {0}", realmKey);

            var logInfo = LogStrings.UserAndRealm(jwtData.user, realm);

            using (ObjectsLocking.LockUser(jwtData.user, realmKey))
            {
                var userOpt = _userStorage.GetUser(realmKey, jwtData.user);
                if (!userOpt.HasValue)
                {
                    Logger.Debug("User '{0}' not found.", logInfo);
                    throw WelvaliaUserNotFoundException.Construct(logInfo);
                }
                var user = userOpt.Value;

                user.DeleteAllJwtsToUser();

                _userStorage.SaveUser(user, false);
            }
        }

        /// <summary>
        /// Creation callback: generates a new id with the given expiry, stores it on the user and
        /// returns it. It takes domain and user separately because no token exists yet. The user
        /// must already exist in storage, or WelvaliaUserNotFoundException is thrown.
        /// </summary>
        private static string CreateJWTToUser(string domain, string userName, DateTime expDateTime)
        {
            Logger.Trace("Creating JWT for: {0}, {1}", domain, userName);

            var realm = domain != null ?
                        StandardRealms.CreateRealmForAdDomain(domain) :
                        StandardRealms.CreateRealmForWebConsole;

            var realmKey = RealmUtils.ExtractRealmKey(realm);
            Logger.Trace("Realm key: {0}", realmKey);

            string id = null;
            var logInfo = LogStrings.UserAndRealm(userName, realm);

            using (ObjectsLocking.LockUser(userName, realmKey))
            {
                var userOpt = _userStorage.GetUser(realmKey, userName);
                if (!userOpt.HasValue)
                {
                    Logger.Debug("User '{0}' not found.", logInfo);
                    throw WelvaliaUserNotFoundException.Construct(logInfo);
                }

                var user = userOpt.Value;

                id = user.GenerateNewJwtIdToUser(expDateTime);

                _userStorage.SaveUser(user, false);
            }

            return id;
        }

        #region common

        /// <summary>
        /// Turns validated consumer settings into the stored user. Customer credentials become
        /// API_CREDENTIALS, described by the settings name. Component credentials become
        /// COMPONENT_CREDENTIALS, described like pc1 (invited by admin1) or pc1 (Authentication
        /// Server computer). Any other type throws.
        /// </summary>
        private static LoggedInUser CreateLoggedInUserFromCredentials(ApiConsumerSettingsInternal credentials)
        {
            if (credentials.Type == CredentialsType.CustomerCredentials)
            {
                return new LoggedInUser() 
                {
                    Name = credentials.ApiUsername,
                    Type = LoggedInUserType.API_CREDENTIALS,
                    Description = credentials.Name,
                    ConsumerSettings = credentials
                };
            }

            if (credentials.Type == CredentialsType.ComponentCredentials)
            {
                return new LoggedInUser()
                {
                    Name = credentials.ApiUsername,
                    Type = LoggedInUserType.COMPONENT_CREDENTIALS,
                    Description = string.Format("{0} ({1})", 
                        credentials.Name, 
                        credentials.InvitationName != null ? "invited by " + credentials.InvitationName : "Authentication Server computer"),
                    ConsumerSettings = credentials
                };
            }

            throw new Exception("Unhandled credentials type: " + credentials.Type);
        }

        #endregion
    }    
}
