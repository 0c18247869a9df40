/*
 * Records one authentication attempt as a Core-component user event named "user_authentication",
 * with endpoint and outcome kept as properties.
 */
using  WELVALIA.Services.Interfaces.DTOs;
using WELVALIA.Services.Interfaces.StringEnums;

namespace WELVALIA.Services.Connector.Statistics.Auth
{
	public class UserAuthenticationEvent : UserEvent
	{
		private const string EndpointKey = "endpoint";
		private const string SuccessfulKey = "successful";

		public Endpoints Endpoint
        {
			get { return GetPropertyAsEnum<Endpoints>(EndpointKey); }
			private set { AddProperty(EndpointKey, value.GetStringValue()); }
		}

		/// <summary>
		/// Unlike Endpoint, this setter is public, so the outcome can be written again through
		/// AddProperty after construction.
		/// </summary>
		public bool Successful
        {
			get { return (bool)GetProperty(SuccessfulKey); }
			set { AddProperty(SuccessfulKey, value); }
		}

		public UserAuthenticationEvent(Endpoints authEndpoint, string username, bool successful)
			: base("user_authentication", WelvaliaComponents.Core, username)
		{
			Endpoint = authEndpoint;
			Successful = successful;
		}
	}
}
