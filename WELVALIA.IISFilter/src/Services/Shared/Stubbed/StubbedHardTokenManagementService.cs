/*
 * Implements hard token management over a fixed list of four HOTP tokens that the constructor
 * builds. Reads return entries from that list. Delete, assign and revoke only log, and throw a
 * not-found exception when a serial, username or GUID equals "invalid"; they change nothing.
 * Resynchronization succeeds for one hard-coded OTP pair, and a PSKC import reports the same four
 * tokens as imported for any non-empty input.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELVALIA.Services.Interfaces.DTOs;
using WELVALIA.Services.Interfaces.Exceptions;
using WELVALIA.Services.Interfaces.Services;
using NLog;

namespace WELVALIA.Services.Shared.Stubbed
{
    public class StubbedHardTokenManagementService : RetryableStubbedService, IHardTokenManagementService
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// No method here ever modifies this list, but GetHardTokens and the import result hand out
        /// this same list object.
        /// </summary>
        private readonly IList<HardToken> _hardTokens;

        public StubbedHardTokenManagementService()
        {
            Logger.Info("Initialising stubbed hard token management service.");

            _hardTokens = new List<HardToken>
            {
                new HOTPHardToken
                {
                    SerialNumber = "1",
                    Manufacturer = "Acme Manufacturer 1",
                    Issuer = "Acme Issuer 1"
                },
                new HOTPHardToken
                {
                    SerialNumber = "2",
                    Manufacturer = "Acme Manufacturer 2",
                    Issuer = "Acme Issuer 2"
                },
                new HOTPHardToken
                {
                    SerialNumber = "3",
                    Manufacturer = "Acme Manufacturer 3",
                    Issuer = "Acme Issuer 3"
                },
                new HOTPHardToken
                {
                    SerialNumber = "4",
                    Manufacturer = "Acme Manufacturer 4",
                    Issuer = "Acme Issuer 4"
                }
            };
        }

        public HardToken GetHardToken(string hardTokenSerialNumber)
        {
            Logger.Trace("Stubbed get hard token for serial number '{0}'.", hardTokenSerialNumber);

            if (hardTokenSerialNumber == "invalid")
            {
                throw WelvaliaHardTokenNotFoundException.Construct(hardTokenSerialNumber);
            }

            // Any serial other than "invalid" returns the first token, serial "1". The requested
            // serial is never matched against the list.
            return _hardTokens[0];
        }

        public IList<HardToken> GetHardTokens()
        {
            Logger.Trace("Stubbed get hard tokens.");

            // Returns the internal list itself, not a copy, so a caller that changes it changes
            // what later calls see.
            return _hardTokens;
        }

        public IList<HardToken> GetAvailableHardTokens()
        {
            Logger.Trace("Stubbed get available hard tokens.");

            // The count is halved and rounded up: 4 / 2m = 2 gives 2, while 3 tokens would give
            // 1.5, rounded up to 2. Using decimal division avoids integer truncation before
            // rounding.
            int takeUpTo = (int)Math.Ceiling(_hardTokens.Count / 2m);
            // ToList builds a new list, unlike GetHardTokens, which returns the original.
            return _hardTokens.Take(takeUpTo).ToList();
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

            // The serial is checked before the username, so when both are "invalid" the token
            // error is the one thrown.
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
                // The exception is given the text "GUID: " followed by the value, rather than the
                // raw GUID.
                throw WelvaliaUserNotFoundException.Construct(String.Format("GUID: {0}", assignedUserGuid));
            }
        }

        public ResynchronizeResult ResynchronizeHardToken(string hardTokenSerialNumber, string firstOtp, string secondOtp)
        {
            Logger.Trace("Stubbed hard token resynchronisation for serial number '{0}'.", hardTokenSerialNumber);

            // Only this exact pair, in this order, succeeds. The serial number plays no part in
            // the result.
            if (firstOtp == "123456" && secondOtp == "654321")
            {
                return new ResynchronizeResult(true);
            }

            // Failure builds a new false result on each call.
            return ResynchronizeResult.Failure;
        }

        public HardTokenImportResult ImportHardTokensFromPskc(string pskcContents)
        {
            Logger.Trace("Stubbed hard token import from PSKC.");

            // Null or empty contents count as a failed import. The contents are never parsed.
            if (String.IsNullOrEmpty(pskcContents))
            {
                return HardTokenImportResult.Failure;
            }

            // Any non-empty text imports the same four tokens, and the result shares the internal
            // list.
            return new HardTokenImportResult
            {
                ImportSuccessful = true,
                ImportedHardTokens = _hardTokens
            };
        }
    }
}
