using NLog;

// ReSharper disable CheckNamespace
namespace WELVALIA.Services.Shared.Statistics
// ReSharper restore CheckNamespace
{
    /// <summary>
    /// Event raised by the core component when a recovery key is used; it carries no extra
    /// properties.
    /// </summary>
    public class MrkUsedEvent : UserEvent
    {
        public MrkUsedEvent(string username) : base("mrk_used", WelvaliaComponents.Core, username)
        {
        }
    }
}
