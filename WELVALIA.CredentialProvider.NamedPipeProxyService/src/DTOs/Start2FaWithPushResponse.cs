using WELVALIA.Services.Interfaces.DTOs;

namespace WELVALIA.CredentialProvider.NamedPipeProxyService.DTOs
{
    /// <summary>
    /// Represents the response for a TFA communication that supports interactive response to push messages.
    /// </summary>
    public class Start2FaWithPushResponse : Start2FaResponse
    {
        #region Constructors
        /// <summary>
        /// Instantiate DTO for the given two-factor authentication type without push details.
        /// </summary>
        public Start2FaWithPushResponse(TwoFactorAuthenticationTypes tfaType) : base(tfaType) { }

        /// <summary>
        /// Instantiate DTO used to notify credential provider that push response is expected or required.
        /// </summary>
        public Start2FaWithPushResponse(TwoFactorAuthenticationTypes tfaType, string pushChallengeId, string pushIdenticon, string pushOfflineCacheKey)
            : base(tfaType)
        {
            // Nulls passed here are stored as given; the getters turn them into empty strings on
            // read.
            PushChallengeId = pushChallengeId;
            PushIdenticon = pushIdenticon;
            PushOfflineCacheKey = pushOfflineCacheKey;
        }

        /// <summary>
        /// Instantiate DTO used to notify credential provider of errors.
        /// </summary>
        public Start2FaWithPushResponse(ErrorEnum error, string errorMessage) : base(error, errorMessage) { }
        #endregion

        private string _push_challenge_id;
        public string PushChallengeId
        {
            // The getter never returns null: a missing or null challenge id reads as an empty
            // string, so callers and serialization see "" rather than null, including on the error
            // and no-push constructors.
            get { return _push_challenge_id ?? string.Empty; }
            // The setter is private, so the push details are fixed by the constructor and cannot
            // change afterwards.
            private set { _push_challenge_id = value; }
        }

        private string _push_identicon;
        public string PushIdenticon
        {
            get { return _push_identicon ?? string.Empty; }
            private set { _push_identicon = value; }
        }

        private string _push_offline_cache_key;
        public string PushOfflineCacheKey
        {
            get { return _push_offline_cache_key ?? string.Empty; }
            private set { _push_offline_cache_key = value; }
        }
    }
}
