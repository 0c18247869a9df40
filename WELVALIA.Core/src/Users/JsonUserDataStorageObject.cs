using System;
using System.Collections.Generic;
using WELVALIA.Core.Services.Security;
using WELVALIA.Core.Users;
using WELVALIA.Core.Users.Security;
using WELVALIA.Services.Interfaces.ApiDTOs;
using WELVALIA.Services.Interfaces.DTOs;
using WELVALIA.Utilities.Collections;
using NLog;

namespace WELVALIA.Core.Users
{
    /// <summary>
    /// NEVER CHANGE THE FIELDS OF THIS CLASS because existing customers have JSON objects of this type that would
    /// require changes in the database.  Use ProfileVersion to keep track of different fields.
    /// </summary>
    public class JsonUserDataStorageObject 
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Anything built through this constructor starts with the default soft-token type and
        /// ProfileVersion 0 unless they are set afterwards.
        /// </summary>
        public JsonUserDataStorageObject()
        {
            SoftTokenType = TokenTypes.TOTP;
        }

        /// <summary>
        /// This builds a new profile from the default config. Credentials stay null, the lock flag
        /// is false, counters are zero, and ProfileVersion is 1.
        /// </summary>
        public JsonUserDataStorageObject(DefaultUserConfigCreator.Config defaultUserConfig)
            : this()
        {
            var enabledCredentials = defaultUserConfig.EnabledCredentials;

            SmsEnabled = enabledCredentials.SmsOtps;
            SoftTokensEnabled = enabledCredentials.SoftTokens;
            SoftTokensPushEnabled = enabledCredentials.SoftTokensPush;
            HardTokensEnabled = enabledCredentials.HardTokens;
            FidoEnabled = defaultUserConfig.EnabledCredentials.FIDO;
            SoftTokenType = defaultUserConfig.SoftTokenType; 

            ProfileVersion = 1;
        }

        /// <summary>
        /// To serialize.
        /// </summary>
        public JsonUserDataStorageObject(WELVALIAUserState user)
        {
            SmsEnabled = user.EnabledCredentials.SmsOtps;
            SoftTokensEnabled = user.EnabledCredentials.SoftTokens;
            SoftTokensPushEnabled = user.EnabledCredentials.SoftTokensPush;
            HardTokensEnabled = user.EnabledCredentials.HardTokens;
            FidoEnabled = user.EnabledCredentials.FIDO;

            // Each credential the user lacks is stored as a null property.
            SmsSecurityCredential = user.Credentials.SmsOtp.GetOrElse(() => null);
            MrkSecurityCredential = user.Credentials.Mrk.GetOrElse(() => null);
            PushSecurityCredential = user.Credentials.Push.GetOrElse(() => null);
            SoftTokenSecurityCredential = user.Credentials.SoftToken.GetOrElse(() => null);
            HardTokenSecurityCredential = user.Credentials.HardToken.GetOrElse(() => null);
            FidoSecurityCredential = user.Credentials.FIDO.GetOrElse(() => null);

            TwoFactorAuthIsLocked = user.TwoFaLocked;

            // Audit times that were never set are stored as null.
            LastFailedAuthentication = Option.ToNullable(user.Audit.LastFailedAuthentication);
            LastSuccessfulAuthentication = Option.ToNullable(user.Audit.LastSuccessfulAuthentication);
            LifetimeFailures = user.Audit.LifetimeFailures;
            LifetimeSuccesses = user.Audit.LifetimeSuccesses;
            UnsuccessfulAttempts = user.Audit.UnsuccessfulAttempts;

            InternalPhoneNumber = user.InternalPhoneNumber;
            ProvisionedWithCompleteId = user.ProvisionedWithCompleteId;

            SelfEnrollmentKey = user.SelfEnrollmentKey;
            ManualPhoneNumber = user.ManualPhoneNumber;
            SoftTokenType = user.SoftTokenType;

            ManualEmail = user.ManualEmail;
            ManualDisplayname = user.ManualDisplayname;

            ProfileVersion = user.ProfileVersion;
            // This is the same List instance as the user's, so later changes to either one show in
            // both until serialization.
            JwtTokens = user.JwtTokens; // NEW in V3.4 -> Here we use json objects and WCF does not. KEEP IN MIND WHEN CHANGING!!!!!
            UsedComponents = user.UsedComponents;

            // Unconfirmed data is converted recursively into a nested object of the same type; a
            // null stays null.
            if (user.UnconfirmedData != null)
            {
                UnconfirmedData = new JsonUserDataStorageObject(user.UnconfirmedData);
            }
        }

