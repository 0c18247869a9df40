/*
 * Wraps every call of the public API service in the retry and error-translation path of
 * AutoRetryableService. Each method passes its arguments unchanged to the current proxy from
 * Service, inside WithAllTheHelpICanGet. Before each call the proxy is pinged and rebuilt if
 * needed, an EndpointNotFoundException becomes WelvaliaServerConnectionFailed, and server faults
 * come out as typed exceptions. Void members use the Action overload, and the others return the
 * proxy's result as is. Ping is inherited from the base class, which is how this class still meets
 * IApiService_Public.
 */
using System.IO;
using WELVALIA.Services.Connector.Services;
using WELVALIA.Services.Interfaces.Api;
using WELVALIA.Services.Interfaces.DTOs;
using WELVALIA.Services.Interfaces.ApiDTOs;

namespace WELVALIA.Services.Connector.Services
{
    public class ApiServiceWithRetry_Public : AutoRetryableService<IApiService_Public>, IApiService_Public
    {
        /// <summary>
        /// The creator delegate is only stored here, so no proxy exists until the first method call
        /// runs setup.
        /// </summary>
        public ApiServiceWithRetry_Public(ServiceCreator createServiceFunction) : base(createServiceFunction)
        {
        }

        public ServiceDiscoveryInfo Discover(string componentType, string clientComponentVersion, int? clientComponentCompatibility)
        {
            // The lambda reads Service when it runs, which is after setup, so it uses the proxy
            // that setup has just checked or replaced rather than one captured earlier.
            return WithAllTheHelpICanGet(() => Service.Discover(componentType, clientComponentVersion, clientComponentCompatibility));
        }

        public bool InvitationValid(string invitation)
        {
            return WithAllTheHelpICanGet(() => Service.InvitationValid(invitation));
        }

        public InvitationValidResponse InvitationValid2(string invitation)
        {
            return WithAllTheHelpICanGet(() => Service.InvitationValid2(invitation));
        }

        public AuthenticationServerAccess VerifyInvitation(string code, string machineName)
        {
            return WithAllTheHelpICanGet(() => Service.VerifyInvitation(code, machineName));
        }

        public void WebConsoleLogin(string username, string password)
        {
            // Void members have no result to return; exceptions from setup or from the call still
            // reach the caller after translation.
            WithAllTheHelpICanGet(() => Service.WebConsoleLogin(username, password));
        }

        public WebLoginScreenResponse HandleWebLoginScreenRequest(string requestJson, string sessionData)
        {
            return WithAllTheHelpICanGet(() => Service.HandleWebLoginScreenRequest(requestJson, sessionData));
        }

        public WebConsoleSessionInfo WebConsoleRefreshSessionIfNecessary()
        {
            return WithAllTheHelpICanGet(() => Service.WebConsoleRefreshSessionIfNecessary());
        }

        public void WebConsoleLogout()
        {
            WithAllTheHelpICanGet(() => Service.WebConsoleLogout());
        }

        public void GenerateWebConsoleJWTKeyIfNeeded()
        {
            WithAllTheHelpICanGet(() => Service.GenerateWebConsoleJWTKeyIfNeeded());
        }
        
        /// <summary>
        /// The Stream is handed back exactly as the proxy returned it, and this wrapper never
        /// disposes it.
        /// </summary>
        public Stream DownloadExportedReport(string guid)
        {
            return WithAllTheHelpICanGet(() => Service.DownloadExportedReport(guid));
        }
        public Stream GetPage(string path)
        {
            return WithAllTheHelpICanGet(() => Service.GetPage(path));
        }

        public System.Collections.Generic.Dictionary<string, string> GetWebConsoleStrings()
        {
            return WithAllTheHelpICanGet(() => Service.GetWebConsoleStrings());
        }

        public string GetWebConsoleUrl()
        {
            return WithAllTheHelpICanGet(() => Service.GetWebConsoleUrl());
        }

        public PhoneNumberResult CheckPhoneNumber(string phoneNumber, string twoLetterIsoRegionName)
        {
            return WithAllTheHelpICanGet(() => Service.CheckPhoneNumber(phoneNumber, twoLetterIsoRegionName));
        }
    }
}
