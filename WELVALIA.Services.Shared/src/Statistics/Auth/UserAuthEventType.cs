using WELVALIA.Services.Interfaces.StringEnums;

namespace WELVALIA.Services.Shared.Statistics.Auth
{
    /// <summary>
    /// The endpoint a user authenticated through; the string value is the event's endpoint text.
    /// </summary>
    public enum UserAuthEventType
    {
        [StringValue("iis_filter")]
        IISFILTER,
        [StringValue("rdp_credential_provider")]
        RdpCredentialProvider,
        [StringValue("local_credential_provider")]
        LocalCredentialProvider
    }
}
