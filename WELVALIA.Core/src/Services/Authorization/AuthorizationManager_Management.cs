/*
 * Gates WCF operations on the management role: the access check calls
 * WcfSecurityChecks.VerifyRole_Management(false) and grants access once that call returns.
 */
using WELVALIA.Core.Services.ComponentRegistration.Utils;
using WELVALIA.Services.Connector;
using WELVALIA.Services.Interfaces;
using WELVALIA.Services.Interfaces.Exceptions;
using NLog;
using System.ServiceModel;
using System.ServiceModel.Web;
using WELVALIA.Core.Services.Security;
using WELVALIA.Services.Interfaces.DTOs;
using WELVALIA.Utilities.Logging;

namespace WELVALIA.Core.Services.Authorization
{
    public class AuthorizationManager_Management : ServiceAuthorizationManager
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        // If the authorization is invalid, an exception is thrown
         protected override bool CheckAccessCore(OperationContext operationContext)
        {
            WcfSecurityChecks.VerifyRole_Management(false);
            // Reached only when the management role check did not throw; this method never returns
            // false, so a refusal surfaces solely as the exception.
            return true;
        }
    }
}
