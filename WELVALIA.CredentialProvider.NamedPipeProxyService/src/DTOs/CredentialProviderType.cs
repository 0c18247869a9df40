/*
 * Two provider kinds, RDP and Local, with the fixed numeric values 0 and 1.
 */
namespace WELVALIA.CredentialProvider.NamedPipeProxyService.DTOs
{
    public enum CredentialProviderType
    {
        RDP = 0,
        Local = 1
    }
}
