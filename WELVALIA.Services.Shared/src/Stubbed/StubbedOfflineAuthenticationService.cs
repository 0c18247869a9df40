/*
 * Stands in for offline authentication by forwarding each call to the IUserAuthenticationService
 * given to the constructor and wrapping its answers. No offline state is ever produced: the sync
 * results always carry null offline OTP hashes and a null recovery key. The last-used hashes,
 * cache key and hash salt arguments go unused.
 */
using WELVALIA.Services.Interfaces;
using WELVALIA.Services.Interfaces.DTOs;
using WELVALIA.Services.Interfaces.Services;
using NLog;

namespace WELVALIA.Services.Shared.Stubbed
{
  public class StubbedOfflineAuthenticationService : RetryableStubbedService, IOfflineAuthenticationService
  {
    private readonly IUserAuthenticationService _userAuthenticationService;
    private static readonly NLog.Logger Logger = LogManager.GetCurrentClassLogger();

    public StubbedOfflineAuthenticationService(IUserAuthenticationService userAuthenticationService)
    {
      // Stored without a null check, so if it is null every method fails on its first call into
      // it.
      _userAuthenticationService = userAuthenticationService;
    }

    public TwoFactorAuthenticationTypes StartTwoFactorAuthentication(string username, string ip, WhitelistComponent wlComponent)
    {
      Logger.Trace("StartTwoFactorAuthentication - forwarding to IUserAuthenticationService");
      return _userAuthenticationService.StartTwoFactorAuthentication(username, ip, wlComponent);
    }

    public Start2FaResult StartTwoFactorAuthenticationWithPush(string username, string ip, WhitelistComponent wlComponent, PushComponent pushComponent)
    {
      Logger.Trace("StartTwoFactorAuthenticationWithPush - forwarding to StartTwoFactorAuthentication");
      // The push component is dropped, and only the plain start path runs; its result is wrapped
      // in Start2FaResult.
      return new Start2FaResult(StartTwoFactorAuthentication(username, ip, wlComponent));
    }

    public TwoFactorAuthenticationTypes GetAuthenticationTypes(string username)
    {
      Logger.Trace("GetAuthenticationTypes - forwarding to IUserAuthenticationService");
      return _userAuthenticationService.GetAuthenticationTypes(username);
    }

    public TwoFactorAuthenticationTypes GetAuthenticationTypesWithPush(string username)
    {
      Logger.Trace("GetAuthenticationTypesWithPush - forwarding to IUserAuthenticationService");
      return _userAuthenticationService.GetAuthenticationTypesWithPush(username);
    }

    public AuthenticateAndSyncResult AuthenticateAndSync(LastUsedOfflineOtpHashes lastUsedOfflineOtps, string username, string computername, string otp, string offlineOtpsHashSalt, string callerName, string machineName, MrkComponent? mrkComponent)
    {
      Logger.Trace("Authenticate - forwarding to IUserAuthenticationService");
      // Arguments are reordered for the inner call: after the username come the OTP and then the
      // computer name, while the caller name, machine name and component pass through in order.
      AuthResult authenticationResult = _userAuthenticationService.Authenticate(username, otp, computername, callerName, machineName, mrkComponent);

      AuthenticateAndSyncResult result = new AuthenticateAndSyncResult
      {
        AuthenticationResult = authenticationResult,
        OfflineOtpHashes = null,
        MasterRecoveryKey = null
      };

      return result;
    }

    public PushChallengeAndSyncResult CheckPushChallengeAndSync(LastUsedOfflineOtpHashes lastUsedOfflineOtps, string username, string pushChallengeId, string offlineCacheKey, string computername, string offlineOtpsHashSalt, string callerName, string machineName, MrkComponent? mrkComponent)
    {
      // Only the username and challenge id are forwarded. The computer, caller, machine and
      // component arguments are ignored, and no trace is logged here.
      PushChallengeRes result = _userAuthenticationService.CheckPushChallenge(username, pushChallengeId);

      PushChallengeAndSyncResult resultAndSync = new PushChallengeAndSyncResult
      {
        PushChallengeResult = result,
        OfflineOtpHashes = null,
        MasterRecoveryKey = null
      };

      return resultAndSync;
    }
  }
}
