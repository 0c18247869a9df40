/*
 * Builds a LicenseState2 from the primary product instance (users, expiry, features) and the
 * secondary one (SMS credits) of a LicenseInfo. GetLicenseStateDetail runs one check per
 * constraint and uses fixed results when an instance is deactivated. GetLicenseStateSummary
 * reduces that detail to a single status. The user-limit and feature checks share the settings
 * provider with their timestamp readers. Each reads its grace-start timestamp, writes the current
 * time when a breach first appears, and clears it with an empty string once the breach ends. The
 * expiry and SMS checks are static and depend only on their arguments and the clock.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using WELVALIA.Services.Interfaces;
using WELVALIA.Utilities;
using WELVALIA.Core.Licensing.Interfaces;
using WELVALIA.Core.Settings;
using WELVALIA.Services.Interfaces.DTOs;
using WELVALIA.Services.Interfaces.StringEnums;
using WELVALIA.Utilities.Licensing;
using Newtonsoft.Json;
using NLog;

namespace WELVALIA.Core.Licensing
{
    /// <summary>
    /// Turns licence info into per-constraint states for users, SMS, expiry and the LIC_MODEL_1
    /// feature. Grace start times are kept in the Licensing settings scope, so reading a state can
    /// also write settings.
    /// </summary>
    public class LicenseStateReporter
    {
        private static Logger Logger = NLog.LogManager.GetCurrentClassLogger();
        /// <summary>
        /// This provider holds both grace timestamps under the Licensing scope. The readers use it,
        /// and the check methods write back through it.
        /// </summary>
        private ISettingsProvider _settings;

        public LicenseStateReporter(ISettingsProvider settings)
        {
            _settings = settings;
        }

        /// <summary>
        /// Returns null when the setting is empty, which is how CheckUsers marks that the limit is
        /// not exceeded. Otherwise the stored text is parsed by
        /// Pre27TimeHelper.FixTimes_LicUserLimit rather than by plain JSON deserialization.
        /// </summary>
        private DateTime? GetUserLimitTimestamp
        {
            get
            {
                string userLimitTimeString = _settings
                    .GetCoreSetting(SettingsScope.Licensing.GetStringValue(), "TimeThatUserLimitWasExceeded");

                return (String.IsNullOrEmpty(userLimitTimeString)) ?
                    (DateTime?)null :
                    Pre27TimeHelper.FixTimes_LicUserLimit(userLimitTimeString);
            }
        }

        /// <summary>
        /// Returns null when the setting is empty. A non-empty value is the JSON text written by
        /// CheckFeatures. Json.NET's default date parsing turns it into a boxed DateTime, which the
        /// cast requires.
        /// </summary>
        private DateTime? GetAlrilixFeatureOffTimestamp
        {
            get
            {
                string timestamp = _settings
                    .GetCoreSetting(SettingsScope.Licensing.GetStringValue(), "TimeThatAlrilixFeatureWasSwitchedOff");

                return (!string.IsNullOrEmpty(timestamp)) ?
                    (DateTime)JsonConvert.DeserializeObject(timestamp) :
                    (DateTime?)null;
            }
        }

        /// <summary>
        /// Reports on SMS only when some credits were granted; a totalCredits of 0 always gives Ok.
        /// The callback is only asked when credits are 10 or fewer. It runs twice when remaining is
        /// 0 and it returns false.
        /// </summary>
        private static LicenseParameterState2 CheckSms(uint remainingCredits, uint totalCredits, Func<bool> localOtpSmsUsersFunc)
        {
            if (totalCredits > 0)
            {
                if (remainingCredits == 0 && localOtpSmsUsersFunc())
                {
                    return new LicenseParameterState2(LicenseStatus.ViolationFullFunctionality, LicenseConstraint2.SmsCredits, "You have run out of OTP SMS credits.", null);
                }
                else if (remainingCredits <= 10 && localOtpSmsUsersFunc())
                {
                    // Example: 100 total with 95 consumed leaves 5 remaining. With the callback
                    // true, the message reads "5 credits remaining". The invariant culture keeps
                    // the number's format the same on every machine.
                    string message = string.Format("You are running low on OTP SMS credits. {0} credits remaining.", remainingCredits.ToString(CultureInfo.InvariantCulture));
                    return new LicenseParameterState2(LicenseStatus.Warning, LicenseConstraint2.SmsCredits, message, null);
                }
            }

            return LicenseParameterState2.GetOk(LicenseConstraint2.SmsCredits);
        }

        /// <summary>
        /// The first time the user count goes over the limit, the current time is stored as the
        /// grace start. Seven days later the state becomes ViolationLimitedFunctionality, whatever the overuse
        /// allowance is.
        /// </summary>
        private LicenseParameterState2 CheckUsers(uint currentUsers, uint licensedUsers)
        {
            // Read once before branching, so a timestamp written below is also the one used in the
            // messages.
            var userLimitTimestamp = GetUserLimitTimestamp;

            // Check user limit
            if (currentUsers > licensedUsers)
            {
                // Check grace for user limit overusage
                if (userLimitTimestamp == null)
                {
                    // On the first breach, the grace clock starts now and execution falls through
                    // to the allowance check. So the very first call can already return
                    // ViolationLimitedFunctionality.
                    userLimitTimestamp = DateTime.UtcNow;
                    _settings.SetCoreSetting(SettingsScope.Licensing.GetStringValue(),
                        "TimeThatUserLimitWasExceeded", JsonConvert.SerializeObject(userLimitTimestamp.Value));
                }
                else // grace has been exceeded
                {
                    // The test is strictly older than seven days before now, so at exactly seven
                    // days the allowance check below still decides.
                    if (userLimitTimestamp < DateTime.UtcNow - TimeSpan.FromDays(7))
                        return new LicenseParameterState2(LicenseStatus.ViolationLimitedFunctionality, LicenseConstraint2.Users, String.Format("You exceeded the user limit on {0}. Grace period has expired. Functionality is limited.", userLimitTimestamp.Value.ToShortDateString()));
                }

                // Within grace, usage up to the licensed count plus the overuse allowance keeps
                // full functionality. Example: 10 licensed users with an allowance of 2 gives
                // ViolationFullFunctionality at 12 users and ViolationLimitedFunctionality at 13.
                LicenseStatus licStatus = (currentUsers <= licensedUsers + LicenseOverusage.LicensedUsersOverusage(licensedUsers)) ?
                    LicenseStatus.ViolationFullFunctionality : LicenseStatus.ViolationLimitedFunctionality;

                return new LicenseParameterState2(licStatus, LicenseConstraint2.Users, String.Format("You have exceeded your user limit on {0}.", userLimitTimestamp.Value.ToShortDateString()));
            }
            else
            {
                // Writing an empty string makes the reader return null, so a later breach starts a
                // fresh seven-day grace.
                if (userLimitTimestamp != null) // a user has been deleted and the user limit is no longer exceeded.
                    _settings.SetCoreSetting(SettingsScope.Licensing.GetStringValue(), "TimeThatUserLimitWasExceeded", "");
            }

            // Check if close to user limit
            if (IsUsersCloseToLimit(licensedUsers, currentUsers))
            {
                return new LicenseParameterState2(LicenseStatus.Warning, LicenseConstraint2.Users, string.Format("You are close to your user limit ({0} of {1} users used).", currentUsers, licensedUsers));
            }

            return LicenseParameterState2.GetOk(LicenseConstraint2.Users);
        }

        /// <summary>
        /// CheckUsers calls this only when currentUsers is at most licensedUsers, so the unsigned
        /// subtraction cannot wrap. Example: 20 licensed users with an allowance of 2 warns from 18
        /// up to 20 users. Zero licensed and zero current users also warns, since 0 is at most any
        /// allowance.
        /// </summary>
        private static bool IsUsersCloseToLimit(uint licensedUsers, uint currentUsers)
        {
            uint overUsage = LicenseOverusage.LicensedUsersOverusage(licensedUsers);
            return licensedUsers - currentUsers <= overUsage;
        }

        public LicenseState2 GetLicenseStateDetail(LicenseInfo licenseInfo, ActivationType licenseActivationType, Func<bool> localOtpSmsUsersFunc)
        {
            // A deactivated primary instance skips the user, expiry and model-message checks, and
            // forces the feature state to Deactivated.
            LicenseParameterState2 users = (!licenseInfo.ProductInstance_Primary.Deactivated ? CheckUsers(licenseInfo.ProductInstance_Primary.Resource) : LicenseParameterState2.GetOk(LicenseConstraint2.Users));
            // SMS uses the secondary instance's own Deactivated flag, independently of the primary
            // instance.
            LicenseParameterState2 sms = (!licenseInfo.ProductInstance_Secondary.Deactivated ? CheckSms(licenseInfo.ProductInstance_Secondary.Resource, localOtpSmsUsersFunc) : LicenseParameterState2.GetOk(LicenseConstraint2.SmsCredits));
            // The LIC_MODEL_1 flag passed here is the same feature CheckFeatures looks for. When
            // it is present, expiry gives at worst Warning.
            LicenseParameterState2 expiry = (!licenseInfo.ProductInstance_Primary.Deactivated ? CheckExpiry(licenseInfo.ProductInstance_Primary.ExpiryDate, licenseInfo.ProductInstance_Secondary.ExpiryDate, licenseInfo.ProductInstance_Primary.Features.IndexOf("LIC_MODEL_1") != -1) : new LicenseParameterState2(LicenseStatus.Ok, LicenseConstraint2.ExpiryDate, "Unknown"));
            List<LicenseParameterState2> features = (!licenseInfo.ProductInstance_Primary.Deactivated ? CheckFeatures(licenseInfo.ProductInstance_Primary.Features, licenseInfo.ProductInstance_Primary.DisplayInfo.LicenseModelState) : new List<LicenseParameterState2>() { new LicenseParameterState2(LicenseStatus.Deactivated, LicenseConstraint2.Feature, "", "LIC_MODEL_1") });
            String licenseModelStateMessage = (!licenseInfo.ProductInstance_Primary.Deactivated ? LicenseModelStateMessage(licenseInfo.ProductInstance_Primary.DisplayInfo.LicenseModelState) : "");
            // A count that is not above zero is reported as 0; only a positive count is cast to
            // uint.
            uint consumedUsers = 0;
            if (licenseInfo.ProductInstance_Primary.ThisInstanceConsume > 0)
                consumedUsers = (uint)licenseInfo.ProductInstance_Primary.ThisInstanceConsume;

            LicenseState2 detail = new LicenseState2(
                licenseInfo,
                licenseActivationType,
                users,
                sms,
                expiry,
                features,
                licenseModelStateMessage,
                consumedUsers
            );

            return (detail);
        }

        public LicenseStatus GetLicenseStateSummary(LicenseInfo licenseInfo, ActivationType licenseActivationType, Func<bool> localOtpSmsUsersFunc)
        {
            // Builds the full detail, including any settings writes, and keeps only the Summary
            // that LicenseState2 exposes.
            return GetLicenseStateDetail(licenseInfo, licenseActivationType, localOtpSmsUsersFunc).Summary;
        }

        private LicenseParameterState2 CheckUsers(LicenseResource licenseResource)
        {
            // Users held offline count against the total along with consumed ones. Example: 8
            // consumed plus 3 offline against a total of 10 gives 11, which is over the limit.
            return CheckUsers((licenseResource.Consumed + licenseResource.Offline), licenseResource.Total);
        }

        private LicenseParameterState2 CheckSms(LicenseResource licenseResource, Func<bool> localOtpSmsUsersFunc)
        {
            // Remaining credits are clamped to 0 when consumption meets or exceeds the total, so
            // the unsigned subtraction never wraps.
            return CheckSms(licenseResource.Total > licenseResource.Consumed ? (uint)(licenseResource.Total - licenseResource.Consumed) : 0, licenseResource.Total, localOtpSmsUsersFunc);
        }

        /// <summary>
        /// With LIC_MODEL_1 on, an expired subscription is only Warning, and the
        /// message still says it has expired. The SMS expiry date is not used.
        /// </summary>
        private static LicenseParameterState2 CheckExpiry(DateTime? expiryDate_User, DateTime? expiryDate_SMS, bool alrilixFeatureOn)
        {
            if (expiryDate_User == null)
            {
                Logger.Warn("No subscription expiration date available.");

                return new LicenseParameterState2(LicenseStatus.Ok, LicenseConstraint2.ExpiryDate, "Unknown");
            }

            // Treats the expiry date as lasting until 23:59:59 of that day. Example: an expiry on
            // the 1st becomes the 1st at 23:59:59, so the subscription counts as expired only from
            // the next second.
            var expiryDate = expiryDate_User.Value.Add(new TimeSpan(0, 23, 59, 59));

            // Tiers are tested from most overdue to least, so the harshest matching tier wins.
            // With that expiry on the 1st: 3 days later gives ViolationFullFunctionality, 10 days
            // later ViolationLimitedFunctionality, and 31 days later Disabled. 29 days before
            // expiry gives Warning.
            if (expiryDate < DateTime.UtcNow - TimeSpan.FromDays(30))
            {
                // Service disabled
                return new LicenseParameterState2(alrilixFeatureOn ? LicenseStatus.Warning : LicenseStatus.Disabled, LicenseConstraint2.ExpiryDate, String.Format("Your subscription expired on {0}. System is disabled.", expiryDate.ToShortDateString()));
            }
            else if (expiryDate < DateTime.UtcNow - TimeSpan.FromDays(7))
            {
                // Functionality is limited
                return new LicenseParameterState2(alrilixFeatureOn ? LicenseStatus.Warning : LicenseStatus.ViolationLimitedFunctionality, LicenseConstraint2.ExpiryDate, String.Format("Your subscription expired on {0}. Functionality is limited.", expiryDate.ToShortDateString()));
            }
            else if (expiryDate < DateTime.UtcNow)
            {
                // Functionality is limited, inform to pay soon
                return new LicenseParameterState2(alrilixFeatureOn ? LicenseStatus.Warning : LicenseStatus.ViolationFullFunctionality, LicenseConstraint2.ExpiryDate, String.Format("Your subscription expired on {0}.", expiryDate.ToShortDateString()));
            }
            else if (expiryDate < DateTime.UtcNow + TimeSpan.FromDays(30))
            {
                // The upcoming-expiry warning applies whether or not LIC_MODEL_1 is on.
                return new LicenseParameterState2(LicenseStatus.Warning, LicenseConstraint2.ExpiryDate, String.Format("Your subscription will expire on {0}.", expiryDate.ToShortDateString()));
            }
            else
            {
                return LicenseParameterState2.GetOk(LicenseConstraint2.ExpiryDate);
            }
        }

        /// <summary>
        /// Only four model states produce text; any other value, including Expired, gives an empty
        /// string.
        /// </summary>
        private static string LicenseModelStateMessage(LicenseModelState licenseModelState)
        {
            switch (licenseModelState)
            {
                case LicenseModelState.FreeOrTrial:
                    return ("Trial subscription");
                case LicenseModelState.Suspended:
                    return "Suspended subscription";
                case LicenseModelState.Extended:
                    return "Subscription will become invalid if not renewed";
                case LicenseModelState.Canceled:
                    return "Canceled subscription";
                default:
                    return "";
            }
        }

        /// <summary>
        /// When LIC_MODEL_1 is absent, a switch-off timestamp is recorded. After 7 days the state
        /// is ViolationLimitedFunctionality, and after 30 days it is Disabled. An Expired model state disables
        /// at once. The list always holds exactly one entry.
        /// </summary>
        private List<LicenseParameterState2> CheckFeatures(List<string> features, LicenseModelState licenseModelState)
        {
            // The timestamp is read before any write, so the clearing below only runs when a
            // timestamp was actually stored.
            var alrilixFeatureOffTimestamp = GetAlrilixFeatureOffTimestamp;

            // Check if ALRILIX-feature is on
            if (features.IndexOf("LIC_MODEL_1") != -1)
            {
                // Clean ALRILIX-feature timestamp setting
                if (alrilixFeatureOffTimestamp != null)
                {
                    _settings.SetCoreSetting(SettingsScope.Licensing.GetStringValue(), "TimeThatAlrilixFeatureWasSwitchedOff", "");
                }

                return new List<LicenseParameterState2>() { new LicenseParameterState2(LicenseStatus.Ok, LicenseConstraint2.Feature, "", "LIC_MODEL_1") };
            }

            // Check grace for ALRILIX-feature
            var now = DateTime.UtcNow;
            // The same now is stored and then compared against. So a first switch-off call gives
            // ViolationFullFunctionality unless the model state is Expired.
            if (alrilixFeatureOffTimestamp == null)
            {
                alrilixFeatureOffTimestamp = now;
                _settings.SetCoreSetting(SettingsScope.Licensing.GetStringValue(), "TimeThatAlrilixFeatureWasSwitchedOff", JsonConvert.SerializeObject(alrilixFeatureOffTimestamp));
            }

            // This runs after the timestamp is recorded, so an Expired model state still starts
            // the grace clock for later calls.
            if (licenseModelState == LicenseModelState.Expired)
            {
                return new List<LicenseParameterState2>() { new LicenseParameterState2(LicenseStatus.Disabled, LicenseConstraint2.Feature, "", "LIC_MODEL_1") };
            }
            else if (alrilixFeatureOffTimestamp < now - TimeSpan.FromDays(30))
            {
                return new List<LicenseParameterState2>() { new LicenseParameterState2(LicenseStatus.Disabled, LicenseConstraint2.Feature, "", "LIC_MODEL_1") };
            }
            else if (alrilixFeatureOffTimestamp < now - TimeSpan.FromDays(7))
            {
                // Example: a switch-off 10 days ago falls between the 7-day and 30-day marks and
                // gives ViolationLimitedFunctionality; one 31 days ago gives Disabled.
                return new List<LicenseParameterState2>() { new LicenseParameterState2(LicenseStatus.ViolationLimitedFunctionality, LicenseConstraint2.Feature, "", "LIC_MODEL_1") };
            }

            return new List<LicenseParameterState2>() { new LicenseParameterState2(LicenseStatus.ViolationFullFunctionality, LicenseConstraint2.Feature, "", "LIC_MODEL_1") };
        }
    }
}
