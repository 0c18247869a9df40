/*
 * Fakes hard token management over four HOTP tokens built in each instance's constructor. Lookups
 * and imports hand back tokens from that list. Delete, assign and revoke only log, throw for the
 * value "invalid" and leave the list unchanged. Resynchronisation succeeds for one fixed pair of
 * codes only.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELVALIA.Services.Interfaces;
using WELVALIA.Services.Interfaces.DTOs;
using WELVALIA.Services.Interfaces.Exceptions;
using WELVALIA.Services.Interfaces.Services;
using NLog;

namespace WELVALIA.Services.Shared.Stubbed
{
  public class StubbedHardTokenManagementService : RetryableStubbedService, IHardTokenManagementService
  
  {
    private static readonly NLog.Logger Logger = LogManager.GetCurrentClassLogger();

    /// <summary>
    /// Filled once in the constructor and never changed by this class; GetHardTokens and successful
    /// imports return this same list object.
    /// </summary>
    private readonly IList<HardToken> _hardTokens;

    public StubbedHardTokenManagementService()
    {
      Logger.Info("Initialising stubbed hard token management service.");

      _hardTokens = new List<HardToken>
          {
            new HOTPHardToken{SerialNumber = "1", Manufacturer = "Acme Manufacturer 1", Issuer = "Acme Issuer 1"},
            new HOTPHardToken{SerialNumber = "2", Manufacturer = "Acme Manufacturer 2", Issuer = "Acme Issuer 2"},
            new HOTPHardToken{SerialNumber = "3", Manufacturer = "Acme Manufacturer 3", Issuer = "Acme Issuer 3"},
            new HOTPHardToken{SerialNumber = "4", Manufacturer = "Acme Manufacturer 4", Issuer = "Acme Issuer 4"}
          };
    }

    public HardToken GetHardToken(string hardTokenSerialNumber)
    {
      Logger.Trace("Stubbed get hard token for serial number '{0}'.", hardTokenSerialNumber);

      if (hardTokenSerialNumber == "invalid")
      {
        throw WelvaliaHardTokenNotFoundException.Construct(hardTokenSerialNumber);
      }

      // Every serial other than "invalid" returns the first seeded token, so the serial asked for
      // and the token returned can differ.
      return _hardTokens[0];
    }

    public IList<HardToken> GetHardTokens()
    {
      Logger.Trace("Stubbed get hard tokens.");
      return _hardTokens;
    }

    public IList<HardToken> GetAvailableHardTokens()
    {
      Logger.Trace("Stubbed get available hard tokens.");
      // Decimal division keeps the fraction before rounding up. Four tokens give 2; five would
      // give 3, where integer division would give 2.
      var halfAvailable =
        (int) Math.Ceiling((decimal) _hardTokens.Count/2);
      return _hardTokens.Take(halfAvailable).ToList();
    }

    public void DeleteHardToken(string hardTokenSerialNumber)
    {
      Logger.Trace("Stubbed delete hard token for serial number '{0}'.", hardTokenSerialNumber);
      if (hardTokenSerialNumber == "invalid")
      {
        throw WelvaliaHardTokenNotFoundException.Construct(hardTokenSerialNumber);
      }
    }

    public void AssignHardToken(string hardTokenSerialNumber, string username)
    {
      Logger.Trace("Stubbed assign hard token '{0}' to user '{1}'.", hardTokenSerialNumber, username);
      // The serial is checked before the username, so when both are "invalid" the token-not-found
      // exception is the one thrown.
      if (hardTokenSerialNumber == "invalid")
      {
        throw WelvaliaHardTokenNotFoundException.Construct(hardTokenSerialNumber);
      }
      if (username == "invalid")
      {
        throw WelvaliaUserNotFoundException.Construct(username);
      }
    }

    public void RevokeHardTokenFromUser(string username)
    {
      Logger.Trace("Stubbed hard token from user '{0}'.", username);
      if (username == "invalid")
      {
        throw WelvaliaUserNotFoundException.Construct(username);
      }
    }

    public void RevokeHardToken(string hardTokenSerialNumber, string assignedUserGuid)
    {
      Logger.Trace("Stubbed revoke hard token '{0}' from user with GUID '{1}'.", hardTokenSerialNumber, assignedUserGuid);
      if (hardTokenSerialNumber == "invalid")
      {
        throw WelvaliaHardTokenNotFoundException.Construct(hardTokenSerialNumber);
      }
      if (assignedUserGuid == "invalid")
      {
        // The not-found value carries a prefix, giving for example "GUID: invalid".
        throw WelvaliaUserNotFoundException.Construct(string.Format("GUID: {0}", assignedUserGuid));
      }
    }

    public ResynchronizeResult ResynchronizeHardToken(string hardTokenSerialNumber, string firstOtp, string secondOtp)
    {
      Logger.Trace("Stubbed hard token resynchronisation for serial number '{0}'.", hardTokenSerialNumber);
      // The serial is not checked. Success needs both codes to equal the fixed pair in this order,
      // and swapping them fails.
      if (firstOtp == "123456" && secondOtp == "654321")
      {
        return new ResynchronizeResult(true);
      }
      return ResynchronizeResult.Failure;
    }

    public HardTokenImportResult ImportHardTokensFromPskc(string pskcContents)
    {
      Logger.Trace("Stubbed hard token import from PSKC.");
      // Null or empty input fails. Any other text is not parsed and reports the four seeded tokens
      // as imported.
      if (string.IsNullOrEmpty(pskcContents))
      {
        return HardTokenImportResult.Failure;
      }
      return new HardTokenImportResult
      {
        ImportSuccessful = true,
        ImportedHardTokens = _hardTokens
      };
    }
  }
}
