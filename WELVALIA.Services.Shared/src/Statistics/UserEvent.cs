// ReSharper disable CheckNamespace

namespace WELVALIA.Services.Shared.Statistics
// ReSharper restore CheckNamespace
{
    /// <summary>
    /// Base for events tied to a user; subclasses pass the event name, component and username
    /// through this constructor.
    /// </summary>
    public abstract class UserEvent : StatsEvent
    {
        public const string UsernameKey_NotSending = "username";

        protected UserEvent(string eventName, WelvaliaComponents component, string username) : base(eventName, component)
        {

        }
    }
}
