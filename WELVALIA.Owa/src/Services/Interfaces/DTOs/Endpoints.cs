using WELVALIA.Services.Interfaces.StringEnums;

namespace WELVALIA.Services.Interfaces.DTOs
{
    /// <summary>
    /// The endpoint an authentication came through, as a statistics event reports it.
    /// </summary>
    public enum Endpoints
    {
        [StringValue("owa")]
        Owa
    }
}
