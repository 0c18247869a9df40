/*
 * Plain interface without WCF attributes that mirrors the four calls of the older authentication
 * REST contract, with Authenticate in place of AuthenticateAuth.
 */
using WELVALIA.Services.Interfaces.ApiDTOsOld;
using WELVALIA.Services.Interfaces.ApiEnumsOld;

namespace WELVALIA.Services.Interfaces.ApiOld
{
    public interface IAuthService
    {
        bool SanityCheck();

        bool SecurityCheck();

        IResponse Start2Fa(Start2FaRequest request);

        IResponse Authenticate(AuthenticateRequest request);
    }
}
