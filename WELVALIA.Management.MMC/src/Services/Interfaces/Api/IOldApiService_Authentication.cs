/*
 * Declares an older REST-style authentication contract with fixed URI templates: GET sanitycheck
 * and securitycheck calls that return bool, and POST start2fa and authenticate calls that return
 * the IResponse interface. Because results are typed as an interface, the ServiceKnownType list
 * names the concrete classes the serializer may write, so a response class missing from it cannot
 * be serialized.
 */
using WELVALIA.Services.Interfaces.Api;
using WELVALIA.Services.Interfaces.ApiDTOs;
using WELVALIA.Services.Interfaces.ApiDTOsOld;
using WELVALIA.Services.Interfaces.Services;
using System.ServiceModel;
using System.ServiceModel.Web;

namespace WELVALIA.Services.Interfaces.Api
{
    [ServiceContract]
    [ServiceKnownType(typeof(AuthenticateResponse))]
    [ServiceKnownType(typeof(ErrorResponse))]
    [ServiceKnownType(typeof(GenericResponse))]
    [ServiceKnownType(typeof(ProvisionUserMobileAppResponse))]
    [ServiceKnownType(typeof(ProvisionUserRequest))]
    [ServiceKnownType(typeof(Start2FaResponse))]
    [ServiceKnownType(typeof(UserResponse))]
    public interface IOldApiService_Authentication : IRetryableService
    {
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "sanitycheck")]
        bool SanityCheckAuth();

        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "securitycheck")]
        bool SecurityCheckAuth();

        /// <summary>
        /// Start2Fa and AuthenticateAuth take their request objects from the POST body and declare
        /// no FaultContract.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "start2fa")]
        IResponse Start2Fa(Start2FaRequest request);

        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "authenticate")]
        IResponse AuthenticateAuth(AuthenticateRequest request);
    }
}
