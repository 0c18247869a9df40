/*
 * Checks an IP against the whitelist for a component type, and checks whether a string holds a
 * single IP.
 */
using WELVALIA.Services.Interfaces.DTOs;
using WELVALIA.Utilities;
using WELVALIA.Services.Interfaces.ApiDTOs;

namespace WELVALIA.Core.WhitelistFilter
{
    public interface IWhitelistFilter
    {
        bool IsInWhitelist(string ip, string componentType);
        bool IsOneIp(string ipOrList);

    }
}
