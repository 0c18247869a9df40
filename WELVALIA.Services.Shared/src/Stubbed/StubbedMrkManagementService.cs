/*
 * Returns the same fixed recovery key for any non-empty computer key with a username other than
 * "invalid", and null otherwise. The component argument is ignored, and the second method behaves
 * identically, invalidating nothing.
 */
using WELVALIA.Services.Interfaces.DTOs;
using WELVALIA.Services.Interfaces.Services;
using NLog;

namespace WELVALIA.Services.Shared.Stubbed
{
  public class StubbedMrkManagementService : RetryableStubbedService, IMrkManagementService
  {
    private static readonly NLog.Logger Logger = LogManager.GetCurrentClassLogger();

    public StubbedMrkManagementService()
    {

    }

    public MRKwc GetMasterRecoveryKey(string userName, string computerKey, WELVALIA.Services.Interfaces.MrkComponent mrkComponent)
    {
      // The computer key is checked first, so an empty key gives null for every user.
      if (string.IsNullOrEmpty(computerKey))
      {
        return null;
      }
      if (userName == "invalid")
      {
        return null;
      }
      return new MRKwc { Key = "ABCD" };
    }


    public MRKwc GetMasterRecoveryKeyAndInvalidateAfterLogin(string userName, string computerKey, WELVALIA.Services.Interfaces.MrkComponent? mrkComponent)
    {
      if (string.IsNullOrEmpty(computerKey))
      {
        return null;
      }
      if (userName == "invalid")
      {
        return null;
      }
      return new MRKwc { Key = "ABCD" };
    }
  }
}
