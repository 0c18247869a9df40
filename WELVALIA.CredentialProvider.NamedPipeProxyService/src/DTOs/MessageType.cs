/*
 * Message kinds identified by explicit, non-contiguous numeric codes: 5, 7, 9 and 16.
 */
namespace WELVALIA.CredentialProvider.NamedPipeProxyService.DTOs
{
    public enum MessageType
    {
        IsCoreOnline = 5,
        LoginScreenRequest = 7,
        InitializeRunAs = 9,
        RequestRunAs = 16
    }
}
