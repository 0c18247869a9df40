/*
 * Adds a username property to statistics events, stored through the base property store under the
 * key username.
 */
using System;

namespace WELVALIA.Services.Connector.Statistics
{
    public abstract class UserEvent : StatsEvent
    {
        private const string UsernameKey = "username";

        public string Username
        {
            get { return (string)GetProperty(UsernameKey); }
            private set { AddProperty(UsernameKey, value); }
        }

        protected UserEvent(string eventName, WelvaliaComponents component, String username) : base(eventName, component)
        {
            Username = username;
        }
    }
}

namespace WELVALIA.Services.Connector.Statistics.Aduc
{
    /// <summary>
    /// Subtypes supply only the event name and username; the component is fixed to AducPlugin.
    /// </summary>
    public abstract class AducEvent : UserEvent
    {
        protected AducEvent(string eventName, string username)
            : base(eventName, WelvaliaComponents.AducPlugin, username)
        {
        }
    }
}
