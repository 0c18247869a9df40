/*
 * Declares the public web API of the authentication server: service discovery, invitation checks
 * and redemption, web console login, session refresh and logout, exported report download, page
 * serving, console strings and URL, and phone number checks. Every member except
 * GenerateWebConsoleJWTKeyIfNeeded is a WCF operation that declares WelvaliaFault as its fault.
 * The POST operations use wrapped requests, so their parameters arrive as named fields of one body
 * object, while the two GET operations bind their input from the URI. SwaggerWcf attributes only
 * shape the generated API description; hidden members and parameters can still be called.
 */
using WELVALIA.Services.Interfaces.DTOs;
using WELVALIA.Services.Interfaces.Exceptions;
using WELVALIA.Services.Interfaces.Services;
using SwaggerWcf.Attributes;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.ServiceModel;
using System.ServiceModel.Activation;
using System.ServiceModel.Web;
using WELVALIA.Services.Interfaces.Api;
using WELVALIA.Services.Interfaces.ApiDTOs;

namespace WELVALIA.Services.Interfaces.Api
{
    [SwaggerWcf("/")]
    [ServiceContract]
    public interface IApiService_Public : IRetryableService
    {
        /// <summary>
        /// All three parameters are hidden from the generated description, so it shows the
        /// operation as taking no input, though a wrapped body can still supply them;
        /// clientComponentCompatibility is an int? and may be null.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [SwaggerWcfPath("Gets information about Authentication server.")]
        ServiceDiscoveryInfo Discover([SwaggerWcfHidden] string componentType, [SwaggerWcfHidden] string clientComponentVersion, [SwaggerWcfHidden] int? clientComponentCompatibility);

        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [SwaggerWcfPath(summary: "Check if invitation is valid.", remarks: "This call does not increase invitation usages count.")]
        bool InvitationValid([Description("Invitation code.")] string invitation);

        /// <summary>
        /// Has the same summary, remarks and input as InvitationValid; only the result differs, an
        /// InvitationValidResponse object in place of a bare bool.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [SwaggerWcfPath(summary: "Check if invitation is valid.", remarks: "This call does not increase invitation usages count.")]
        InvitationValidResponse InvitationValid2([Description("Invitation code.")] string invitation);

        /// <summary>
        /// Of the three invitation operations, only this one is described as counting a use, and it
        /// is the one that registers the computer and returns credentials.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [SwaggerWcfPath(
            summary: "Uses invitation and creates access for the component.",
            remarks: "Registers a new invited computer. Increases invitation usages count. The returned credentials can be used the same way as API credentials created manually. Remove the authorized computer to deactivate the credentials."
        )]
        AuthenticationServerAccess VerifyInvitation(
            [Description("Invitation code.")] string code,
            [Description("Will be used as a name of the invited computer. This invited computer will be automatically renamed if sending different machineName to RegisterComponent later (this handles e.g. renaming of a computer where the component runs).")] string machineName
        );

        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [SwaggerWcfHidden]
        void WebConsoleLogin(string username, string password);

        /// <summary>
        /// Takes the screen request as a raw JSON string and the session data as a plain string, so
        /// parsing and session decoding happen in the implementation.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [SwaggerWcfHidden]
        WebLoginScreenResponse HandleWebLoginScreenRequest(string requestJson, string sessionData);

        /// <summary>
        /// Has no parameters, so the caller does not pass in the session it checks.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [SwaggerWcfHidden]
        WebConsoleSessionInfo WebConsoleRefreshSessionIfNecessary();

        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [SwaggerWcfHidden]
        void WebConsoleLogout();

        /// <summary>
        /// Carries no OperationContract, so WCF does not expose it; code can reach it only
        /// in-process, through the interface.
        /// </summary>
        void GenerateWebConsoleJWTKeyIfNeeded();

        /// <summary>
        /// The UriTemplate binds the guid query value, e.g. Report?guid=abc passes "abc", and the
        /// result is returned as a raw Stream.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [WebInvoke(Method = "GET", UriTemplate = "Report?guid={guid}")]
        [SwaggerWcfPath(summary: "Download exported report.", remarks: "Download report exported using GenerateEventReportExport method.")]
        Stream DownloadExportedReport([Description("GUID previously returned by GenerateEventReportExport.")] string guid);

        /// <summary>
        /// The {*path} wildcard catches any GET path that a more specific template such as Report
        /// does not take, and passes the rest of the URI as one string.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [WebInvoke(Method = "GET", UriTemplate = "{*path}")]
        [SwaggerWcfHidden]
        Stream GetPage(string path);

        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [SwaggerWcfHidden]
        Dictionary<string, string> GetWebConsoleStrings();

        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [SwaggerWcfPath("Obtains an URL to access ALRILIX Web Console.")]
        string GetWebConsoleUrl();

        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [SwaggerWcfPath(summary: "Gets information about the provided phone number.", remarks: "Checks if the phone number is in the correct international format (as required by ALRILIX).")]
        PhoneNumberResult CheckPhoneNumber([Description("Phone number string.")] string phoneNumber, [Description("Optional region name (if not provided, region of Authentication Server will be used). Used for returning of the example number.")] string twoLetterIsoRegionName);
    }
}
