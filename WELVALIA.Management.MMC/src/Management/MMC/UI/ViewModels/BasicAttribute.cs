/*
 * Plain data holder that pairs a name with a MessageType scope.
 */
using WELVALIA.Services.Interfaces.DTOs;

namespace WELVALIA.Management.MMC.UI.ViewModels
{
    public class BasicAttribute
    {
        public string Name { get; set; }

        public MessageType Scope { get; set; }
    }
}
