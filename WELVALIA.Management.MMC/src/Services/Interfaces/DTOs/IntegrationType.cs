/*
 * Lists integration kinds with lowercase text forms, e.g. OnPrem is "on-prem"; None is 0.
 */
using WELVALIA.Services.Interfaces.StringEnums;

namespace WELVALIA.Services.Interfaces.DTOs
{
    public enum IntegrationType
    {
        [StringValue("none")]
        None = 0,
        [StringValue("on-prem")]
        OnPrem = 1,
        [StringValue("cloud")]
        Cloud = 2
    }
}
