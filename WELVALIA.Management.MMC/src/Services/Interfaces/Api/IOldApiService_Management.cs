/*
 * Declares an older REST-style user management contract: GET profile/{id}, POST calls for
 * provisioning by mobile app or by text message, deprovisioning and unlocking, and the same
 * sanitycheck and securitycheck routes as the authentication contract. Operations return
 * IResponse, so the ServiceKnownType list must name every concrete response class; the list
 * repeats the authentication contract's list exactly.
 */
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
    public interface IOldApiService_Management : IRetryableService
    {
        /// <summary>
        /// The {id} segment binds to the id parameter, e.g. GET profile/abc calls Profile("abc").
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "profile/{id}")]
        IResponse Profile(string id);

        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "provisionmobileapp")]
        IResponse ProvisionMobileApp(ProvisionUserRequest request);

        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "provisiontextmessage")]
        IResponse ProvisionTextMessage(ProvisionUserRequest request);

        /// <summary>
        /// Deprovision and Unlock take a UserRequest, while both provisioning calls take a
        /// ProvisionUserRequest.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "deprovision")]
        IResponse Deprovision(UserRequest request);

        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "unlock")]
        IResponse Unlock(UserRequest request);

        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "sanitycheck")]
        bool SanityCheck();

        [OperationContract]
        [WebInvoke(Method = "GET", UriTemplate = "securitycheck")]
        bool SecurityCheck();
    }
}
