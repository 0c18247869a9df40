/*
 * Old authentication API. Every call except SanityCheckAuth first checks the authentication role
 * through OldApiHelpers.VerifyRole. On a failed check the call returns false or null, and the HTTP
 * status already reads 403 or 500. Only after that check are the request fields validated and the
 * call handed to IAuthService.
 */
using WELVALIA.Core.Services;
using WELVALIA.Services.Interfaces.Api;
using WELVALIA.Services.Interfaces.ApiOld;
using WELVALIA.Services.Interfaces.Services;

namespace WELVALIA.Core.Api
{
    using ApiDTOsOld = WELVALIA.Services.Interfaces.ApiDTOsOld;

    using WELVALIA.ExternalComponentCommon;

    [WelvaliaExceptionErrorHandlingBehavior]
    public class OldApiService_Authentication : RetryableService, IOldApiService_Authentication
    {
        private IAuthService authService;

        public OldApiService_Authentication(IAuthService authService)
        {
            this.authService = authService;
        }

        public bool SanityCheckAuth()
        {
            // No role check here, so this check answers even callers without the authentication
            // role.
            return authService.SanityCheck();
        }

        public bool SecurityCheckAuth()
        {
            if (!Helpers.OldApiHelpers.VerifyRole(Services.WcfSecurityChecks.VerifyRole_Authentication))
            {
                return false;
            }

            return authService.SecurityCheck();
        }

        public ApiDTOsOld.IResponse Start2Fa(ApiDTOsOld.Start2FaRequest request)
        {
            if (!Helpers.OldApiHelpers.VerifyRole(Services.WcfSecurityChecks.VerifyRole_Authentication))
            {
                return null;
            }

            // Validation comes after the role check, so a caller without the role gets 403 rather
            // than a parameter error.
            ApiParamsValidator.CheckNotNull(request, "request");
            ApiParamsValidator.CheckNotNullAndNotEmpty(request.username, "request", "username");

            return authService.Start2Fa(request);
        }

        public ApiDTOsOld.IResponse AuthenticateAuth(ApiDTOsOld.AuthenticateRequest request)
        {
            if (!Helpers.OldApiHelpers.VerifyRole(Services.WcfSecurityChecks.VerifyRole_Authentication))
            {
                return null;
            }

            ApiParamsValidator.CheckNotNull(request, "request");
            ApiParamsValidator.CheckNotNullAndNotEmpty(request.username, "request", "username");
            // Authentication needs both a non-empty username and a non-empty one-time code;
            // Start2Fa needs only the username.
            ApiParamsValidator.CheckNotNullAndNotEmpty(request.otp, "request", "otp");

            return authService.Authenticate(request);
        }
    }
}
