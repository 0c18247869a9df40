/*
 * Runs the second-factor step of an AD FS sign-in across two requests that share state only
 * through the AD FS context. BeginAuthentication reads the machine settings, asks the
 * authenticator to start two-factor authentication, records the user's usable methods in a
 * SessionData and stores it serialized under SessionDataKey. TryEndAuthentication deserializes
 * that record on every post, so BeginAuthentication must have run first for the same context. A
 * push approved during a pushCheck poll is remembered in authenticatedPushChallenges, and the form
 * submit that follows consults it. Failures become ExternalAuthenticationException through
 * ToAdfsException, except that TryEndAuthentication shows a component's displayable error on the
 * form again.
 */
using Microsoft.IdentityServer.Web.Authentication.External;
using NLog;
using System;
using System.Net;
using System.Security.Claims;
using WELVALIA.Constants;
using WELVALIA.ExternalComponentCommon;
using WELVALIA.ExternalComponentCommon.TFA;
using WELVALIA.Services.Connector;
using WELVALIA.Services.Connector.ConnectionConfig;
using WELVALIA.Services.Interfaces.ApiDTOs;
using WELVALIA.Services.Interfaces.DTOs;

namespace WELVALIA.ADFSAdapter
{
    /// <summary>
    /// The AD FS external authentication provider: BeginAuthentication starts the second factor
    /// (SMS and push sent by the core) and shows the form; TryEndAuthentication checks the posted
    /// OTP, or the push the form's script asks about, and gives AD FS the authentication method
    /// claim. What the steps share is the serialized SessionData in the AD FS context.
    /// </summary>
    public class Adapter : IAuthenticationAdapter
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Carries the serialized SessionData in the AD FS context from BeginAuthentication to
        /// every TryEndAuthentication call.
        /// </summary>
        internal const string SessionDataKey = "alrilix_session";
        /// <summary>
        /// OtpPresentationForm uses these field names: OtpField names the text input, and
        /// PushCheckField is the field its script posts when polling, so renaming either one breaks
        /// the form.
        /// </summary>
        internal const string OtpField = "otp";
        internal const string PushCheckField = "pushCheck";
        private const string InternalErrorMessage = "An internal server error has occurred. Please try again.";

        private readonly MachineConfigManager machineConfigManager = new MachineConfigManager();
        /// <summary>
        /// Shared by all calls on this adapter instance: it holds the challenge ids whose push was
        /// approved during a poll, so the later form submit is accepted without an OTP.
        /// </summary>
        private readonly AuthenticatedPushChallenges authenticatedPushChallenges = new AuthenticatedPushChallenges();
        private readonly IAuthenticator authenticator = new AlrilixAuthenticator_External(
            new ComponentSettingsGetter_Simple(new ComponentRegistrationGetter_External(true)));

        public IAuthenticationAdapterMetadata Metadata
        {
            get { return new AdapterMetadata(); }
        }

        public void OnAuthenticationPipelineLoad(IAuthenticationMethodConfigData configData)
        {
            // Runs when AD FS loads the adapter, before any BeginAuthentication, so the default
            // connector configuration is in place for the later authenticator calls.
            Connector.SetDefaultConfig(ConfigCreator.CreateForAuthComponents(DefaultComponentTypes.ADFS, CompatibilityConstants.ADFS_ADAPTER));
        }

        public void OnAuthenticationPipelineUnload()
        {
        }

        public bool IsAvailableForUser(Claim identityClaim, IAuthenticationContext context)
        {
            // Every user is offered this provider; whether a second factor is really needed is
            // decided in BeginAuthentication.
            return true;
        }

        /// <summary>
        /// A disabled component, a whitelisted user or (when allowed) a user without 2FA needs no
        /// second factor: the form then only submits itself.
        /// </summary>
        public IAdapterPresentation BeginAuthentication(Claim identityClaim, HttpListenerRequest request, IAuthenticationContext context)
        {
            // The claim value is the user name that CreateUser turns into user and realm, in both
            // steps.
            var session = new SessionData { userName = identityClaim.Value };
            // Null when the core gave no settings (the manager has logged why).
            MachineConfig machineConfig = machineConfigManager.GetMachineConfig();
            if (machineConfig == null)
            {
                throw new ExternalAuthenticationException(InternalErrorMessage, context);
            }
            try
            {
                if (!machineConfig.Enabled)
                {
                    Logger.Debug("Component disabled - no second factor (user: {0})", session.userName);
                    session.secondFactorNotNeeded = true;
                }
                else
                {
                    // Starts the factors for the client's IP address. The push challenge id and
                    // identicon are read below from this unfiltered result, and the method flags
                    // from the filtered one.
                    StartTwoFactorResult result = authenticator.StartTwoFactorAuthentication(CreateUser(session),
                        request.RemoteEndPoint.Address.ToString(), true, true, DefaultComponentTypes.ADFS, false);
                    // The filtered result decides the rest: when Whitelisted is set, no second
                    // factor is asked for, and otherwise its successful types become the form's
                    // options.
                    StartTwoFactorResult uiResult = ResultUtils.FilterForUi(result, machineConfig.AllowNon2FaUsers, false);
                    session.secondFactorNotNeeded = uiResult.Whitelisted;
                    if (!session.secondFactorNotNeeded)
                    {
                        var types = uiResult.SuccessfulTwoFaTypes;
                        session.credentialOtpSms = types.Sms;
                        // Soft and hard tokens both appear as the generated-OTP option; for
                        // example, a user with only a hardware token gets credentialOtpGen true
                        // and credentialOtpSms false.
                        session.credentialOtpGen = types.SoftTokens || types.HardTokens;
                        // Push without a challenge id can't be checked.
                        session.credentialPush = types.SoftTokensPush && result.PushChallengeId != null;
                        session.pushChallengeId = result.PushChallengeId;
                        session.pushIdenticon = result.PushIdenticon;
                    }
                }
            }
            catch (Exception e)
            {
                // Any failure while starting aborts the sign-in with an AD FS error, and the
                // context is not written in that case.
                throw ToAdfsException(e, context);
            }
            // Written only after everything succeeded, so TryEndAuthentication finds a complete
            // session.
            context.Data[SessionDataKey] = session.Serialize();
            return new OtpPresentationForm(session, null);
        }

