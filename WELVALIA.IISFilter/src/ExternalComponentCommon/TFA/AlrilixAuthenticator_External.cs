/*
 * Implements the authenticator contract for an external component by forwarding every two-factor
 * step to the remote authentication API reached through the Connector singleton. The steps covered
 * are starting 2FA, checking an OTP, polling a push challenge, FIDO assertion and credential
 * options, self-enrollment and phone checks. Each operation follows the same path: log, enter an
 * AuthenticatorErrorHandling wrapper, read the local user and machine name, then run the remote
 * call on a pool thread through ThreadHelper.InOtherThread. That call blocks until the reply
 * arrives and rethrows any failure into the wrapper. Component settings are not fetched here but
 * delegated to the injected settings getter.
 */
using System.Collections.Generic;
using System.Linq;
using WELVALIA.Constants;
using WELVALIA.Services.Interfaces.ApiDTOs;
using System.ServiceModel;
using WELVALIA.Services.Interfaces.DTOs;
using System.Security.Claims;
using NLog;
using WELVALIA.Services.Connector;

namespace WELVALIA.ExternalComponentCommon.TFA
{
    public class AlrilixAuthenticator_External : IAuthenticator
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Supplied by the constructor and used only by GetComponentSettings; the authentication
        /// calls go straight to the Connector and never consult it.
        /// </summary>
        private IComponentSettingsGetter settingsGetter;

        public AlrilixAuthenticator_External(IComponentSettingsGetter settingsGetter)
        {
            this.settingsGetter = settingsGetter;
        }


        public ComponentSettings GetComponentSettings(string componentType, Dictionary<string, string> additionalParams)
        {
            return settingsGetter.GetComponentSettings(componentType, additionalParams);
        }

        public StartTwoFactorResult StartTwoFactorAuthentication(UserAndRealm user, string ip, bool sendSms, bool sendPush, string componentType, bool confirmingEnrollment)
        {
            Logger.Debug("Starting 2FA for user {0} with ip {1} from component {2} (sendSms={3}, sendPush={4})",
                user, ip, componentType, sendSms, sendPush);

            return AuthenticatorErrorHandling.WithStart2FAErrorHandling(() =>
            {
                // Taken on the calling thread before the hand-off, so the user name reflects the
                // identity of the thread serving the request; a missing machine name throws here
                // and the remote call is never made.
                var machineAndUserName = Services.Connector.ComponentRegistrationHelper.GetUserNameAndMachineName();

                // InOtherThread waits without a timeout, so the request thread is held for as long
                // as the remote call takes; any exception it rethrows reaches the Start2FA error
                // wrapper.
                var startTwoFactorResult = ThreadHelper.InOtherThread(() =>
                    Services.Connector.Connector.Instance.ApiService_Authentication.StartTwoFactorAuthentication(
                    user.Realm, user.UserName, ip, sendSms, sendPush, machineAndUserName.UserName, machineAndUserName.MachineName, componentType, confirmingEnrollment,
                    Services.Connector.Connector.GetDefaultCompatibility()));

                Logger.Debug("TwoFactorAuthenticationTypes for user {0}: {1}", user, startTwoFactorResult.SuccessfulTwoFaTypes);
                return startTwoFactorResult;
            });
        }

        public AuthResult Authenticate(UserAndRealm user, string credential, string componentType, bool generateSelfEnrollmentKey)
        {
            Logger.Debug("Authenticating an OTP for user {0}", user);
            // The second delegate, which yields AuthResult.Failure, is handed to the wrapper
            // alongside the call; MakeAssertion passes the same one, while CheckPushChallenge
            // passes a DoNotAskAgain push result instead.
            return AuthenticatorErrorHandling.WithAuthenticateErrorHandling(() =>
            {
                var machineAndUserName = Services.Connector.ComponentRegistrationHelper.GetUserNameAndMachineName();

                // Unlike StartTwoFactorAuthentication, no compatibility descriptor is sent here;
                // the OTP credential goes to the server as given.
                var authResult = ThreadHelper.InOtherThread(() =>
                    Services.Connector.Connector.Instance.ApiService_Authentication.Authenticate(
                    user.Realm, user.UserName, credential, machineAndUserName.UserName, machineAndUserName.MachineName, componentType, generateSelfEnrollmentKey));

                Logger.Debug("Authentication result for user {0}: {1}", user, authResult.Authenticated);
                return authResult;
            }, () => AuthResult.Failure);
        }

