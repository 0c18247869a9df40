/*
 * Saves, loads and clears one ServerIdentity; Load's Option may be empty.
 */
namespace WELVALIA.Core.Thrift
{
    using Api;
    using WELVALIA.Utilities.Collections;

    public interface IThriftProvisionServiceCredentialStorage
    {
        void Save(ServerIdentity serverIdentity);

        Option<ServerIdentity> Load();

        void Clear();
    }
}
