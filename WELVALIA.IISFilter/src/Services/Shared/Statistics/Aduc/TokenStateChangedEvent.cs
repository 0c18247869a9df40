/*
 * Records a "token_state_changed" user event for a component and username, with the token type
 * stored by its string value and an enabled flag stored as a bool. Both values are set only
 * through the private setters in the constructor.
 */
using WELVALIA.Services.Interfaces.DTOs;
using WELVALIA.Services.Interfaces.StringEnums;

namespace WELVALIA.Services.Shared.Statistics.Aduc
{
    public class TokenStateChangedEvent : UserEvent
    {
        private const string TokenTypeKey = "token_type";
        private const string TokenStateKey = "token_state";

        public TokenTypes TokenType
        {
            // The string value stored by the setter is turned back into a TokenTypes value by
            // GetPropertyAsEnum.
            get { return this.GetPropertyAsEnum<TokenTypes>(TokenTypeKey); }
            private set { AddProperty(TokenTypeKey, value.GetStringValue()); }
        }

        public bool TokenEnabled
        {
            get { return (bool)GetProperty(TokenStateKey); }
            private set { AddProperty(TokenStateKey, value); }
        }

        /// <summary>
        /// The event name is fixed here. The component and username are passed on to UserEvent.
        /// </summary>
        public TokenStateChangedEvent(WelvaliaComponents component, string username, TokenTypes tokenType, bool tokenEnabled) : base("token_state_changed", component, username)
        {
            TokenType = tokenType;
            TokenEnabled = tokenEnabled;
        }
    }
}