        public PushChallengeResult CheckPushChallenge(UserAndRealm user, string pushChallengeId, string componentType, bool generateSelfEnrollmentKey)
        {
            Logger.Debug("Checking push challenge for user {0}", user);

            return AuthenticatorErrorHandling.WithAuthenticateErrorHandling(() =>
            {
                var machineAndUserName = Services.Connector.ComponentRegistrationHelper.GetUserNameAndMachineName();

                // Passes the push challenge id through unchanged and returns the server's result
                // without logging it.
                var startTwoFactorResult = ThreadHelper.InOtherThread(() =>
                     Services.Connector.Connector.Instance.ApiService_Authentication.CheckPushChallengeNew(
                    user.Realm, user.UserName, pushChallengeId, machineAndUserName.UserName, machineAndUserName.MachineName, componentType, generateSelfEnrollmentKey));

                return startTwoFactorResult;
            }, () => new PushChallengeResult
            {
                Result = PushChallengeRes.DoNotAskAgain
            });
        }

        public AuthResult MakeAssertion(UserAndRealm user, string clientResponse, string componentType, bool generateSelfEnrollmentKey)
        {
            Logger.Debug("Making FIDO assertion for user {0}", user);
            return AuthenticatorErrorHandling.WithAuthenticateErrorHandling(() =>
            {
                var machineAndUserName = Services.Connector.ComponentRegistrationHelper.GetUserNameAndMachineName();
                var authResult = ThreadHelper.InOtherThread(() =>
                    Services.Connector.Connector.Instance.ApiService_Authentication.MakeAssertion(
                    user.Realm, user.UserName, clientResponse, machineAndUserName.UserName, machineAndUserName.MachineName, componentType, generateSelfEnrollmentKey));

                return authResult;
            }, () => AuthResult.Failure);
        }

        public string MakeCredentialOptions(UserAndRealm user, string displayName, string componentType)
        {
            Logger.Debug("Making FIDO credential options for user {0}", user);
            // The returned string is exactly what the server produced for the FIDO credential
            // options; this method adds nothing to it, and failures go through the FIDO-specific
            // wrapper.
            return AuthenticatorErrorHandling.WithFidoErrorHandling(() =>
            {
                var machineAndUserName = Services.Connector.ComponentRegistrationHelper.GetUserNameAndMachineName();
                return ThreadHelper.InOtherThread(() =>
                    Services.Connector.Connector.Instance.ApiService_Authentication.MakeCredentialOptions(
                    user.Realm, user.UserName, displayName, machineAndUserName.UserName, machineAndUserName.MachineName, componentType));
            });
        }

        public SelfEnrollment_Result SelfEnroll(UserAndRealm user, string selfEnrollmentKey, SelfEnrollment_UserInput userInput, string componentType)
        {
            Logger.Debug("SelfEnroll for user {0}", user);
            return AuthenticatorErrorHandling.WithGenericErrorHandling(() => 
            {
                var machineAndUserName = Services.Connector.ComponentRegistrationHelper.GetUserNameAndMachineName();
                // Three fixed null arguments fill server parameters that this component never
                // supplies.
                return ThreadHelper.InOtherThread(() => Services.Connector.Connector.Instance.ApiService_Authentication.SelfEnroll(
                    user.Realm, user.UserName, selfEnrollmentKey, userInput, null, null, null, machineAndUserName.UserName, machineAndUserName.MachineName, componentType));
            });
        }

        public PhoneNumberResult CheckPhoneNumber(string phoneNumber, string twoLetterIsoRegionName)
        {
            Logger.Debug("CheckPhoneNumber: {0}", phoneNumber);
            // Goes to the public API service instead of the authentication service and sends no
            // user or machine name, so it needs no user context.
            return AuthenticatorErrorHandling.WithGenericErrorHandling(() =>
                ThreadHelper.InOtherThread(() => Services.Connector.Connector.Instance.ApiService_Public.CheckPhoneNumber(phoneNumber, twoLetterIsoRegionName)));
        }
    }
}
