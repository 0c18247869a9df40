/*
 * Serves the console's own two-factor login by calling the user authentication, system management
 * and component settings services directly, in the same process. Each authentication method passes
 * the user's realm and name, the component type and the stored machine name, and sets every caller
 * or component identity argument to null. Every service call except the component registration
 * runs inside an AuthenticatorErrorHandling wrapper. Authenticate and MakeAssertion give the
 * wrapper AuthResult.Failure as a fallback, and CheckPushChallenge gives it a DoNotAskAgain
 * result. Settings come from registering an internal component, and global settings are not
 * supported.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NLog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security;

using WELVALIA.Core.HardTokens;
using WELVALIA.ExternalComponentCommon.TFA;
using WELVALIA.Services.Interfaces;
using WELVALIA.ExternalComponentCommon;
using WELVALIA.Services.Interfaces.Services;
using WELVALIA.Services.Interfaces.ApiDTOs;
using WELVALIA.Services.Interfaces.DTOs;
using WELVALIA.ExternalComponentCommon.WebLoginScreen;

namespace WELVALIA.Core
{
	internal class AlrilixAuthenticator_Internal : IAuthenticator
	{
		private IUserAuthenticationService userAuthenticationService;
		private ISystemManagementService systemManagementService;
		private IComponentSettingsService componentSettingsService;
		/// <summary>
		/// Passed as the machine name to every user authentication call and to the component
		/// registration, so they all report the same host.
		/// </summary>
		private string machineName;

		public AlrilixAuthenticator_Internal(IUserAuthenticationService userAuthenticationService, ISystemManagementService systemManagementService, 
			IComponentSettingsService componentSettingsService, string machineName)
		{
			this.userAuthenticationService = userAuthenticationService;
			this.systemManagementService = systemManagementService;
			this.componentSettingsService = componentSettingsService;
			this.machineName = machineName;
		}

		public ComponentSettings GetComponentSettings(string componentType, Dictionary<String, string> additionalParams)
		{
			// The console registers itself as the "alrilixWebConsole" component on every call, so
			// settings are always fetched fresh and never cached here.
			var regResult = componentSettingsService.RegisterInternalComponent(componentType, "alrilixWebConsole", machineName, componentStartup: false);
			// Registration hands back the settings as part of its result; the registration itself
			// is discarded here.
			var settings = regResult.Settings;
			// Overrides whatever registration returned, so this component always reports that
			// users without 2FA are allowed.
			settings.AllowNon2FaUsers = true;
			return settings;
		}

		public LocalLoginSettings GetGlobalSettings(string componentType)
		{
			// A plain Exception, not a typed one, so a caller that asks an internal authenticator
			// for global settings fails at run time.
			throw new Exception("Internal components do not have global settings");
		}

		private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
		public StartTwoFactorResult StartTwoFactorAuthentication(UserAndRealm user, string ip, bool sendSms, bool sendPush, string componentType, bool confirmingEnrollment)
		{
            Logger.Debug("Starting 2FA for user {0} with ip {1} from component {2} (sendSms={3}, sendPush={4})", user, ip, componentType, sendSms, sendPush);
            return AuthenticatorErrorHandling.WithStart2FAErrorHandling(() => {
				// Both component arguments are null and skipAuthenticationTypeSpecificErrors is
				// true, so the service works from the user, IP and flags alone.
				var res =  userAuthenticationService.StartTwoFactorAuthenticationInternal(user.Realm, user.UserName, ip, wlComponent: null, pushComponent: null, sendSms: sendSms, 
					sendPush: sendPush, callerName: null, machineName: machineName, componentType: componentType, skipAuthenticationTypeSpecificErrors: true,
					confirmingEnrollment: confirmingEnrollment);
				// SuccessfulTwoFaTypes is logged so the debug log shows which methods the start
				// actually triggered for this user.
				Logger.Debug("TwoFactorAuthenticationTypes for user {0}: {1}", user, res.SuccessfulTwoFaTypes);
				return res;
			});
		}

		public AuthResult Authenticate(UserAndRealm user, string credential, string componentType, 
			bool generateSelfEnrollmentKey)
		{
			Logger.Debug("Authenticating an OTP for user {0}", user);
			return AuthenticatorErrorHandling.WithAuthenticateErrorHandling(() =>
			{
				// The credential is the one-time code from the log message above; no client
				// computer name is sent, only the server's machine name.
				var res = userAuthenticationService.AuthenticateInternal(user.Realm, user.UserName, credential, computername: null,
					callerName: null, machineName: machineName, mrkComponent: null, componentType: componentType,
					generateSelfEnrollmentKey: generateSelfEnrollmentKey);
				Logger.Debug("Authentication result for user {0}: {1}", user, res.Authenticated);
				return res;
			},
			() => AuthResult.Failure);
		}

		public PushChallengeResult CheckPushChallenge(UserAndRealm user, string pushChallengeId, string componentType, bool generateSelfEnrollmentKey)
		{
			Logger.Debug("Checking push challenge for user {0}", user);
			return AuthenticatorErrorHandling.WithAuthenticateErrorHandling(() =>
			{
				// pushChallengeId has to be the challenge created by an earlier
				// StartTwoFactorAuthentication call with sendPush set.
				var res = userAuthenticationService.CheckPushChallengeInternal(user.Realm, user.UserName, pushChallengeId, callerName: null, 
					machineName: machineName, componentType: componentType, generateSelfEnrollmentKey: generateSelfEnrollmentKey);
				return res;
			},
			() => new PushChallengeResult() { Result = PushChallengeRes.DoNotAskAgain });
		}

		public AuthResult MakeAssertion(UserAndRealm user, string clientResponse, string componentType, bool generateSelfEnrollmentKey)
		{
			Logger.Debug("Making FIDO assertion for user {0}", user);
			return AuthenticatorErrorHandling.WithAuthenticateErrorHandling(() =>
			{
				// offlineFido is null, so the assertion is checked online against the service for
				// this realm and user.
				var res = userAuthenticationService.MakeAssertion(user.Realm, user.UserName, clientResponse, callerName: null, machineName: machineName,
					componentType: componentType, generateSelfEnrollmentKey: generateSelfEnrollmentKey, offlineFido: null);
				return res;
			},
			() => AuthResult.Failure);
		}

		public string MakeCredentialOptions(UserAndRealm user, string displayName, string componentType)
		{
			Logger.Debug("Making FIDO credential options for user {0}", user);
			return AuthenticatorErrorHandling.WithFidoErrorHandling(() =>
			{
				// Returns the options as a string; FIDO errors go through their own wrapper, which
				// takes no fallback value.
				var res = userAuthenticationService.MakeCredentialOptions(user.Realm, user.UserName, displayName, callerName: null, machineName: machineName,
					componentType: componentType);
				return res;
			});
		}

		public SelfEnrollment_Result SelfEnroll(UserAndRealm user, string selfEnrollmentKey, SelfEnrollment_UserInput userInput, string componentType)
		{
			Logger.Debug("SelfEnroll for user {0}", user);
			return AuthenticatorErrorHandling.WithGenericErrorHandling(() =>
			{
				// The optional QR options are left null, leaving their choice to the
				// service.
				var res = userAuthenticationService.SelfEnroll(user.Realm, user.UserName, selfEnrollmentKey, userInput: userInput, callerName: null,
					qrImageFormat: null, qrOneBitPixel: null, qrSize: null, machineName: machineName, 
					componentType: componentType);
				return res;
			});
		}

		public PhoneNumberResult CheckPhoneNumber(string phoneNumber, string twoLetterIsoRegionName)
		{
			Logger.Debug("CheckPhoneNumber: {0}", phoneNumber);
			return AuthenticatorErrorHandling.WithGenericErrorHandling(() =>
			{
				// Needs no user or machine name; the number is checked only against the given
				// two-letter region.
				return systemManagementService.CheckPhoneNumber(phoneNumber, twoLetterIsoRegionName);
			});
		}
	}

}
