using WELVALIA.Core.Helpers.BruteForceAttacksProtection;
using WELVALIA.Core.Helpers.Searching;
using WELVALIA.Core.Services.ComponentRegistration.Utils;
using WELVALIA.Core.Services.ComponentRegistration.Utils.Client;
using WELVALIA.Core.Services.ReportServices;
using WELVALIA.Services.ClientConfiguration;
using WELVALIA.Services.Connector;
using WELVALIA.Services.Interfaces;
using WELVALIA.Services.Interfaces.Exceptions;
using WELVALIA.Services.Interfaces.Exceptions.ManagementAPI;
using WELVALIA.Utilities.Caching;
using WELVALIA.Utilities.IdentityAttributes;
using WELVALIA.Core.Licensing.Interfaces.LoginSecurityConfiguration;
using NLog;
using System.ServiceModel;
using System.ServiceModel.Web;
using WELVALIA.Core.Services.ScheduledTasks;
using WELVALIA.Core.Services.Stats;
using WELVALIA.Core.Helpers.RandomNumbers;
using WELVALIA.Services.ClientConfiguration.DTOs;
using WELVALIA.Services.Interfaces.ApiDTOs.WELVALIAAppCredentials;
using WELVALIA.Core.Services.Security;
using WELVALIA.Core.Services.ReportServices.Converters;
using WELVALIA.Core.Services.ManagementAPI;
using WELVALIA.Services.Interfaces.DTOs;
using WELVALIA.Utilities.Logging;

namespace WELVALIA.Core.Services.Authorization
{
    /// <summary>
    /// WCF authorization manager for the management service. Access is decided entirely by the role
    /// check below; a failed check ends the call with an exception rather than a false return.
    /// </summary>
    public class AuthorizationManager_Management : ServiceAuthorizationManager
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        // If the authorization is invalid, an exception is thrown
         protected override bool CheckAccessCore(OperationContext operationContext)
        {
            // Must run before returning true, because returning true on its own would admit every
            // caller to the management operations.
            WcfSecurityChecks.VerifyRole_Management(false);
            return true;
        }
    }
}
