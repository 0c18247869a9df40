/*
 * Fakes the authentication service with fixed answers. A single password literal passes, the
 * username "invalid" stands for an unknown user and throws WelvaliaUserNotFoundException, and
 * several lookups match one fixed sample value. The OWA path also accepts one-time codes from a
 * static per-user list, which is used up as codes are accepted. That list is the only state here
 * and is shared by every instance for the life of the process. Methods that only log and check for
 * "invalid" change nothing.
 */
using System;
using System.Collections.Generic;
using WELVALIA.Services.Interfaces;
using WELVALIA.Services.Interfaces.DTOs;
using WELVALIA.Services.Interfaces.Exceptions;
using WELVALIA.Services.Interfaces.Services;
using NLog;

namespace WELVALIA.Services.Shared.Stubbed
{
  public class StubbedAuthenticationService : RetryableStubbedService, IAuthenticationService
  {
    public AuthResult Authenticate(CoreAuthParameters ap)
    {
      // The username is ignored, and the result depends only on the password matching the fixed
      // literal.
      var result = new AuthResult { Authenticated = ap.Password == "Password123" };
      return result;
    }

    public AuthResult AuthenticateRadius(CoreAuthParameters ap)
    {
      throw new NotImplementedException();
    }

    public string GetSamAccountNameBySid(string sidString)
    {
      throw new NotImplementedException();
    }

    public string GetSamAccountNameByPrimarySmtpAddress(string smtpAddress)
    {
      // Lowercasing first makes the prefix test case-insensitive. Every address that does not
      // match throws not found, and a null address fails at ToLower with NullReferenceException.
      if (smtpAddress.ToLower().StartsWith("alicej@"))
      {
        return "AliceJ";
      }
      throw new WelvaliaUserNotFoundException();
    }

    private static readonly NLog.Logger Logger = LogManager.GetCurrentClassLogger();

    /// <summary>
    /// Because this is static, codes removed by AuthenticateOwa stay removed across instances until
    /// the process restarts; usernames are looked up case-sensitively.
    /// </summary>
    private static readonly Dictionary<string, IList<string>> ValidUserOtps = new Dictionary<string, IList<string>>
    {
      {"bob", new List<string>{"987654", "876543"}}
    };

    public AuthResult AuthenticateOwa(CoreAuthParameters ap)
    {
      // The checks run in this order: the "invalid" username throws before any password test, then
      // the fixed password succeeds for any user, and only after that are one-time codes tried.
      if (ap.Username == "invalid")
      {
        throw new WelvaliaUserNotFoundException();
      }

      if (ap.Password == "Password123")
      {
        return new AuthResult{Authenticated = true};
      }

      IList<string> otpsForUser;
      if (!ValidUserOtps.TryGetValue(ap.Username, out otpsForUser) || otpsForUser.Count == 0)
      {
        return new AuthResult { Authenticated = false };
      }

      // Only the first stored code is accepted, and it is removed on success, so codes work once
      // each and in order. With two codes, sending the second one first fails; sending the first
      // succeeds and makes the second the next valid code.
      if (otpsForUser.Count >= 1 && ap.Password == otpsForUser[0])
      {
        otpsForUser.RemoveAt(0);
        return new AuthResult { Authenticated = true };
      }
    
      return new AuthResult{Authenticated = false};
    }

    public AuthResult AuthenticatePushChallenge(CoreAuthParameters ap)
    {
      if (ap.Username == "invalid")
      {
        throw new WelvaliaUserNotFoundException();
      }

      // Apart from the "invalid" user, every push challenge is reported as not authenticated.
      return new AuthResult { Authenticated = false };
    }

    public UserProfile GetUserProfile(string username)
    {
      Logger.Trace("Stubbed get user profile for user: {0}", username);
      if (username == "invalid")
      {
        throw new WelvaliaUserNotFoundException();
      }

      // One fixed sample username gets a filled-in profile. Every other name except "invalid" gets
      // a mostly empty profile that echoes the given username.
      if (username == "alice")
      {
        return new UserProfile
        (
          true,
          false,
          false,
          true,
          "alice@example.com",
          null,
          new DateTime(2014, 1, 1),
          2L,
          6L,
          "2700000", 
          false,
          true,
          false,
          0L,
          "alice",
          string.Empty,
          true,
          string.Empty,
          false,
          string.Empty,
          false
        );
      }

      return new UserProfile
      (
        true,
        false,
        false,
        true,
        string.Empty,
        null,
        null,
        0L,
        0L,
        string.Empty,
        true,
        true,
        false,
        0L,
        username,
        string.Empty,
        false,
        string.Empty,
        false,
        string.Empty,
        false
      );
    }

    public UserProfile GetUserProfileByGuid(string userGuid)
    {
      Logger.Trace("Stubbed get user profile for GUID: {0}", userGuid);
      // Unlike GetUserProfile, there is no fallback profile, so any value other than the one
      // sample value throws not found.
      if (userGuid == "alice")
      {
        return new UserProfile
        (
          true,
          false,
          false,
          true,
          "alice@example.com",
          null,
          new DateTime(2014, 1, 1),
          2L,
          6L,
          "2700000",
          false,
          true,
          false,
          0L,
          "alice",
          string.Empty,
          true,
          string.Empty,
          false,
          string.Empty,
          false
        );
      }

      throw new WelvaliaUserNotFoundException();
    }

    public string Provision(string userName)
    {
      Logger.Trace("Stubbed provision for user: {0}", userName);
      if (userName == "invalid")
      {
        throw new WelvaliaUserNotFoundException();
      }

      // The same fixed URL is returned for every user except "invalid".
      return "http://localhost/p/install";
    }

    /// <summary>
    /// Does nothing and never throws, even for the "invalid" username.
    /// </summary>
    public void SendSmsOtp(string username)
    {
    }

    public void EnableSmsOtps(string username)
    {
      Logger.Trace("Stubbed enabled SMS OTPs for user: {0}", username);
      if (username == "invalid")
      {
        throw new WelvaliaUserNotFoundException();
      }
    }

    public void DisableSmsOtps(string username)
    {
      throw new NotImplementedException();
    }

    public void EnableStaticPassword(string username, string password)
    {
      throw new NotImplementedException();
    }

    public void DisableStaticPassword(string username)
    {
      throw new NotImplementedException();
    }

    public void EnableSoftTokens(string username)
    {
      throw new NotImplementedException();
    }

    public void DisableSoftTokens(string username)
    {
      throw new NotImplementedException();
    }

    public void EnableSoftTokensPush(string username)
    {
      throw new NotImplementedException();
    }

    public void DisableSoftTokensPush(string username)
    {
      throw new NotImplementedException();
    }

    public void EnableHardTokens(string username)
    {
      Logger.Trace("Stubbed enable hard tokens for user: {0}", username);
      if (username == "invalid")
      {
        throw new WelvaliaUserNotFoundException();
      }
    }

    public void DisableHardTokens(string username)
    {
      Logger.Trace("Stubbed disable hard tokens for user: {0}", username);
      if (username == "invalid")
      {
        throw new WelvaliaUserNotFoundException();
      }
    }

    public void Disable2Fa(string username)
    {
      Logger.Trace("Stubbed disable 2FA for user: {0}", username);
      if (username == "invalid")
      {
        throw new WelvaliaUserNotFoundException();
      }
    }

    public bool WelvaliaEnabled(string username)
    {
      throw new NotImplementedException();
    }

    public void UnlockUser(string username)
    {
      Logger.Trace("Stubbed unlock for user: {0}", username);
      if (username == "invalid")
      {
        throw new WelvaliaUserNotFoundException();
      }
    }
  }
}
