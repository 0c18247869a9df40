/*
 * Base WCF contract whose Ping operation is inherited by the other service contracts that extend
 * it, so each of them exposes Ping too.
 */
using System.ServiceModel;
using System.ServiceModel.Web;
using WELVALIA.Services.Interfaces.Exceptions;
using SwaggerWcf.Attributes;

namespace WELVALIA.Services.Interfaces.Services {
    [ServiceContract]
    public interface IRetryableService {
        /// <summary>
        /// POST with WrappedRequest expects the request body wrapped in an element named after the
        /// operation.
        /// </summary>
        [WebInvoke(Method = "POST", BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        [FaultContract(typeof(WelvaliaFault))]
        [SwaggerWcfPath(@"Check if the service is available. ", @"Always returns true.")]
        bool Ping();
        
    }
}
