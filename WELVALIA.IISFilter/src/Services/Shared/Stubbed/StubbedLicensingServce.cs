/*
 * A fake licensing service that keeps an in-memory activation flag and the licensed username.
 * Activate accepts only a username from the fixed license table together with the test password.
 * Later summary and info calls answer from that state under one lock, and Reactivate clears the
 * flag. The detail call instead returns a random expiry, random usage and random per-constraint
 * states on every call, while the usage info is constant and the notifications do nothing.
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
        /// <summary>
        /// Activate succeeds only when the password equals this value, whatever license status the
        /// username maps to.
        /// </summary>
        private const string TestPassword = "barbar";

        /// <summary>
        /// Maps each username that Activate accepts to the summary status reported after activating
        /// with it; any other username fails activation.
        /// </summary>
        private readonly Dictionary<string, LicenseStatus> _licenses = new Dictionary<string, LicenseStatus>
        {
            {"awk", LicenseStatus.Ok},
            {"limited", LicenseStatus.ViolationLimitedFunctionality},
            {"disabled", LicenseStatus.Disabled}
        };

        private string _licenseUsername;
        private bool _isActivated;

        public string GetServerVersion()
        {
            return "Licensing Stub 1.0";
        }

        /// <summary>
        /// Guards _isActivated and _licenseUsername together, so a summary reader never sees one of
        /// them updated without the other.
        /// </summary>
        private object _lock = new object();

        private static Random rand = new Random();


        public void Activate(string username, string password)
        {
            if (_licenses.ContainsKey(username) && password == TestPassword)
            {
                lock (_lock)
                {
                    _isActivated = true;
                    _licenseUsername = username;
                }
            }             
            else
            {
                throw new WelvaliaFailedActivationException();
            }
        }

        public LicenseStatus GetLicenseStateSummary(bool forceUpdate)
        {
            lock (_lock)
            {
                // The indexer cannot miss here, because only Activate sets _licenseUsername, and
                // it checks first that the name is a key in the table.
                return _isActivated ? _licenses[_licenseUsername] : LicenseStatus.LicenseRequired;
            }
        }

        /// <summary>
        /// Maps one uniform draw onto bands: above 0.5 gives Ok, above 0.3 Warning, above 0.2 a
        /// full-functionality violation, above 0.1 a limited violation, and anything lower
        /// Disabled. For example, 0.25 yields ViolationFullFunctionality.
        /// </summary>
        public LicenseStatus randomLicenseState()
        {
            double ran = rand.NextDouble();

            if (ran > 0.5)
                return LicenseStatus.Ok;
            if (ran > 0.3)
                return LicenseStatus.Warning;
            if (ran > 0.2)
                return LicenseStatus.ViolationFullFunctionality;
            if (ran > 0.1)
                return LicenseStatus.ViolationLimitedFunctionality;
            return LicenseStatus.Disabled;            
        }

        public static int randomInt(int max)
        {
            // NextDouble lies in [0, 1), so 1 minus it lies in (0, 1], and the truncated result
            // runs from 0 to max inclusive. With max 100, a draw of 0.995 gives 0.
            return (int)((1 - rand.NextDouble()) * max);
        }

        public LicenseState GetLicenseStateDetail(bool forceUpdate)
        {
            DateTime randExpiryDate = DateTime.Now + TimeSpan.FromDays(randomInt(360));

            int? randActive = Math.Max(randomInt(100), 0);
            int? randSmsCredits = Math.Max(randomInt(100), 0);

            // ActiveUsers is 100 minus a random value from 0 to 100, so it stays between 0 and the
            // fixed MaxUsers of 100.
            UsageInfo randUsage = new UsageInfo { ActiveUsers = 100 - (int)randActive, AppUsers = 50, SmsUsers =  50};

            return new LicenseState(
                new LicenseInfo { ExpiryDate = randExpiryDate, MaxUsers = 100, SmsCredits = (int)randSmsCredits },
                randUsage,
                new LicenseParameterState(randomLicenseState(), LicenseConstraint.Users, ""),
                new LicenseParameterState(randomLicenseState(), LicenseConstraint.SmsCredits, ""),
                new LicenseParameterState(randomLicenseState(), LicenseConstraint.ExpiryDate, "")
                );
        }




        public LicenseInfo GetLicenseInfo()
        {
            lock (_lock)
            {
                if (_isActivated)
                {
                    return new LicenseInfo
                    {
                        ExpiryDate = new DateTime(2012, 12, 12, 0, 0, 0, DateTimeKind.Utc),
                        MaxUsers = 999,
                        SmsCredits = 9999
                    };
                }
                else
                {
                    throw new WelvaliaLicenseNotActivatedException();
                }
            }
        }

        public UsageInfo GetUsageInfo(bool forceUpdate)
        {
            return new UsageInfo { ActiveUsers = 9999, AppUsers = 9999, SmsUsers = 9999 };
        }

        public void NotifyUsersAdded(UsageInfo added)
        {
        }

        public void NotifyUsersRemoved(UsageInfo removed)
        {
        }

        /// <summary>
        /// Ignores the credentials and only clears activation. After this, the summary reports
        /// LicenseRequired and GetLicenseInfo throws until Activate succeeds again.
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
        /// Delegates to GetLicenseInfo, so it throws the same not-activated exception.
        /// </summary>
        public LicenseInfo UpdateLicenseInfo()
        {
            return GetLicenseInfo();
        }
    }
}
