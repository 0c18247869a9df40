/*
 * Resolves to an AuthenticablePrincipal inside a PrincipalContext that the caller supplies.
 */
using System.DirectoryServices.AccountManagement;

namespace WELVALIA.Utilities.Network {
    public interface IAlrilixAdAccount {
        AuthenticablePrincipal GetPrincipal(PrincipalContext domainContext);
    }
}
