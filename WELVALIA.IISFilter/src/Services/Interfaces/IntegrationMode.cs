/*
 * Attaches the string values "1" and "2" to ActiveDirectory and Database.
 */
using WELVALIA.Services.Interfaces.StringEnums;

namespace WELVALIA.Services.Interfaces
{
    public enum IntegrationMode
    {
        [StringValue("1")]
        ActiveDirectory,
        [StringValue("2")]
        Database
    }
}
