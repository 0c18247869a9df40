namespace WELVALIA.Core.Authentication
{
  using WELVALIA.Services.Interfaces.DTOs;
  using Users.Security;
  using Utilities;
  using WELVALIA.Utilities.Collections;

  /// <summary>
  /// Interface to access hard token authentication.
  /// </summary>
  public interface IHardTokenAuthenticator
  {
    /// <summary>
    /// Authenticates specified hard token against all existing hard token security credential.
    /// </summary>
    /// <param name="hardTokenCredential">Existing hard token security credential.</param>
    /// <param name="ap">Hard token otp etc.</param>
    /// <param name="modeAndCounter">Hard token slack.</param>
    /// <param name="serverTime">Server time required for time-based hard tokens.</param>
    /// <returns>Hard token authentication result.</returns>
    AuthResult Authenticate(HardTokenSecurityCredential hardTokenCredential, CoreAuthParameters ap, AuthenticationModeAndCounter modeAndCounter, long serverTime);

    /// <summary>
    /// Returns OTP length of specified hard token security credential.
    /// </summary>
    /// <param name="hardTokenCredential">Existing hard token security credential.</param>
    /// <returns>OTP length of specified hard token security credential.</returns>
    Option<int> GetOTPLength(HardTokenSecurityCredential hardTokenCredential);
  }
}
