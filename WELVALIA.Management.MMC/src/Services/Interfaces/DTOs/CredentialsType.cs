/*
 * Lists three credential kinds; CustomerCredentials is 0 and the default.
 */
namespace WELVALIA.Services.Interfaces.DTOs
{
    public enum CredentialsType
    {
        CustomerCredentials = 0,
        WebAdminCredentials = 1,
        ComponentCredentials = 2
    }
}
