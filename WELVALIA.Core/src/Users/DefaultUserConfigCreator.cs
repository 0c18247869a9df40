/*
 * Chooses which credentials a newly created user starts with and which soft token type they get.
 * An explicit override wins. Failing that, realms of type "auth" take their authentication types
 * from the stored default config, and all other realms start with every credential off. The soft
 * token type always comes from the stored config, so that config must be non-null even when an
 * override is given.
 */
using System;
using WELVALIA.Core.Users.Security;
using WELVALIA.Services.Interfaces.ApiDTOs;
using WELVALIA.Services.Interfaces.DTOs;
using WELVALIA.Utilities.Realms;
using NLog;

namespace WELVALIA.Core.Users
{
	/// <summary>
	/// Used to create user configurations
	/// </summary>
	public static class DefaultUserConfigCreator
	{
		/// <summary>
		/// Plain result holder that DatabaseUserStorage passes to JsonUserDataStorageObject when
		/// building a new profile.
		/// </summary>
		public class Config
		{
			public EnabledCredentials EnabledCredentials;
			public TokenTypes SoftTokenType;
		}

		private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

		/// <param name="defaultUserConfigFromStorage">The configuration stored in the database</param>
		/// <param name="enabledCredentialsOverride">Overriding enabled options (such as when creating multiple users in the UI)</param>
		static internal Config Create(RealmKey realm, DefaultUserConfig defaultUserConfigFromStorage, EnabledCredentials enabledCredentialsOverride = null)
		{
			var config = new Config();

			if (enabledCredentialsOverride != null)
			{
				Logger.Trace("Using enabledCredentialsOverride");
				config.EnabledCredentials = enabledCredentialsOverride;
			}
			else if (realm.Type == "auth")
			{
				Logger.Trace("Using default enabled credentials");
				config.EnabledCredentials = EnabledCredentials.FromAuthenticationTypes(defaultUserConfigFromStorage.AuthenticationTypes);
			}
			else
			{
				Logger.Trace("Using empty enabled credentials");
				config.EnabledCredentials = new EnabledCredentials(false, false, false, false, false);
			}

			config.SoftTokenType = defaultUserConfigFromStorage.SoftTokenType;

			return config;
		}
	}
}
