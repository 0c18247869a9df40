/*
 * Answers licensing calls from a fixed table of usernames, one shared password, constants and
 * random values. Activate, Reactivate and the state queries share two fields, the activation flag
 * and the activated username, and every read or write of them happens under _lock. The detail
 * query builds a fresh random LicenseState on each call. Activate must succeed before
 * GetLicenseInfo and UpdateLicenseInfo return instead of throwing.
 */
using System;
using System.Collections.Generic;
using WELVALIA.Services.Interfaces.DTOs;
using WELVALIA.Services.Interfaces.Exceptions;
using WELVALIA.Services.Interfaces.Services;

namespace WELVALIA.Services.Shared.Stubbed
{
    public class StubbedLicensingServce : RetryableStubbedService, ILicensingService
    {
        // username / password
        // "awk" => Valid
        // "limited" => ErrorExpired
        // "disabled" => ErrorGeneric
        private readonly Dictionary<string, LicenseStatus> _licenses = new Dictionary<string, LicenseStatus>
                                                                           {
                                                                               {"awk", LicenseStatus.Valid},
                                                                               {"limited", LicenseStatus.ErrorExpired},
                                                                               {
                                                                                   "disabled",
                                                                                   LicenseStatus.ErrorGeneric
                                                                               }
                                                                           };

        /// <summary>
        /// The same password is accepted for every username in _licenses.
        /// </summary>
        private const string TestPassword = "barbar";

        /// <summary>
        /// Only ever set together with _isActivated = true and only to a key of _licenses, so the
        /// lookup in GetLicenseStateSummary cannot miss.
        /// </summary>
        private string _licenseUsername;
        private bool _isActivated;
        /// <summary>
        /// Guards _isActivated and _licenseUsername so the pair is written and read as one unit.
        /// </summary>
        private object _lock = new object();

        public StubbedLicensingServce() {}

        public string GetServerVersion()
        {
            return "Licensing Stub 1.0";
        }

        public void Activate(string username, string password)
        {
            // The dictionary is never changed after construction, so this check needs no lock; a
            // null username makes ContainsKey throw ArgumentNullException before the password is
            // compared.
            if (_licenses.ContainsKey(username) && password == TestPassword)
            {
                lock (_lock)
                {
                    // activation is necessary and stored for permanently (as far as app is concerned)
                    _isActivated = true;
                    _licenseUsername = username;
                }
            }
            else
            {
                // An unknown username and a wrong password take the same path, so the caller
                // cannot tell them apart.
                throw new WelvaliaFailedActivationException();
            }
        }

        public LicenseStatus GetLicenseStateSummary(bool forceUpdate)
        {
            lock (_lock)
            {
                // Example: after Activate("limited", "barbar") this returns ErrorExpired; before
                // any activation, or after Reactivate, it returns Valid.
                return _isActivated ? _licenses[_licenseUsername] : LicenseStatus.Valid;
            }
        }

        /// <summary>
        /// Shared by randomLicenseState and randomInt across all instances.
        /// </summary>
        private static Random rand = new Random();

        /// <summary>
        /// Provides a random license state to ensure all code paths in the UI are hit.
        /// 50% Valid
        /// 20% Expired, 10% Extreme
        /// 10% ErrorExpired, 10% ErrorGeneric
        /// </summary>
        /// <returns>random license state</returns>
        public LicenseStatus randomLicenseState()
        {
            double operationSucceeds = rand.NextDouble();

            // NextDouble lies in [0, 1) and the checks run from the highest threshold down, so a
            // boundary value falls to the lower band: exactly 0.5 gives Expired, exactly 0.3 gives
            // Extreme, and exactly 0.1 gives ErrorGeneric.
            if (operationSucceeds > 0.5)
            {
                return LicenseStatus.Valid;
            }
            if (operationSucceeds > 0.3)
            {
                return LicenseStatus.Expired;
            }

            if (operationSucceeds > 0.2)
            {
                return LicenseStatus.Extreme;
            }
            if (operationSucceeds > 0.1)
            {
                return LicenseStatus.ErrorExpired;
            }

            return LicenseStatus.ErrorGeneric;
        }

        public static int randomInt(int max)
        {
            // 1 - NextDouble lies in (0, 1], so the truncated result runs from 0 to max inclusive;
            // with max 100 and a draw of 0.255 the product is 74.5, giving 74.
            return (int) ((1 - rand.NextDouble()) * max);
        }


        public LicenseState GetLicenseStateDetail(bool forceUpdate)
        {
            // Expiry falls between today and 360 days ahead, in local time.
            DateTime expiryDate = DateTime.Now + TimeSpan.FromDays(randomInt(360));

            int maxSmsCredits = Math.Max(randomInt(100), 0);
            // The two draws are independent; with maxSmsCredits 30 the usage shows 70 active
            // users, while useSmsCredits becomes the license's SmsCredits.
            int useSmsCredits = Math.Max(randomInt(100), 0);
            var usageInfo = new UsageInfo
                                {ActiveUsers = 100 - maxSmsCredits, AppUsers = 50, SmsUsers = 50};

            // Each constraint gets its own random status, so the three can disagree within one
            // result; all messages are empty strings.
            var licenseState = new LicenseState(
                new LicenseInfo {ExpiryDate = expiryDate, MaxUsers = 100, SmsCredits = useSmsCredits}, usageInfo,
                new LicenseParameterState(randomLicenseState(), LicenseConstraint.ActiveUsers, ""),
                new LicenseParameterState(randomLicenseState(), LicenseConstraint.AppUsers, ""),
                new LicenseParameterState(randomLicenseState(), LicenseConstraint.SmsUsers, ""));
            return licenseState;
        }

        public LicenseInfo GetLicenseInfo()
        {
            lock (_lock)
            {
                if (_isActivated)
                {
                    // Fixed values returned whenever activated, whichever username was used.
                    return new LicenseInfo
                               {
                                   ExpiryDate = new DateTime(2012, 12, 12, 0, 0, 0, 0, DateTimeKind.Utc),
                                   MaxUsers = 999,
                                   SmsCredits = 9999
                               };
                }
                // Throwing inside lock still releases it as the stack unwinds.
                throw new WelvaliaLicenseNotActivatedException();
            }
        }

        public UsageInfo GetUsageInfo(bool forceUpdate)
        {
            return new UsageInfo {ActiveUsers = 9999, AppUsers = 9999, SmsUsers = 9999};
        }

        public void NotifyUsersAdded(UsageInfo added)
        {
            // Do nothing
        }

        public void NotifyUsersRemoved(UsageInfo removed)
        {
            // Do nothing
        }

        /// <summary>
        /// Credentials are not checked; clearing the flag makes GetLicenseInfo throw and the
        /// summary report Valid until Activate succeeds again.
        /// </summary>
        public void Reactivate(string username, string password)
        {
            lock (_lock)
            {
                _isActivated = false;
            }
        }

        public bool IsActivated()
        {
            lock (_lock)
            {
                return _isActivated;
            }
        }

        /// <summary>
        /// Delegates directly, so it throws the same not-activated exception before activation.
        /// </summary>
        public LicenseInfo UpdateLicenseInfo()
        {
            return GetLicenseInfo();
        }
    }
}
