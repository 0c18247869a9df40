/*
 * Plain interface without WCF attributes whose seven members match the older management REST
 * contract by name and signature, so one class could implement both.
 */
using WELVALIA.Services.Interfaces.ApiDTOsOld;
using WELVALIA.Services.Interfaces.ApiEnumsOld;

namespace WELVALIA.Services.Interfaces.ApiOld
{
    public interface IUserManagementService
    {
        IResponse Profile(string id);

        IResponse ProvisionMobileApp(ProvisionUserRequest request);

        IResponse ProvisionTextMessage(ProvisionUserRequest request);

        IResponse Deprovision(UserRequest request);

        IResponse Unlock(UserRequest request);

        bool SanityCheck();

        bool SecurityCheck();
    }
}
