/*
 * Serves the public and web-console entry points of the service. Discovery and invitation calls
 * validate their parameters and pass straight to injected services. Web-console login takes two
 * steps through WcfSecurityChecks. WebConsoleLogin checks the password and asks for a token that
 * awaits the second factor. HandleWebLoginScreenRequest requires the second-factor check, then
 * runs the login screen handler and round-trips its session data as JSON. Page and report
 * downloads return streams that are disposed, along with temporary report files, only when WCF
 * signals that the operation has completed.
 */
using WELVALIA.Core.Api.Helpers;
using WELVALIA.Core.Services;
using WELVALIA.Core.Services.Security;
using WELVALIA.Core.Statistics;
using WELVALIA.Core.Storage;
using WELVALIA.Services.Interfaces;
using WELVALIA.Services.Interfaces.Api;
using WELVALIA.Services.Interfaces.ApiDTOs;
using WELVALIA.Services.Interfaces.DTOs;
using WELVALIA.Services.Interfaces.Exceptions;
using WELVALIA.Services.Interfaces.Extensions;
using WELVALIA.Services.Interfaces.Services;
using WELVALIA.Services.Interfaces.WebGUI;
using WELVALIA.Utilities;
using WELVALIA.Utilities.Realms;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.DirectoryServices;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.ServiceModel;
using System.ServiceModel.Web;

namespace WELVALIA.Core.Api
{
    using WELVALIA.ExternalComponentCommon.TFA;
    using WELVALIA.ExternalComponentCommon.WebLoginScreen;
    using WELVALIA.ExternalComponentCommon;

    using NLog = global::NLog;
    using WELVALIA.Core.Reporting;

    [WelvaliaExceptionErrorHandlingBehavior]
    public class ApiService_Public : RetryableService, IApiService_Public
    {
        private readonly IComponentSettingsService componentSettingsService;
        private readonly IStorageProvider storageProvider;
        private readonly IDiscoveryService discoveryService;
        private readonly IStatisticsService statisticsService;
        private readonly IUserAuthenticationService userAuthenticationService;
        private readonly IInvitationService invitationService;
        private readonly IWebGUIService webGuiService;
        private readonly SwaggerWrapper swaggerWrapper;
        private readonly IReportEvents reportEvents;
        private readonly global::WELVALIA.Services.Interfaces.Services.ISystemManagementService systemManagementService;
        private readonly ICounters counters;
        /// <summary>
        /// Static, so it is shared by every instance. SetWebConsoleAddress writes it and
        /// GetWebConsoleUrl reads it; it stays null until it is set.
        /// </summary>
        private static string WebConsoleAddress;
        private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();

        public ApiService_Public(
              IComponentSettingsService componentSettingsService
            , IStorageProvider storageProvider
            , IDiscoveryService discoveryService
            , IStatisticsService statisticsService
            , IUserAuthenticationService userAuthenticationService
            , IInvitationService invitationService
            , IWebGUIService webGuiService
            , IReportEvents reportEvents
            , global::WELVALIA.Services.Interfaces.Services.ISystemManagementService systemManagementService
            , ICounters counters
            )
        {
            this.componentSettingsService = componentSettingsService;
            this.storageProvider = storageProvider;
            this.discoveryService = discoveryService;
            this.statisticsService = statisticsService;
            this.userAuthenticationService = userAuthenticationService;
            this.invitationService = invitationService;
            this.webGuiService = webGuiService;
            this.reportEvents = reportEvents;
            this.systemManagementService = systemManagementService;
            // Created per service instance, so its lazy Swagger setup and cached swagger.json
            // belong to this instance rather than being shared.
            swaggerWrapper = new SwaggerWrapper();
            this.counters = counters;
        }

        public static void SetWebConsoleAddress(string webConsoleAddress)
        {
            WebConsoleAddress = webConsoleAddress;
        }

        #region Public ALRILIX functions

        public ServiceDiscoveryInfo Discover(string componentType, string clientComponentVersion, int? clientComponentCompatibility)
        {
            // The first argument is always null here; the caller supplies only the component type
            // and client version details.
            return discoveryService.Discover(null, componentType, clientComponentVersion, clientComponentCompatibility);
        }

        public bool InvitationValid(string invitation)
        {
            // Reduces InvitationValid2's result to its Valid flag, so both methods apply the same
            // parameter validation and lookup.
            return InvitationValid2(invitation).Valid;
        }

        public InvitationValidResponse InvitationValid2(string invitation)
        {
            ApiParamsValidator.CheckNotNullAndNotEmpty(invitation, "invitation");

            return invitationService.InvitationValid(invitation);
        }

