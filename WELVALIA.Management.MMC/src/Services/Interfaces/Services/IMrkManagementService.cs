/*
 * Plain interface for fetching a master recovery key for a realm user, computer and component
 * type.
 */
using System.ServiceModel;
using WELVALIA.Services.Interfaces.DTOs;

namespace WELVALIA.Services.Interfaces.Services {
    public interface IMrkManagementService {
        Mrk GetMasterRecoveryKey(UserRealm realm, string userName, string computerKey, string componentType);
        /// <summary>
        /// MessageParameter gives computerKey the name computerName in any WCF message built from
        /// this signature.
        /// </summary>
        Mrk GetMasterRecoveryKeyAndInvalidateAfterLogin(UserRealm realm, string userName, [MessageParameter(Name = "computerName")] string computerKey,
            MrkComponent? mrkComponent, string componentType);
        
    }
}
