/*
 * Declares the public web operations of the API service: service discovery, invitation checks and
 * redemption, web console sign-in and session handling, exported report download, page serving,
 * console strings and URL, and phone number checks. Each method marked OperationContract either
 * takes a wrapped POST body or names its own GET route, and each may return a WelvaliaFault.
 * Operations tagged SwaggerWcfHidden can still be called, but they are left out of the generated
 * Swagger description.
 */
using WELVALIA.Services.Interfaces.Exceptions;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.ServiceModel;
using SwaggerWcf.Attributes;
using System.ServiceModel.Web;

namespace WELVALIA.Services.Interfaces.Api
{	
	/// <summary>
	/// SwaggerWcf("/") roots the generated Swagger paths at the service base address.
	/// </summary>
	[ServiceContract, SwaggerWcf("/")]
	public interface IApiService_Public : Services.IRetryableService
	{
		/// <summary>
		/// With WrappedRequest, the body is one JSON object whose member names match the parameter
		/// names, e.g. {"componentType": "x", "clientComponentVersion": "1",
		/// "clientComponentCompatibility": null}. The nullable int lets the last member be null.
		/// All three parameters are hidden from Swagger, so the documented call looks
		/// parameterless.
		/// </summary>
		[WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest), OperationContract, FaultContract(typeof(WelvaliaFault)), SwaggerWcfPath("Gets information about Authentication server.")]
		DTOs.ServiceDiscoveryInfo Discover([SwaggerWcfHidden]string componentType, [SwaggerWcfHidden]string clientComponentVersion, [SwaggerWcfHidden]int? clientComponentCompatibility);

		/// <summary>
		/// InvitationValid returns only a boolean, while InvitationValid2 takes the same invitation
		/// parameter and returns a response object instead. Both share the same Swagger text.
		/// </summary>
		[WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest), OperationContract, FaultContract(typeof(WelvaliaFault)), SwaggerWcfPath("Check if invitation is valid.", "This call does not increase invitation usages count.")]
		bool InvitationValid([Description("Invitation code.")] string invitation);

		[WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest), OperationContract, FaultContract(typeof(WelvaliaFault)), SwaggerWcfPath("Check if invitation is valid.", "This call does not increase invitation usages count.")]
		DTOs.InvitationValidResponse InvitationValid2([Description("Invitation code.")] string invitation);

		[WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest), OperationContract, FaultContract(typeof(WelvaliaFault)), SwaggerWcfPath("Uses invitation and creates access for the component.", "Registers a new invited computer. Increases invitation usages count. The returned credentials can be used the same way as API credentials created manually. Remove the authorized computer to deactivate the credentials.")]
		DTOs.AuthenticationServerAccess VerifyInvitation([Description("Invitation code.")] string code, [Description("Will be used as a name of the invited computer. This invited computer will be automatically renamed if sending different machineName to RegisterComponent later (this handles e.g. renaming of a computer where the component runs).")] string machineName);

		/// <summary>
		/// The username and password travel as members of the wrapped JSON body, not in the URL.
		/// </summary>
		[WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest), OperationContract, FaultContract(typeof(WelvaliaFault)), SwaggerWcfHidden]
		void WebConsoleLogin(string username, string password);

		/// <summary>
		/// requestJson and sessionData are typed as strings, so the web layer does not parse their
		/// content and the implementation receives them as raw text.
		/// </summary>
		[WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest), OperationContract, FaultContract(typeof(WelvaliaFault)), SwaggerWcfHidden]
		ApiDTOs.WebLoginScreenResponse HandleWebLoginScreenRequest(string requestJson, string sessionData);

		/// <summary>
		/// No session data is passed in the body, so the implementation must find the session by
		/// some other means.
		/// </summary>
		[WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest), OperationContract, FaultContract(typeof(WelvaliaFault)), SwaggerWcfHidden]
		ApiDTOs.WebConsoleSessionInfo WebConsoleRefreshSessionIfNecessary();

		[WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest), OperationContract, FaultContract(typeof(WelvaliaFault)), SwaggerWcfHidden]
		void WebConsoleLogout();

		/// <summary>
		/// This method has no OperationContract or WebInvoke, so WCF does not expose it as an
		/// endpoint. Only code that holds an implementation of the interface directly can call it.
		/// </summary>
		void GenerateWebConsoleJWTKeyIfNeeded();

		/// <summary>
		/// The guid is bound from the query string, e.g. GET Report?guid=abc passes "abc" as guid.
		/// Returning Stream sends the report bytes as the raw response body rather than as
		/// serialized JSON.
		/// </summary>
		[WebInvoke(Method = "GET", UriTemplate = "Report?guid={guid}"), OperationContract, FaultContract(typeof(WelvaliaFault)), SwaggerWcfPath("Download exported report.", "Download report exported using GenerateEventReportExport method.")]
		Stream DownloadExportedReport([Description("GUID previously returned by GenerateEventReportExport.")] string guid);

		/// <summary>
		/// The {*path} wildcard binds the whole remaining request path, slashes included, e.g. GET
		/// css/site.css gives path "css/site.css". The page content is streamed back raw.
		/// </summary>
		[WebInvoke(Method = "GET", UriTemplate = "{*path}"), OperationContract, FaultContract(typeof(WelvaliaFault)), SwaggerWcfHidden]
		Stream GetPage(string path);

		/// <summary>
		/// Both keys and values are strings, so the result serializes as a flat map.
		/// </summary>
		[WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest), OperationContract, FaultContract(typeof(WelvaliaFault)), SwaggerWcfHidden]
		Dictionary<string, string> GetWebConsoleStrings();

		[WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest), OperationContract, FaultContract(typeof(WelvaliaFault)), SwaggerWcfPath("Obtains an URL to access ALRILIX Web Console.")]
		string GetWebConsoleUrl();

		[WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest), OperationContract, FaultContract(typeof(WelvaliaFault)), SwaggerWcfPath("Gets information about the provided phone number.", "Checks if the phone number is in the correct international format (as required by ALRILIX).")]
		ApiDTOs.PhoneNumberResult CheckPhoneNumber([Description("Phone number string.")] string phoneNumber, [Description("Optional region name (if not provided, region of Authentication Server will be used). Used for returning of the example number.")] string twoLetterIsoRegionName);
	}
}
