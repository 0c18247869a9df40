using System;
using WELVALIA.Utilities.Collections;
using WELVALIA.Core.Users.Security;
using WELVALIA.Services.Interfaces.DTOs;

namespace WELVALIA.Core.Authentication
{
    /// <summary>
    /// Verifies a push signature against the challenge identified by pushChallengeId and returns
    /// the result together with the credential.
    /// </summary>
    public interface IPushAuthenticator
    {
        /// <summary>
        /// Authenticates user based on user input (credentials) and returns result
        /// </summary>
        /// <param name="pushCredential">PushSecurityCredential with received signature and additional information</param>
        /// <param name="ap">authentication parameters</param>
        /// <returns>authentication result</returns>
        Tuple<AuthResult, PushSecurityCredential> Authenticate(PushSecurityCredential pushCredential, CoreAuthParameters ap, string pushChallengeId);
    }

    public interface IMrkAuthenticator
    {

        /// <summary>
        /// Authenticates user based on user input (credentials) and returns result
        /// </summary>
        /// <param name="credentials">information about credentials</param>
        /// <param name="ap">authentication parameters</param>
        /// <returns>authentication result</returns>
        AuthResult Authenticate(Credentials credentials, CoreAuthParameters ap);
        /// <summary>
        /// Changes the stored MRK state for the user and component described by ap.
        /// </summary>
        void UpdateMrk(CoreAuthParameters ap);
        /// <summary>
        /// The length may depend on ap, so read it for each call rather than treating it as a
        /// constant.
        /// </summary>
        int GetMrkLength(CoreAuthParameters ap);
    }

    /// <summary>
    /// Chooses whether an SMS OTP send reports failures to the caller or only logs them.
    /// </summary>
    public enum SendSmsOtpActionType
    {
        SynchronousWithExceptions,
        /// <summary>
        /// The caller gets no exception in this mode, so a failed send is visible only in the log.
        /// </summary>
        AsynchronousLoggingExceptions,
    }
}
