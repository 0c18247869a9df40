/*
 * Holds a user's two-factor state: realm, AD account, enabled credential flags, stored
 * credentials, audit counters and manually entered contact details. Contact properties prefer the
 * manual value and fall back to the AD account when the manual value is null or empty.
 * Authentication outcomes update the audit counters, which drive the lockout check. The enabled
 * flags together with credential state decide which methods Construct2FATypes offers. Profiles
 * stored with another version are brought to DEFAULT_PROFILE_VERSION by DoProfileMigration.
 */
using System;
using System.Collections.Generic;

namespace WELVALIA.Core.Users
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using PhoneNumbers;
	using Realms.Storage;
	using Security;
	using WELVALIA.Services.Interfaces.ApiDTOs;
	using WELVALIA.Services.Interfaces.DTOs;
	using Auditing;
	using WELVALIA.Core.Services.Security;
	using WELVALIA.Core.Users.AD;
	using WELVALIA.Utilities.Collections;
	using WELVALIA.Utilities.Realms;
	using NLog;

	public class WELVALIAUserState
	{
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

		/// <summary>
		/// NeedMigration flags any other stored value, lower or higher, and migration resets the
		/// version to this one.
		/// </summary>
		public const int DEFAULT_PROFILE_VERSION = 1;

		#region Properties

		public int ProfileVersion { get; protected set; } = DEFAULT_PROFILE_VERSION;

		public RealmKey Realm { get; set; }

		public IADUserAccount AD { get; set; }

		public Audit Audit { get; set; }

		public Credentials Credentials { get; set; }

		public EnabledCredentials EnabledCredentials { get; set; }

		public WELVALIA.Services.Interfaces.DTOs.TokenTypes SoftTokenType { get; set; }

		public WELVALIAUserState UnconfirmedData { get; set; }

		#endregion Properties

		#region Clone

		/// <summary>
		/// Deep clone, so the copy shares no credential, audit or AD objects with the original.
		/// </summary>
		public WELVALIAUserState Copy()
		{
			return Force.DeepCloner.DeepClonerExtensions.DeepClone(this);
		}

		#endregion Clone

		#region Auth and Profile Migration

		public bool NeedMigration()
		{
			return ProfileVersion != DEFAULT_PROFILE_VERSION;
		}

		public void DoProfileMigration(IRealmStorage realmStorage)
		{
			// Versions below 1 with a JSON-backed AD account, in a realm whose sync is disabled,
			// move the phone number from the AD account into ManualPhoneNumber. The AD value must
			// be read before it is cleared. All other cases only get their version set.
			if (ProfileVersion < 1)
			{
				// 1 changes phone number from Type Json to Type DB
				if (AD is Json.InMemoryADUserAccount && realmStorage != null)
				{
					var realmSyncOptions = WELVALIA.Utilities.Realms.RealmSyncOptions.GetType(realmStorage.GetSyncOptions(Realm));

					if (realmSyncOptions == RealmSyncType.Disabled)
					{
						PhoneNumber = AD.PhoneNumber;
						AD.PhoneNumber = null;
					}
				}
			}

			// Set the profile version, which will save, to be this current version!
			ProfileVersion = DEFAULT_PROFILE_VERSION;
		}

		#endregion Auth and Profile Migration

		/// <summary>
		/// A phone recorded during authentication wins; otherwise the effective PhoneNumber, manual
		/// or AD, is passed through PhoneNumberParser.
		/// </summary>
		public string GetPushNotificationPhoneNumber()
		{
			if (string.IsNullOrEmpty(InternalPhoneNumber))
			{
				return PhoneNumberParser.Parse(PhoneNumber);
			}
			else
			{
				return InternalPhoneNumber;
			}
		}

		#region Phone Number

		/// <summary>
		/// Stores the phone set by the Authentication process as it needs to verify this
		/// It needs to store this internally while we wait for verification.
		/// </summary>
		public string InternalPhoneNumber { get; set; }

		public string ManualPhoneNumber { get; protected set; }

		/// <summary>
		/// If phone is a manual entry and different from AD data, will return that.
		/// </summary>
		public string PhoneNumber
		{
			get
			{
				// An empty manual value counts as unset, so setting null or "" makes the AD value
				// visible again; Email and Displayname follow the same rule.
				if (string.IsNullOrEmpty(ManualPhoneNumber))
				{
					return AD.PhoneNumber;
				}
				else
				{
					return ManualPhoneNumber;
				}
			}
			set
			{
				ManualPhoneNumber = value;
			}
		}

		public string ManualEmail { get; protected set; }

		/// <summary>
		/// If email is a manual entry and different from AD data, will return that.
		/// </summary>
		public string Email
		{
			get
			{
				if (string.IsNullOrEmpty(ManualEmail))
				{
					return AD.Email;
				}
				else
				{
					return ManualEmail;
				}
			}
			set
			{
				ManualEmail = value;
			}
		}

		public string ManualDisplayname { get; protected set; }

		public string Displayname
		{
			get
			{
				if (string.IsNullOrEmpty(ManualDisplayname))
				{
					return AD.Displayname;
				}
				else
				{
					return ManualDisplayname;
				}
			}
			set
			{
				ManualDisplayname = value;
			}
		}
		#endregion Phone Number

		/// <summary>
		/// If a user's ID and Phone Number looked valid in the VerifyPhoneNumber function,
		/// this will be set to true and will not query those AD fields again.  It only
		/// evaluates once.
		/// </summary>
		public bool ProvisionedWithCompleteId { get; set; }

		public SelfEnrollmentKey SelfEnrollmentKey { get; set; }

		/// <summary>
		/// True when any credential type is enabled.
		/// </summary>
		public bool WELVALIAEnabled { get { return EnabledCredentials.Any; } }

		public bool TwoFaLocked { get; set; }

		#region Auditing functions

		/// <summary>
		/// Stamps the time in UTC, adds one lifetime success and clears the consecutive-failure
		/// count that the lockout check reads.
		/// </summary>
		public void RegisterAuthenticationSuccess(string auditMessage="")
		{
			Logger.Debug("Registering Authentication success.  " + auditMessage);

			Audit.LastSuccessfulAuthentication = new Some<DateTime>(DateTime.UtcNow);
			Audit.LifetimeSuccesses = Audit.LifetimeSuccesses + 1;
			Audit.UnsuccessfulAttempts = 0;
		}

		/// <summary>
		/// Raises both the lifetime failure count and the consecutive failure count.
		/// </summary>
		public void RegisterAuthenticationFailure()
		{
			Logger.Debug("Registering Authentication failure...");

			Audit.LastFailedAuthentication = new Some<DateTime>(DateTime.UtcNow);
			Audit.LifetimeFailures = Audit.LifetimeFailures + 1;
			Audit.UnsuccessfulAttempts = Audit.UnsuccessfulAttempts + 1;
		}

		public void UpdateAuditResults(bool authenticated, string auditMessage="")
		{
			if (authenticated)
			{
				RegisterAuthenticationSuccess(auditMessage);
			}
			else
			{
				RegisterAuthenticationFailure();
			}
		}

		public void ResetUnsuccessfulCounter()
		{
			Audit.UnsuccessfulAttempts = 0;
		}

		#endregion Auditing functions

		/// <summary>
		/// Strictly above 10: after 10 straight failures this is false, and the 11th makes it true;
		/// any success resets the count to 0.
		/// </summary>
		public bool CheckIfAccountShouldBeLockedOut()
		{
			return Audit.UnsuccessfulAttempts > 10;
		}

		public string CanonicalName { get; set; }
		public List<WELVALIA.Core.Services.Security.JWTInstance> JwtTokens { get; set; }
		public List<UsedComponent> UsedComponents { get; set; }
		/// <summary>
		/// Counts this user alone. ActiveUsers rises when any credential is enabled, and each
		/// enabled kind raises its own counter once. For example, a user with SMS and hard tokens
		/// adds one each to ActiveUsers, SmsUsers and HardTokenUsers.
		/// </summary>
		public WELVALIA.Services.Interfaces.DTOs.UsageInfo GetUsage()
		{
			WELVALIA.Services.Interfaces.DTOs.UsageInfo stats = new WELVALIA.Services.Interfaces.DTOs.UsageInfo();

			if (WELVALIAEnabled)
				stats.ActiveUsers++;

			if (EnabledCredentials.SmsOtps)
				stats.SmsUsers++;

			if (EnabledCredentials.SomeOfMobileApp)
				stats.AppUsers++;

			if (EnabledCredentials.HardTokens)
				stats.HardTokenUsers++;

			if (EnabledCredentials.FIDO)
				stats.FIDOUsers++;

			return stats;
		}

		#region Helper functions

		/// <summary>
		/// True once the enabled soft token has authenticated or the enabled push credential has a
		/// counter above 0; a missing credential counts as unused.
		/// </summary>
		private bool MobileAppUsedSuccessfully()
		{
			return (EnabledCredentials.SoftTokens && Credentials.SoftToken.Map(credential => credential.HasAuthenticated).GetOrElse(() => false)) ||
				(EnabledCredentials.SoftTokensPush && Credentials.Push.Map(credential => credential.Counter > 0).GetOrElse(() => false));
		}

		/// <summary>
		/// A provisioning URL on the soft token credential marks that the app was sent; the result
		/// is null when there is no soft token.
		/// </summary>
		private string GetProvisioningUrl()
		{
			var softToken = Credentials.SoftToken.GetOrElse(() => null);
			return softToken?.ProvisioningUrl;
		}

		public bool HasPhoneNumber()
		{
			return !string.IsNullOrEmpty(PhoneNumber);
		}
		public bool HasEmail()
		{
			return !string.IsNullOrEmpty(Email);
		}
		/// <summary>
		/// The app is enabled but not yet sent, meaning there is no provisioning URL.
		/// </summary>
		public bool WaitingToSendApp()
		{
			return (EnabledCredentials.SomeOfMobileApp) && (string.IsNullOrEmpty(GetProvisioningUrl()));
		}

		public bool AppSent()
		{
			return (!string.IsNullOrEmpty(GetProvisioningUrl()));
		}

		/// <summary>
		/// The app was sent but has not yet been used successfully.
		/// </summary>
		public bool WaitingToUseApp()
		{
			return (EnabledCredentials.SomeOfMobileApp) && (!string.IsNullOrEmpty(GetProvisioningUrl())) && (!MobileAppUsedSuccessfully());
		}

		/// <summary>
		/// Needs a hard token credential with a non-empty serial number.
		/// </summary>
		public bool HardTokenAssigned()
		{
			return Credentials.HardToken.HasValue && !(string.IsNullOrEmpty(Credentials.HardToken.Value.HardTokenSerialNumber));
		}

		public bool HasFIDOCredentials()
		{
			return Credentials.FIDO.HasValue && Credentials.FIDO.Count() > 0;
		}

		public bool HasFIDOCredentialsForOrigin(string origin)
		{
			return Credentials.FIDO.HasValue && Credentials.FIDO.Count() > 0 && Credentials.FIDO.Value.Credentials.FindAll(c => c.Origin != null && c.Origin.Equals(origin)).Count > 0;
		}

		/// <summary>
		/// Only checked after the app was sent with push enabled; it is then true when the push
		/// credential is missing or has no public key.
		/// </summary>
		public bool PushPublicKeyMissing()
		{
			if ((EnabledCredentials.SoftTokensPush && !(string.IsNullOrEmpty(GetProvisioningUrl()))))
			{
				return !Credentials.Push.Map(credential => credential.PublicKey != null).GetOrElse(() => false);
			}
			return false;
		}

		public int NumberOfFidoCredentialsStored()
		{
			if (Credentials.FIDO.HasValue)
			{
				return Credentials.FIDO.Value.Credentials.Count;
			}
			else
			{
				return 0;
			}
		}

		#endregion Helper functions

		/// <summary>
		/// Returns an empty set when nothing is enabled. While SMS and an app method are enabled
		/// but the app has never been used successfully, SMS is offered alongside the enabled app
		/// methods. For example, SMS and soft tokens with no successful app login give Sms and
		/// SoftTokens; after the first soft token success only SoftTokens remain. Hard tokens and
		/// FIDO are added whenever they are enabled.
		/// </summary>
		public AuthenticationTypes Construct2FATypes()
		{
			var authTypes = new AuthenticationTypes();
			if (!WELVALIAEnabled)
			{
				return authTypes;
			}

			if (EnabledCredentials.SmsOtps && EnabledCredentials.SomeOfMobileApp && !MobileAppUsedSuccessfully())
			{
				// In order to get an individual user transition from sending SMSs to MobileApp, enable the use of both at the same time.
				authTypes.Sms = true;
				if (EnabledCredentials.SoftTokens)
				{
					authTypes.SoftTokens = true;
				}
				if (EnabledCredentials.SoftTokensPush)
				{
					authTypes.SoftTokensPush = true;
				}
			}
			else if (EnabledCredentials.SmsOtps && !MobileAppUsedSuccessfully())
			{
				authTypes.Sms = true;
			}
			else
			{
				// SMS is left out here once the app has been used successfully, even if SMS stays
				// enabled.
				if (EnabledCredentials.SoftTokens)
				{
					authTypes.SoftTokens = true;
				}
				if (EnabledCredentials.SoftTokensPush)
				{
					authTypes.SoftTokensPush = true;
				}
			}

			if (EnabledCredentials.HardTokens)
			{
				authTypes.HardTokens = true;
			}

			if (EnabledCredentials.FIDO)
			{
				authTypes.FIDO = true;
			}

			return authTypes;
		}

		/// <summary>
		/// Multi-line summary for logs; credentials appear only as presence flags.
		/// </summary>
		public override string ToString()
		{
			return "User Object for user: " + Environment.NewLine +
					$"- Username: {AD.Username} {Environment.NewLine}" +
					$"- WELVALIAEnabled: {WELVALIAEnabled} {Environment.NewLine}" +
					$"- Enabled: SMS: {EnabledCredentials.SmsOtps}, SoftToken: {EnabledCredentials.SoftTokens}, SoftTokenPush: {EnabledCredentials.SoftTokensPush}, HardToken: {EnabledCredentials.HardTokens} {Environment.NewLine}" +
					$"- AD Account Enabled: {AD.AccountEnabled}, AD Account Locked {AD.AccountLocked} {Environment.NewLine}" +
					$"- WELVALIA Account Locked {TwoFaLocked} {Environment.NewLine}" +
					$"- Credentials: SMS: {Credentials.SmsOtp.HasValue}, SoftToken: {Credentials.SoftToken.HasValue}, SoftTokenPush: {Credentials.Push.HasValue}, HardToken: {Credentials.HardToken.HasValue} {Environment.NewLine}" +
					$"- Internal phone: {InternalPhoneNumber} {Environment.NewLine}" +
					$"- Provisioned with complete ID: {ProvisionedWithCompleteId} {Environment.NewLine}" +
					$"- Self-enrollment key: {SelfEnrollmentKey != null} {Environment.NewLine}" +
					$"- Unconfirmed: {UnconfirmedData != null} {Environment.NewLine}";
		}
	}
}
