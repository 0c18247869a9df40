/*
 * Old user-management API. Every call except SanityCheck first checks the management role through
 * OldApiHelpers.VerifyRole. On a failed check the call returns false or null, and the HTTP status
 * already reads 403 or 500. Only after the role check are the parameters validated and the call
 * handed to IUserManagementService. The provisioning calls take a ProvisionUserRequest, while
 * deprovisioning and unlocking take a UserRequest; all four need a non-empty Username.
 */
using System.ServiceModel.Web;

using WELVALIA.Services.Interfaces.Api;
using WELVALIA.Services.Interfaces.ApiOld;
using WELVALIA.Services.Interfaces.Services;
using WELVALIA.Core.Services;
using WELVALIA.Services.Interfaces.DTOs;
using WELVALIA.Utilities.Realms;
using WELVALIA.Services.Interfaces.Exceptions;
using WELVALIA.Core.SettingsAccess;
using WELVALIA.Services.Interfaces;
using WELVALIA.Utilities;

namespace WELVALIA.Core.Api
{
    using ApiDTOsOld = WELVALIA.Services.Interfaces.ApiDTOsOld;

    [WelvaliaExceptionErrorHandlingBehavior]
    public class OldApiService_Management : RetryableService, IOldApiService_Management
    {
        private IUserManagementService userManagementService;

        public OldApiService_Management(IUserManagementService userManagementService)
        {
            this.userManagementService = userManagementService;
        }

        public bool SanityCheck()
        {
            // No role check here, unlike every other method in this class.
            return userManagementService.SanityCheck();
        }

        public bool SecurityCheck()
        {
            // SecurityCheck returns false both when the role is refused and when the service's own
            // check fails. The status code is what tells the two apart.
            if (!Helpers.OldApiHelpers.VerifyRole(Services.WcfSecurityChecks.VerifyRole_Management))
            {
                return false;
            }

            return userManagementService.SecurityCheck();
        }

        public ApiDTOsOld.IResponse Profile(string id)
        {
            if (!Helpers.OldApiHelpers.VerifyRole(Services.WcfSecurityChecks.VerifyRole_Management))
            {
                return null;
            }

            // The id is validated only after access is granted, so an unauthorized caller never
            // reaches this validation and gets 403 instead.
            ApiParamsValidator.CheckNotNullAndNotEmpty(id, "id");

            return userManagementService.Profile(id);
        }

        public ApiDTOsOld.IResponse ProvisionMobileApp(ApiDTOsOld.ProvisionUserRequest request)
        {
            if (!Helpers.OldApiHelpers.VerifyRole(Services.WcfSecurityChecks.VerifyRole_Management))
            {
                return null;
            }

            // The request object is checked before its Username, so a null body fails on "request"
            // rather than causing a null reference.
            ApiParamsValidator.CheckNotNull(request, "request");
            ApiParamsValidator.CheckNotNullAndNotEmpty(request.Username, "request", "Username");

            return userManagementService.ProvisionMobileApp(request);
        }

        public ApiDTOsOld.IResponse ProvisionTextMessage(ApiDTOsOld.ProvisionUserRequest request)
        {
            if (!Helpers.OldApiHelpers.VerifyRole(Services.WcfSecurityChecks.VerifyRole_Management))
            {
                return null;
            }

            // The same checks as ProvisionMobileApp; only the service call differs.
            ApiParamsValidator.CheckNotNull(request, "request");
            ApiParamsValidator.CheckNotNullAndNotEmpty(request.Username, "request", "Username");

            return userManagementService.ProvisionTextMessage(request);
        }

        public ApiDTOsOld.IResponse Deprovision(ApiDTOsOld.UserRequest request)
        {
            if (!Helpers.OldApiHelpers.VerifyRole(Services.WcfSecurityChecks.VerifyRole_Management))
            {
                return null;
            }

            // Deprovision and Unlock take the plain UserRequest but apply the same Username rule
            // as the provisioning calls.
            ApiParamsValidator.CheckNotNull(request, "request");
            ApiParamsValidator.CheckNotNullAndNotEmpty(request.Username, "request", "Username");

            return userManagementService.Deprovision(request);
        }

        public ApiDTOsOld.IResponse Unlock(ApiDTOsOld.UserRequest request)
        {
            if (!Helpers.OldApiHelpers.VerifyRole(Services.WcfSecurityChecks.VerifyRole_Management))
            {
                return null;
            }

            ApiParamsValidator.CheckNotNull(request, "request");
            ApiParamsValidator.CheckNotNullAndNotEmpty(request.Username, "request", "Username");

            return userManagementService.Unlock(request);
        }
    }
}
