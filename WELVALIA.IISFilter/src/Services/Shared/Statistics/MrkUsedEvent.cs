/*
 * A user statistics event named mrk_used from the Core component; it carries only the username.
 */
using WELVALIA.Services.Interfaces.DTOs;

namespace WELVALIA.Services.Shared.Statistics
{
    public class MrkUsedEvent : UserEvent
    {
        public MrkUsedEvent(string username) : base("mrk_used", WelvaliaComponents.Core, username)
        {
        }
    }
}
