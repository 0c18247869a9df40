using System.DirectoryServices.AccountManagement;

namespace WELVALIA.Utilities.Network {
    /// <summary>
    /// This encapsulates finding and verifying an AD Account in a domain.
    /// </summary>
    public interface IAlrilixAdAccount {
        /// <summary>
        /// Find’s the principal of this account in the given domain.
        /// Is not responsible for verifying the principals correctness.
        /// </summary>
        AuthenticablePrincipal GetPrincipal(PrincipalContext domainContext);
    }
}
