/*
 * Describes a token state change as an AducEvent named "token_state_changed" for a user, with
 * token type and enabled flag kept as properties.
 */
using  WELVALIA.Services.Interfaces.DTOs;
using WELVALIA.Services.Interfaces.StringEnums;

namespace WELVALIA.Services.Connector.Statistics.Aduc
{
	public class TokenStateChangedEvent : AducEvent
	{
		private const string TokenTypeKey = "token_type";
		private const string TokenStateKey = "token_state";

		public TokenTypes TokenType
        {
			get { return GetPropertyAsEnum<TokenTypes>(TokenTypeKey); }
			// The enum is stored by its string value and parsed back by GetPropertyAsEnum, so both
			// directions rely on that string mapping.
			private set { AddProperty(TokenTypeKey, value.GetStringValue()); }
		}

		public bool TokenEnabled
        {
			get { return (bool)GetProperty(TokenStateKey); }
			private set { AddProperty(TokenStateKey, value); }
		}

		public TokenStateChangedEvent(string username, TokenTypes tokenType, bool tokenEnabled)
			: base("token_state_changed", username)
		{
			TokenType = tokenType;
			TokenEnabled = tokenEnabled;
		}
	}
}