        public AuthenticationServerAccess VerifyInvitation(string code, string machineName)
        {
            ApiParamsValidator.CheckNotNullAndNotEmpty(code, "code");
            ApiParamsValidator.CheckNotNullAndNotEmpty(machineName, "machineName");

            return invitationService.VerifyInvitation(code, machineName);
        }

        #endregion

        #region Public WebConsole functions

        public void WebConsoleLogin(string username, string password)
        {
            WebUser webUser;

            // Any failure, not only a wrong password, ends the call normally with status 401 and
            // no token. The caller learns of the failure only from the status code.
            try
            {
                webUser = WcfSecurityChecks.VerifyWebAdmin_InitialLogin(username, password);
            }
            catch (Exception)
            {
                WebOperationContext context = WebOperationContext.Current;
                if (context != null) //Will be null during unit testing
                {
                    context.OutgoingResponse.StatusCode = HttpStatusCode.Unauthorized;
                }

                return;
            }

            // Reached only after the password check succeeds. This is step one of the login;
            // VerifyWebAdmin_2FACheck in HandleWebLoginScreenRequest is step two.
            WcfSecurityChecks.Create2FARequestWebAdminToken(webUser.userName, webUser.domainName, webUser.id);

            counters.Increment("webconsole");
            // The counter is already incremented and the token created, so a statistics failure is
            // only logged and does not turn a good login into an error.
            try
            {
                webGuiService.AddBrowserToStatistics();
            }
            catch (Exception e)
            {
                Logger.Warn(e, "Unable to add browser to statistics");
            }
        }

        public WebLoginScreenResponse HandleWebLoginScreenRequest(string requestJson, string sessionData)
        {
            object response = null;
            Dictionary<string, string> privateSessionData = null;
            // sessionData must be a JSON object of string pairs, for example {"step":"1"}. A null
            // value starts an empty dictionary, which the callbacks receive and which is
            // serialized back as SessionData.
            if (sessionData != null)
            {
                privateSessionData = JsonConvert.DeserializeObject<Dictionary<string, string>>(sessionData);
            }
            else
            {
                privateSessionData = new Dictionary<string, string>();
            }
            try
            {
                WebUser webUser;

                try
                {
                    // Without a completed first login step, the call returns null with status 401
                    // before any handler is built.
                    webUser = WcfSecurityChecks.VerifyWebAdmin_2FACheck();
                }
                catch (Exception)
                {
                    WebOperationContext context = WebOperationContext.Current;
                    if (context != null) //Will be null during unit testing
                    {
                        context.OutgoingResponse.StatusCode = HttpStatusCode.Unauthorized;
                    }

                    return null;
                }

                // Domain users get a realm built from their domain name; all other web users share
                // the web-console realm.
                UserRealm_WithAutoRegParams realm = webUser.IsDomainUser
                    ? StandardRealms.CreateRealmForAdDomain(webUser.domainName)
                    : StandardRealms.CreateRealmForWebConsole;

                UserAndRealm user = new UserAndRealm
                {
                    UserName = webUser.userName,
                    Realm = realm
                };

                ParamsFromUi requestFromUi = new ParamsFromUi(requestJson);
                WebLoginScreenHandlerCallbacks callbacks = new WebLoginScreenHandlerCallbacks(webUser, privateSessionData);
                var authenticator = new AlrilixAuthenticator_Internal(userAuthenticationService, systemManagementService, componentSettingsService, "ALRILIX Server");

                WebLoginScreenHandler handler = new WebLoginScreenHandler(user, requestFromUi, authenticator, callbacks);
                response = handler.HandleRequest();
            }
            catch (global::WELVALIA.ExternalComponentCommon.ExternalComponentException e)
            {
                // Only DisplayableMessage reaches the caller; the original external exception is
                // not attached.
                throw new WelvaliaException(e.DisplayableMessage);
            }

            // If the handler produced no response, Response becomes the JSON text "null".
            // SessionData holds the dictionary as it stands after the handler ran.
            return new WebLoginScreenResponse()
            {
                Response = JsonConvert.SerializeObject(response),
                SessionData = JsonConvert.SerializeObject(privateSessionData),
            };
        }