        /// <summary>
        /// Returns null with the claims when authenticated; the push state for the form's script
        /// when it asks (pushCheck); otherwise the form again with the error.
        /// </summary>
        public IAdapterPresentation TryEndAuthentication(IAuthenticationContext context, IProofData proofData, HttpListenerRequest request, out Claim[] claims)
        {
            claims = null;
            // The cast and Deserialize assume BeginAuthentication stored the session in this same
            // context.
            SessionData session = SessionData.Deserialize((string)context.Data[SessionDataKey]);
            // Matches the self-submitting form: nothing was posted to check, so the claim is
            // issued at once.
            if (session.secondFactorNotNeeded)
            {
                claims = CreateClaims();
                return null;
            }
            try
            {
                UserAndRealm user = CreateUser(session);
                // A poll from the form's script gets a state marker and never claims, so AD FS
                // keeps the page open until the script submits the form.
                if (proofData.Properties.ContainsKey(PushCheckField))
                {
                    PushChallengeResult pushResult = authenticator.CheckPushChallenge(user, session.pushChallengeId, DefaultComponentTypes.ADFS, false);
                    if (pushResult.Result == PushChallengeRes.Authorized)
                    {
                        // Remembered so that the form submit the script sends after this answer
                        // passes the check below.
                        authenticatedPushChallenges.Add(session.pushChallengeId);
                        return new JsResponseForm(JsResponseState.Authorized);
                    }
                    // NoChange keeps the script polling; any other result stops it without
                    // submitting.
                    return new JsResponseForm(pushResult.Result == PushChallengeRes.NoChange ? JsResponseState.Waiting : JsResponseState.Failed);
                }
                // The real submit after an approved push is accepted on the stored challenge id
                // alone, and no OTP is checked.
                if (session.pushChallengeId != null && authenticatedPushChallenges.Exists(session.pushChallengeId))
                {
                    claims = CreateClaims();
                    return null;
                }
                object otp;
                // otp stays null when the field was not posted (for example, the OTP section was
                // never opened), and the as cast also gives null for a non-string value;
                // Authenticate receives that null.
                proofData.Properties.TryGetValue(OtpField, out otp);
                if (authenticator.Authenticate(user, otp as string, DefaultComponentTypes.ADFS, false).Authenticated)
                {
                    claims = CreateClaims();
                    return null;
                }
                // A wrong OTP shows the form again with the same session, so the user can retry.
                return new OtpPresentationForm(session, AuthenticatorErrorHandling.GenericAuthFailedMessage);
            }
            catch (ExternalComponentException e)
            {
                // Errors the component marks as displayable stay on the form instead of ending the
                // sign-in.
                return new OtpPresentationForm(session, e.DisplayableMessage);
            }
            catch (Exception e)
            {
                throw ToAdfsException(e, context);
            }
        }

        public IAdapterPresentation OnError(HttpListenerRequest request, ExternalAuthenticationException ex)
        {
            // No session is passed, so the form shows only the message.
            return new OtpPresentationForm(null, ex.Message);
        }

        private static UserAndRealm CreateUser(SessionData session)
        {
            return WinUserRealmCreator.CreateFromUserString(session.userName, false);
        }

        private static Claim[] CreateClaims()
        {
            // The only claim returned is the authentication method that AdapterMetadata declares.
            return new[] { new Claim(ClaimTypes.AuthenticationMethod, AdapterMetadata.AuthenticationMethod) };
        }

        private static ExternalAuthenticationException ToAdfsException(Exception e, IAuthenticationContext context)
        {
            // Logs the full exception, but the user sees only a component's displayable message or
            // the generic text.
            Logger.Error(e, "Unable to authenticate");
            var componentException = e as ExternalComponentException;
            return new ExternalAuthenticationException(componentException != null ? componentException.DisplayableMessage : InternalErrorMessage, context);
        }
    }
}
