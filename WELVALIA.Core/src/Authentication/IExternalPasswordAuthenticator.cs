/*
 * Declares realm password checks: an NTLM check returning an AuthResult and a plaintext check
 * returning a bool.
 */
using WELVALIA.Services.Interfaces.DTOs;

namespace WELVALIA.Core.Authentication
{
  public interface IExternalPasswordAuthenticator
  {
    AuthResult AuthenticateNtlmPassword(CoreAuthParameters ap, UserRealm_WithRegParams realm);
    bool AuthenticatePlaintextPassword(string username, string password, UserRealm_WithRegParams realm);
  }
}
