/*
 * Simulates licensing with an in-memory activation state and random figures. Activate accepts one
 * of three known usernames with a fixed password and remembers it; before that the summary reports
 * Ok, and afterwards it maps that username to a fixed status. GetLicenseInfo and UpdateLicenseInfo
 * need the activated state, while the detail view draws fresh random expiry, usage and
 * per-constraint status on every call. Reactivate only clears the flag, leaving the stored
 * username.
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
        /// Keys are the accepted activation usernames, matched case-sensitively; each maps to the
        /// status the summary reports once activated.
        /// </summary>
        private readonly Dictionary<String, LicenseStatus> _licenses = new Dictionary<String, LicenseStatus>
        {
            {"awk", LicenseStatus.Ok},
            {"limited", LicenseStatus.ViolationLimitedFunctionality},
            {"disabled", LicenseStatus.Disabled}
        };

        private const String TestPassword = "barbar";
        private String _licenseUsername;
        private Boolean _isActivated = false;

        public string GetServerVersion()
        {
            return "Licensing Stub 1.0";
        }

        public void Activate(string username, string password)
        {
            if (_licenses.ContainsKey(username) && password == TestPassword)
            {
                _isActivated = true;
                _licenseUsername = username;
                return;
            }
 
            // Unknown username or wrong password throws and leaves any earlier activation as it
            // was.
            throw new WelvaliaFailedActivationException();
        }

        public LicenseStatus GetLicenseStateSummary(Boolean forceUpdate)
        {
            if (!_isActivated)
            {
                return LicenseStatus.Ok;
            }

            // The lookup finds an entry because Activate sets the username only after its
            // ContainsKey check.
            return _licenses[_licenseUsername];
        }

        /// <summary>
        /// Shared by all instances and by the static randomInt.
        /// </summary>
        private static Random rand = new Random();

        /// <summary>
        /// Bands on one draw: above 0.5 Ok, above 0.3 Warning, above 0.2 full-functionality
        /// violation, above 0.1 limited violation, else Disabled; a draw of 0.25 gives
        /// ViolationFullFunctionality.
        /// </summary>
        public LicenseStatus randomLicenseState()
        {
            double i = rand.NextDouble();
            if (i > 0.5)
            {
                return LicenseStatus.Ok;
            }
            if (i > 0.3)
            {
                return LicenseStatus.Warning;
            }
            if (i > 0.2)
            {
                return LicenseStatus.ViolationFullFunctionality;
            }
            if (i > 0.1)
            {
                return LicenseStatus.ViolationLimitedFunctionality;
            }
            return LicenseStatus.Disabled;
        }

        public static int randomInt(int max)
        {
            // NextDouble lies in [0, 1), so the factor lies in (0, 1] and the truncated result
            // runs from 0 to max inclusive; with max 360 a draw of 0.5 gives 180.
            return (int)((1.0 - rand.NextDouble()) * max);
        }

        public LicenseState GetLicenseStateDetail(Boolean forceUpdate)
        {
            var expiryDayOffset = randomInt(360);
            var expiryDate = DateTime.Now + TimeSpan.FromDays(expiryDayOffset);
            // ActiveUsers below becomes 100 minus this draw, so a draw of 30 reports 70 active
            // users against MaxUsers 100.
            var activeUsers = Math.Max(randomInt(100), 0);
            var smsUsers = Math.Max(randomInt(100), 0);

            var licenseUsage = new UsageInfo
            {
                ActiveUsers = 100 - activeUsers,
                OtpUsers = 50,
                SmsUsers = 50
            };

            var licenseInfo = new LicenseInfo
            {
                ExpiryDate = expiryDate,
                MaxUsers = 100,
                SmsCredits = smsUsers
            };

            // Each constraint gets its own independent draw, so the three can disagree with each
            // other and with the summary.
            var luState = new LicenseParameterState(randomLicenseState(),LicenseConstraint.Users,"");
            var scState = new LicenseParameterState(randomLicenseState(), LicenseConstraint.SmsCredits, "");
            var edState = new LicenseParameterState(randomLicenseState(), LicenseConstraint.ExpiryDate, "");

            return new LicenseState(licenseInfo, licenseUsage, luState, scState, edState);
        }

        public LicenseInfo GetLicenseInfo()
        {

            if (_isActivated)
            {
                var licenseInfo = new LicenseInfo
                {
                    ExpiryDate = new DateTime(2012, 12, 12, 0, 0, 0, 0, DateTimeKind.Utc),
                    MaxUsers = 999,
                    SmsCredits = 9999
                };

                return licenseInfo;
            }

            // Reached before any successful Activate or after Reactivate.
            throw new WelvaliaLicenseNotActivatedException();
        }

        public UsageInfo GetUsageInfo(bool forceUpdate)
        {
            // Fixed figures, whatever forceUpdate is.
            var licenseUsage = new UsageInfo
            {
                ActiveUsers = 9999,
                OtpUsers = 9999,
                SmsUsers = 9999
            };

            return licenseUsage;
        }

        public void NotifyUsersAdded(UsageInfo added)
        {
        }

        public void NotifyUsersRemoved(UsageInfo removed)
        {
        }

        public void Reactivate(string username, string password)
        {
            // No credential check; the summary returns to Ok and GetLicenseInfo throws until
            // Activate succeeds again.
            _isActivated = false;
        }

        public Boolean IsActivated()
        {
            return _isActivated;
        }


        public LicenseInfo UpdateLicenseInfo()
        {
            // Delegates, so it throws in the same unactivated state.
            return GetLicenseInfo();
        }

      
    }
}
