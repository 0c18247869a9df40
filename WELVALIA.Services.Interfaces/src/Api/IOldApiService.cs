/*
 * Defines the older REST API as two WCF contracts, one for authentication and one for user
 * management, each mapping an HTTP verb to a fixed route. These calls use the default bare body
 * style, so a request DTO is the whole POST body. Responses are typed as IResponse, so each
 * concrete response class must appear in the ServiceKnownType list for the serializer to handle
 * it. Plain interfaces in ApiOld repeat the same calls without WCF attributes, and two enums
 * attach string codes to error results and OTP types.
 */
using WELVALIA.Services.Interfaces.ApiDTOsOld;
using WELVALIA.Services.Interfaces.DTOs;
using WELVALIA.Services.Interfaces.Exceptions;
using WELVALIA.Services.Interfaces.Services;
using System.ServiceModel;
using System.ServiceModel.Web;

namespace WELVALIA.Services.Interfaces.Api
{
	/// <summary>
	/// Known types let the data contract serializer read and write the concrete classes behind
	/// IResponse. A response whose concrete type is missing from this list cannot be serialized.
	/// ProvisionUserRequest is listed as well, although it is a parameter type.
	/// </summary>
	[ServiceContract]
	[ServiceKnownType(typeof(ErrorResponse))]
	[ServiceKnownType(typeof(AuthenticateResponse))]
	[ServiceKnownType(typeof(GenericResponse))]
	[ServiceKnownType(typeof(Start2FaResponse))]
	[ServiceKnownType(typeof(UserResponse))]
	[ServiceKnownType(typeof(ProvisionUserMobileAppResponse))]
	[ServiceKnownType(typeof(ProvisionUserRequest))]
	public interface IOldApiService_Authentication : IRetryableService
	{
		/// <summary>
		/// Routes are relative to the endpoint that hosts the contract, so the management contract
		/// can also use sanitycheck and securitycheck. The method names here differ from the
		/// management ones by the Auth suffix.
		/// </summary>
		[WebInvoke(Method = "GET", UriTemplate = "sanitycheck"), OperationContract]
		bool SanityCheckAuth();

		[WebInvoke(Method = "GET", UriTemplate = "securitycheck"), OperationContract]
		bool SecurityCheckAuth();

		[WebInvoke(Method = "POST", UriTemplate = "start2fa"), OperationContract]
		IResponse Start2Fa(Start2FaRequest request);

		[WebInvoke(Method = "POST", UriTemplate = "authenticate"), OperationContract]
		IResponse AuthenticateAuth(AuthenticateRequest request);
	}

	[ServiceContract]
	[ServiceKnownType(typeof(ErrorResponse))]
	[ServiceKnownType(typeof(AuthenticateResponse))]
	[ServiceKnownType(typeof(GenericResponse))]
	[ServiceKnownType(typeof(Start2FaResponse))]
	[ServiceKnownType(typeof(UserResponse))]
	[ServiceKnownType(typeof(ProvisionUserMobileAppResponse))]
	[ServiceKnownType(typeof(ProvisionUserRequest))]
	public interface IOldApiService_Management : IRetryableService
	{
		/// <summary>
		/// {id} binds the last path segment, e.g. GET profile/jdoe passes "jdoe" as id.
		/// </summary>
		[WebInvoke(Method = "GET", UriTemplate = "profile/{id}"), OperationContract]
		IResponse Profile(string id);

		[WebInvoke(Method = "POST", UriTemplate = "provisionmobileapp"), OperationContract]
		IResponse ProvisionMobileApp(ProvisionUserRequest request);

		[WebInvoke(Method = "POST", UriTemplate = "provisiontextmessage"), OperationContract]
		IResponse ProvisionTextMessage(ProvisionUserRequest request);

		[WebInvoke(Method = "POST", UriTemplate = "deprovision"), OperationContract]
		IResponse Deprovision(UserRequest request);

		[WebInvoke(Method = "POST", UriTemplate = "unlock"), OperationContract]
		IResponse Unlock(UserRequest request);

		[WebInvoke(Method = "GET", UriTemplate = "sanitycheck"), OperationContract]
		bool SanityCheck();

		[WebInvoke(Method = "GET", UriTemplate = "securitycheck"), OperationContract]
		bool SecurityCheck();
	}
}

namespace WELVALIA.Services.Interfaces.ApiOld
{
	/// <summary>
	/// Has the same signatures as IOldApiService_Authentication without WCF attributes. The only
	/// differences are the names: AuthenticateAuth, SanityCheckAuth and SecurityCheckAuth appear
	/// here as Authenticate, SanityCheck and SecurityCheck.
	/// </summary>
	public interface IAuthService
	{
		bool SanityCheck();
		bool SecurityCheck();
		IResponse Start2Fa(Start2FaRequest request);
		IResponse Authenticate(AuthenticateRequest request);
	}

	/// <summary>
	/// Has the same seven members as IOldApiService_Management, with identical names and signatures
	/// but no WCF attributes.
	/// </summary>
	public interface IUserManagementService
	{
		IResponse Profile(string id);
		IResponse ProvisionMobileApp(ProvisionUserRequest request);
		IResponse ProvisionTextMessage(ProvisionUserRequest request);
		IResponse Deprovision(UserRequest request);
		IResponse Unlock(UserRequest request);
		bool SanityCheck();
		bool SecurityCheck();
	}
}

namespace WELVALIA.Services.Interfaces.ApiEnumsOld
{
	/// <summary>
	/// Each member carries its string code through StringValue. The numeric values run from 0 to 7
	/// in declaration order, so None is the value of an unset field.
	/// </summary>
	public enum ErrorEnum
	{
		[StringEnums.StringValue("ERROR_NONE")]
		None,

		[StringEnums.StringValue("ERROR_FAULT")]
		Fault,

		[StringEnums.StringValue("ERROR_USER_NOT_FOUND")]
		UserNotFound,

		[StringEnums.StringValue("ERROR_INSUFFICIENT_SMS_CREDITS")]
		InsufficientSmsCredits,

		[StringEnums.StringValue("ERROR_MISSING_OR_INVALID_PHONE_NUMBER")]
		MissingOrInvalidPhoneNumber,

		[StringEnums.StringValue("ERROR_CONFLICTING_TOKEN_PROVISIONED")]
		ConflictingTokenProvisioned,

		[StringEnums.StringValue("ERROR_USER_HANDLING")]
		UserHandlingError,

		[StringEnums.StringValue("ERROR_OFFLINE_ACTIVATION")]
		OfflineActivationError
	}

	/// <summary>
	/// The values are distinct bits, so they can be combined with bitwise OR, e.g. App | Sms = 3.
	/// No member is 0, so a default-initialized value matches no name.
	/// </summary>
	public enum OtpTypeEnum
	{
		[StringEnums.StringValue("APP")]
		App = 1,
		[StringEnums.StringValue("SMS")]
		Sms = 2,
		[StringEnums.StringValue("HARD_TOKEN")]
		HardToken = 4,
	}
}
