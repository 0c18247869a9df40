/*
 * Lists hash algorithm choices, with zero meaning none was specified.
 */
namespace WELVALIA.Core.Authentication.Otp
{
    public enum HashAlgorithmType {NotSpecified = 0, SHA1 = 1, SHA256 = 2, SHA512 = 3}
}