        #region Fields to be serialized
        /// <summary>
        /// Enabled techniques:
        /// </summary>
        public bool SmsEnabled { get; set; }
        public bool SoftTokensEnabled { get; set; }
        public bool SoftTokensPushEnabled { get; set; }
        public bool HardTokensEnabled { get; set; }

        public bool FidoEnabled { get; set; }

        /// <summary>
        /// True if locked because of too many failes 2FA attempts, false otherwise.
        /// </summary>
        public bool TwoFactorAuthIsLocked { get; set; }

        /// <summary>
        /// Informational.
        /// </summary>
        public string InternalPhoneNumber { get; set; }
        /// <summary>
        /// Informational.
        /// </summary>
        public bool ProvisionedWithCompleteId { get; set; }

        /// <summary>
        /// For future use.
        /// </summary>
        public PushSecurityCredential PushSecurityCredential { get; set; }

        public MrkSecurityCredential MrkSecurityCredential { get; set; }

        /// <summary>
        /// USed for SMS one-time password (OTP) credentials.
        /// </summary>
        public SmsSecurityCredential SmsSecurityCredential { get; set; }

        /// <summary>
        /// USed for soft tokens.
        /// </summary>
        public SoftTokenSecurityCredentialBase SoftTokenSecurityCredential { get; set; }

        /// <summary>
        /// Used for hardware tokens.
        /// </summary>
        public HardTokenSecurityCredential HardTokenSecurityCredential { get; set; }

        public FidoSecurityCredential FidoSecurityCredential { get; set; }

        public DateTime? LastSuccessfulAuthentication { get; set; }

        public DateTime? LastFailedAuthentication { get; set; }

        public long LifetimeSuccesses { get; set; }

        public long LifetimeFailures { get; set; }

        public long UnsuccessfulAttempts { get; set; }

        /// <summary>
        /// {
        ///     Assuming times to be UTC if set to true. Local time otherwise.
        /// }
        /// </summary>
        public bool? ExternalLastAuthenticationTimesAreUtc { get; set; }

        /// <summary>
        /// {
        ///     A key that can be used to enroll credentials for the user when SELF_ENROLLED is being used.
        /// }
        /// </summary>
        public SelfEnrollmentKey SelfEnrollmentKey { get; set; }

        public string ManualPhoneNumber { get; set; }
        public string ManualEmail { get; set; }
        public string ManualDisplayname { get; set; }

        public TokenTypes SoftTokenType { get; set; }

        /// <summary>
        /// Records which field layout a stored object follows. The default-config constructor sets
        /// it to 1.
        /// </summary>
        public int ProfileVersion { get; set; }

        public JsonUserDataStorageObject UnconfirmedData { get; set; }

        public List<JWTInstance> JwtTokens { get; set; }

        public List<UsedComponent> UsedComponents { get; set; }

        #endregion

        /// <summary>
        /// Only the enabled methods and the lock state are written out; credentials, phone numbers
        /// and token ids are left out.
        /// </summary>
        public override string ToString()
        {

            var output =
            string.Empty +
            string.Format("- Enabled: SMS: {0}, SoftToken: {1}, SoftTokenPush: {2}, HardToken: {3}, FIDO: {4} \r\n", SmsEnabled, SoftTokensEnabled, SoftTokensPushEnabled, HardTokensEnabled, FidoEnabled) +
            string.Format("- WELVALIA Account Locked {0} \r\n", TwoFactorAuthIsLocked);
                        
            return output;
        }
    }
}
