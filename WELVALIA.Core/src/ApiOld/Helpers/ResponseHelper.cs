using System;
using System.Net;
using System.ServiceModel.Web;
using WELVALIA.Services.Interfaces.ApiDTOsOld;
using WELVALIA.Services.Interfaces.ApiEnumsOld;
using WELVALIA.Services.Interfaces.Exceptions;

namespace WELVALIA.Core.ApiOld.Helpers
{
	/// <summary>
	/// Builds old API responses and sets the HTTP status when a WCF web context exists. Outside WCF
	/// only the returned object is produced.
	/// </summary>
	public static class ResponseHelper
	{
		/// <summary>
		/// Forces status 200 even when the body is an ErrorResponse, so callers must read the error
		/// code inside the body.
		/// </summary>
		internal static IResponse CreateResponse<T>(T response) where T : IResponse
		{
			var context = WebOperationContext.Current;
		  	if (context != null) {
				context.OutgoingResponse.StatusCode = HttpStatusCode.OK;
			}
			return response;
		}

		/// <summary>
		/// Returns a null body. The status code is the only signal.
		/// </summary>
		internal static IResponse CreateResponse(HttpStatusCode statusCode)
		{
			var context = WebOperationContext.Current;
		  	if(context != null) {
				context.OutgoingResponse.StatusCode = statusCode;	
			}
			return null;
		}

		/// <summary>
		/// The subtype checks must come before the WelvaliaException check. If that base check ran
		/// first, every specific code would collapse into Fault. These error bodies keep the
		/// status the operation context already holds.
		/// </summary>
		internal static IResponse CreateResponse(Exception exception)
		{
			if(exception is WelvaliaUserNotFoundException)
				return new ErrorResponse(ErrorEnum.UserNotFound);
			
			if(exception is WelvaliaInsufficientSmsCredits)
				return new ErrorResponse(ErrorEnum.InsufficientSmsCredits);

			if(exception is WelvaliaMissingOrInvalidPhoneNumber)
				return new ErrorResponse(ErrorEnum.MissingOrInvalidPhoneNumber);

			if(exception is WelvaliaLicenseOfflineException)
				return new ErrorResponse(ErrorEnum.OfflineActivationError);

			// Only this error passes the exception message through to the caller.
			if (exception is WelvaliaUserInvalidOperationException)
				return new ErrorResponse(ErrorEnum.UserHandlingError, exception.Message);

			if(exception is WelvaliaException)
				return new ErrorResponse(ErrorEnum.Fault);

			// Any exception that is not a WelvaliaException gives 500 with a null body.
			var context = WebOperationContext.Current;
		  	if(context != null) {
				context.OutgoingResponse.StatusCode = HttpStatusCode.InternalServerError;
			}
			return null;
		}

		internal static IResponse CreateResponse()
		{
			return new GenericResponse(ErrorEnum.None);
		}
	}
}
