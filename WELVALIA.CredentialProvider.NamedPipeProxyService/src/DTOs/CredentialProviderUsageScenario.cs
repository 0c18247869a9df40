/*
 * Four usage scenarios, each with a fixed numeric value from 0 to 3.
 */
namespace WELVALIA.CredentialProvider.NamedPipeProxyService.DTOs
{
    public enum CredentialProviderUsageScenario
    {
        Standard = 0,
        UnlockWorkstation = 1,
        UAC = 2,
        UnlockWorkstation_Detected = 3
    }
}
