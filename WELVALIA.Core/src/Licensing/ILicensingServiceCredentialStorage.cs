/*
 * Keeps two credentials apart, a provisioning server identity and an ECP license identity. Each
 * has its own save, clear and Option-returning load.
 */
using WELVALIA.Core.Licensing.Interfaces;
using WELVALIA.Core.Thrift.Api;
using WELVALIA.Utilities.Collections;

namespace WELVALIA.Core.Licensing
{
    public interface ILicensingServiceCredentialStorage
    {
        void Save_Provisioning(ServerIdentity serverIdentity);
        Option<ServerIdentity> Load_Provisioning();
        void Clear_Provisioning();

        void Save_ECP(LicenseIdentity licenseIdentity);
        Option<LicenseIdentity> Load_ECP();
        void Clear_ECP();
    }
}
