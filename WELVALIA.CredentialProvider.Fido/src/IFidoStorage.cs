/*
 * Keeps pending registration and login options under a byte-array request id; each
 * get-and-invalidate call removes its entry, so an id can be used once.
 */
using Fido2NetLib;
using Fido2NetLib.Objects;
using System.Collections.Concurrent;

namespace WELVALIA.CredentialProvider.Fido
{
    public interface IFidoStorage
    {
        void AddCredentialOptions(byte[] key, CredentialCreateOptions value);

        CredentialCreateOptions GetAndInvalidateCredentialOptions(byte[] key);

        void AddAssertionOptions(byte[] key, AssertionOptions value);

        AssertionOptions GetAndInvalidateAssertionOptions(byte[] key);
    }
}