        public WebConsoleSessionInfo WebConsoleRefreshSessionIfNecessary()
        {
            // Requires the management role through the variant that does not log denied access.
            // The method fails there before any user data is read.
            WcfSecurityChecks.VerifyRole_Management_NoLogAccessDenied(oldApi: false);

            LoggedInUser user = WcfSecurityChecks.GetLoggedInUser();

            // DomainUser is true only for LoggedInUserType.DOMAIN_USER.
            return new WebConsoleSessionInfo()
            {
                UserName = user.CreateAdminText(),
                DomainUser = user.Type == LoggedInUserType.DOMAIN_USER
            };
        }

        public void WebConsoleLogout()
        {
            WcfSecurityChecks.JWTLogout();
        }

        public void GenerateWebConsoleJWTKeyIfNeeded()
        {
            var coreSettingsAccess = new SettingsAccess.CoreSettingsAccess(storageProvider.Get().settingsProvider, reportEvents);
            var jwtKey = coreSettingsAccess.GetJwtKey();
            // A stored key is reused, so tokens keep validating across calls. A new key is made
            // only when none is stored or the stored one is empty.
            if (string.IsNullOrEmpty(jwtKey))
            {
                // 128 random bytes, each 1 to 255, become a 172-character Base64 string that is
                // stored in the core settings.
                var rng = new RNGCryptoServiceProvider();
                var randomBytes = new byte[128];
                rng.GetNonZeroBytes(randomBytes);
                jwtKey = Convert.ToBase64String(randomBytes);

                coreSettingsAccess.Set(new CoreSettings { JwtKey = jwtKey }, s => false);
            }
            // Runs on both branches, so WcfSecurityChecks always receives either the loaded key or
            // the new one.
            WcfSecurityChecks.SetJWTKey(jwtKey);
        }
        #endregion

        #region Public Web Access 

        public Stream GetPage(string path)
        {
            ApiParamsValidator.CheckNotNull(path, "path");

            Stream result;

            // "apidoc" and anything under "apidoc/" go to the Swagger wrapper; every other path
            // goes to the web GUI service.
            if (swaggerWrapper.CanHandleFile(path))
            {
                result = swaggerWrapper.GetDocFile(path);
            }
            else
            {
                result = webGuiService.GetPage(path);
            }

            // WCF reads a returned stream after the method returns, so disposal waits for
            // OperationCompleted. A null result, such as a Swagger redirect, is skipped.
            OperationContext.Current.OperationCompleted += (sender, args) =>
            {
                //No need to keep any resources after file served
                if (result != null)
                {
                    result.Dispose();
                }
            };

            return result;
        }

        public Stream DownloadExportedReport(string guid)
        {
            // The guid is checked before it becomes a directory name under the export folder.
            ApiParamsValidator.CheckGuid(guid, "guid");

            string path = Path.Combine(Constants.WELVALIAConstants.ReportsExportDir, guid);

            string fullPath;
            Stream result = reportEvents.GetExportedReport(guid, path, out fullPath);

            // Cleanup runs only after the download has been sent. It deletes the file, then the
            // guid folder if it is empty, then the export root if it is empty. For example,
            // Reports/abc/r.pdf removes r.pdf, then abc, then Reports when nothing else remains.
            // The deletes are non-recursive, so folders that still hold content stay.
            OperationContext.Current.OperationCompleted += (sender, args) =>
            {
                //No need to keep any resources after file served
                if (result != null)
                {
                    result.Dispose();
                }

                //Delete directory if it contains no files
                if (File.Exists(fullPath))
                {
                    File.Delete(fullPath);
                }
                if (Directory.GetFiles(path).Length == 0 && Directory.GetDirectories(path).Length == 0)
                {
                    Directory.Delete(path, false);
                }
                if (Directory.GetFiles(Constants.WELVALIAConstants.ReportsExportDir).Length == 0 && Directory.GetDirectories(Constants.WELVALIAConstants.ReportsExportDir).Length == 0)
                {
                    Directory.Delete(Constants.WELVALIAConstants.ReportsExportDir, false);
                }
            };

            return result;
        }

        public Dictionary<string, string> GetWebConsoleStrings()
        {
            return webGuiService.GetWebConsoleStrings();
        }

        public string GetWebConsoleUrl()
        {
            // Returns null if SetWebConsoleAddress has never been called.
            return WebConsoleAddress;
        }

        #endregion

        public PhoneNumberResult CheckPhoneNumber(string phoneNumber, string twoLetterIsoRegionName)
        {
            // Only the number is checked; a null region name is passed on unchanged.
            ApiParamsValidator.CheckNotNull(phoneNumber, "phoneNumber");
            return systemManagementService.CheckPhoneNumber(phoneNumber, twoLetterIsoRegionName);
        }
    }
}
