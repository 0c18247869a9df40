/*
 * Returns the state of a starting two-factor login: whether the user bypasses it, which
 * authentication types are configured, usable now or pending, what the user could still
 * self-enroll, and per-method data such as push challenge ID and identicon, FIDO assertion options
 * and an offline cache key. A client builds its prompt from SuccessfulTwoFaTypes and passes
 * PushChallengeId or OfflineCacheKey into follow-up calls.
 */
using WELVALIA.Services.Interfaces.ApiDTOs;
using System.Runtime.Serialization;
using System.ComponentModel;

namespace WELVALIA.Services.Interfaces.ApiDTOs
{
    //------------DTO-----------------
    [DataContract]
    public class StartTwoFactorResult
    {
        [DataMember]
        [Description(@"If the user is whitelisted, they should be logged in without entering second factor.")]
        public bool Whitelisted { get; set; }

        /// <summary>
        /// Nullable, unlike Whitelisted, so the result can leave 2FA status unset; readers must
        /// handle null as a third case.
        /// </summary>
        [DataMember]
        [Description(@"If 2FA (at least one authentication type) is enabled for the user. If enabled, user must be prompted for second factor. If disabled, the behavior can depend on the setting if non-2FA users should be allowed.")]
        public bool? TwoFactorAuthEnabled { get; set; }

        /// <summary>
        /// The three AuthenticationTypes members can differ, e.g. SMS present in AllTwoFaTypes but
        /// missing from SuccessfulTwoFaTypes after a failed send.
        /// </summary>
        [DataMember]
        [Description(@"Contains enabled authentication types for the user (as configured in the user profile).")]
        public AuthenticationTypes AllTwoFaTypes { get; set; }

        [DataMember]
        [Description(@"Contains authentication types currently usable for the user. Authentication types not usable during this logging in are left out (e.g. if SMS sending failed, SMS is excluded from the result). This value is recommended to be used to tell the user what they should enter and to build the correct GUI for login.")]
        public AuthenticationTypes SuccessfulTwoFaTypes { get; set; }

        [DataMember]
        [Description(@"Contains authentication types which, although not usable yet, will be usable after initialization.")]
        public AuthenticationTypes WaitingTwoFaTypes { get; set; }

        /// <summary>
        /// Same shape as elsewhere, so a null nested part means no enrollment is offered for that
        /// type.
        /// </summary>
        [DataMember]
        [Description(@"Information about authentication types which can be configured by the user.")]
        public SelfEnrollment_IncompleteData IncompleteAuthenticationTypes { get; set; }

        [DataMember]
        [Description(@"Send this to CheckPushChallenge to check if the push was approved by the user.")]
        public string PushChallengeId { get; set; }

        [DataMember]
        [Description(@"Identicon shown in the push notification on user's device. Should be shown in the authentication component GUI, so the user can verify if the push data is consistent (if the login is secure).")]
        public string PushIdenticon { get; set; }

        [DataMember]
        [Description(@"FIDO assertion options to be passed to the FIDO authenticator.")]
        public string AssertionOptions { get; set; }

        [DataMember]
        [Description(@"Used only for offline mode support (CheckPushChallengeAndSync, CheckPushChallengeAndSyncNew).")]
        public string OfflineCacheKey { get; set; }

        [DataMember]
        [Description(@"If this login will be used to confirm the previous self-enrollment (the login will operate only with the newly enrolled credential).")]
        public bool ConfirmingSelfEnrollment { get; set; }
    }
}
