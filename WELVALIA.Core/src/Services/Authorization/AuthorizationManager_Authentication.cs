/*
 * Gates WCF operations on the authentication role: the access check calls
 * WcfSecurityChecks.VerifyRole_Authentication(false) and grants access once that call returns.
 */
using System.ServiceModel;
using WELVALIA.Core.Services.ComponentRegistration.Utils;
using WELVALIA.Services.Interfaces;
using WELVALIA.Core.Services.Security;
using WELVALIA.Services.Interfaces.DTOs;
using WELVALIA.Utilities;
using WELVALIA.Utilities.Logging;
using NLog;

namespace WELVALIA.Core.Services.Authorization
{
    public class AuthorizationManager_Authentication : ServiceAuthorizationManager
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        // If the authorization is invalid, an exception is thrown
        protected override bool CheckAccessCore(OperationContext operationContext)
        {
            WcfSecurityChecks.VerifyRole_Authentication(false);
            // Reached only when the role check did not throw, so true is the sole return value and
            // a refusal always arrives as an exception.
            return true;
        }
    }
}
