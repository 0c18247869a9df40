using System.ServiceModel;
using WELVALIA.Core.Helpers.BruteForceAttacksProtection;
using WELVALIA.Core.Helpers.Communication;
using WELVALIA.Core.Helpers.Searching;
using WELVALIA.Core.Services.ComponentRegistration.Utils;
using WELVALIA.Core.Services.ComponentRegistration.Utils.Server;
using WELVALIA.Core.Services.ReportServices;
using WELVALIA.Services.ClientConfiguration;
using WELVALIA.Services.ClientConfiguration.DTOs;
using WELVALIA.Services.Interfaces;
using WELVALIA.Services.Interfaces.ApiDTOs.WELVALIAAppCredentials;
using WELVALIA.Services.Interfaces.Exceptions.ManagementAPI;
using WELVALIA.Utilities.AuthenticationCore;
using WELVALIA.Core.Licensing.Interfaces.LoginSecurityConfiguration;
using WELVALIA.Core.Services.ManagementAPI;
using WELVALIA.Core.Services.Security;
using WELVALIA.Core.Services.ScheduledTasks;
using WELVALIA.Core.Services.Stats;
using WELVALIA.Utilities.Caching;
using WELVALIA.Core.Services.ReportServices.Converters;
using WELVALIA.Services.Interfaces.DTOs;
using WELVALIA.Core.Helpers;
using WELVALIA.Core.Helpers.BruteForceAttacksProtection.SecurityLockouts;
using WELVALIA.Services.Interfaces.Exceptions.AuthenticationAPI;
using WELVALIA.Services.Interfaces.Exceptions.DataModelException;
using WELVALIA.Utilities;
using WELVALIA.Utilities.IdentityAttributes;
using WELVALIA.Utilities.Logging;
using NLog;

namespace WELVALIA.Core.Services.Authorization
{
    /// <summary>
    /// WCF authorization manager for the authentication service, the counterpart of the management
    /// one. Access hinges on the role check below, which rejects callers by throwing.
    /// </summary>
    public class AuthorizationManager_Authentication : ServiceAuthorizationManager
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        // If the authorization is invalid, an exception is thrown
        protected override bool CheckAccessCore(OperationContext operationContext)
        {
            // The role check has to come first; without it the unconditional true below would
            // grant access to any caller of the authentication service.
            WcfSecurityChecks.VerifyRole_Authentication(false);
            return true;
        }
    }
}
