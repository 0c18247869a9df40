namespace WELVALIA.Core.Users
{
    /// <summary>
    /// Used in successful authentications, so that user doesn't have to be refetched.
    /// </summary>
    class UserForAuthentication
    {
        /// <summary>
        /// Carries the loaded user and its state, so they can be reused after authentication.
        /// </summary>
        public WELVALIAUser User { get; set; }
        public WELVALIAUserState UserState { get; set; }
        public bool ConfirmingSelfEnrollment { get; set; }
    }
}
