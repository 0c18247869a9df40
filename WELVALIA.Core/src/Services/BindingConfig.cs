/*
 * Exposes settings for SMS one-time passwords, time-based tolerance windows, endpoint and
 * transport security, and a report limit as static read-only properties. Each getter passes one of
 * the key constants and a default to Helper, so the value is looked up again on every access
 * instead of being kept in this class. Only SmsOtpWindowPercentage checks the range of what it
 * reads.
 */
using WELVALIA.Constants;
using WELVALIA.Utilities.Config;
using System;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.ServiceModel.Channels;
using WELVALIA.Core.Services;

namespace WELVALIA.Core.Services
{
    public class BindingConfig
    {
        /// <summary>
        /// Setting names handed to Helper; the string value, not the constant's name, is the key
        /// that is looked up, e.g. EndpointSecurityEnabledKey reads "EndPointSecurityEnabled".
        /// </summary>
        const String SmsOtpLifeSpanMinutesKey = "SmsOtpLifeSpanMinutes";
        const String SmsOtpWindowPercentageKey = "SmsOtpWindowPercentage";
        const String SmsOtpMinAgeSecondsKey = "SmsOtpMinAgeSeconds";
        const String TimeBasedToleranceSeconds_Soft_BackwardKey = "TimeBasedToleranceSeconds_Soft_Backward";
        const String TimeBasedToleranceSeconds_Soft_ForwardKey = "TimeBasedToleranceSeconds_Soft_Forward";
        const String TimeBasedToleranceSeconds_Hard_BackwardKey = "TimeBasedToleranceSeconds_Hard_Backward";
        const String TimeBasedToleranceSeconds_Hard_ForwardKey = "TimeBasedToleranceSeconds_Hard_Forward";
        const String TimeBasedAutoResyncEnabled_HardKey = "TimeBasedAutoResyncEnabled_Hard";
        const String EndpointSecurityEnabledKey = "EndPointSecurityEnabled";
        const String StrictTransportSecurityEnabledKey = "StrictTransportSecurityEnabled";
        const String LimitReportsCountKey = "LimitReportsCount";

        public static int SmsOtpLifeSpanMinutes
        {
            get { return Helper.GetIntegerSetting(SmsOtpLifeSpanMinutesKey, 15, true); }
        }

        public static double SmsOtpWindowPercentage
        {
            get
            {
                // The stored whole-number percentage becomes a fraction: 75 gives 0.75, while -5
                // or 150 are replaced by 50 and give 0.5.
                int result = Helper.GetIntegerSetting(SmsOtpWindowPercentageKey, 50, true);
                if (result < 0 || result > 100) result = 50;
                return result / 100.0;
            }
        }

        public static int SmsOtpMinAgeSeconds
        {
            get { return Helper.GetIntegerSetting(SmsOtpMinAgeSecondsKey, 30, true); }
        }

        /// <summary>
        /// All four tolerance defaults come from WELVALIAConstants rather than literals, so
        /// changing them there changes the fallback for each of these properties.
        /// </summary>
        public static int TimeBasedToleranceSeconds_Soft_Backward
        {
            get { return Helper.GetIntegerSetting(TimeBasedToleranceSeconds_Soft_BackwardKey, WELVALIAConstants.AlrilixDefaultTimeBasedToleranceSeconds_Soft_Backward, true); }
        }

        public static int TimeBasedToleranceSeconds_Soft_Forward
        {
            get { return Helper.GetIntegerSetting(TimeBasedToleranceSeconds_Soft_ForwardKey, WELVALIAConstants.AlrilixDefaultTimeBasedToleranceSeconds_Soft_Forward, true); }
        }

        public static int TimeBasedToleranceSeconds_Hard_Backward
        {
            get { return Helper.GetIntegerSetting(TimeBasedToleranceSeconds_Hard_BackwardKey, WELVALIAConstants.AlrilixDefaultTimeBasedToleranceSeconds_Hard_Backward, true); }
        }

        public static int TimeBasedToleranceSeconds_Hard_Forward
        {
            get { return Helper.GetIntegerSetting(TimeBasedToleranceSeconds_Hard_ForwardKey, WELVALIAConstants.AlrilixDefaultTimeBasedToleranceSeconds_Hard_Forward, true); }
        }

        public static bool TimeBasedAutoResyncEnabled_Hard
        {
            get { return Helper.GetBooleanSetting(TimeBasedAutoResyncEnabled_HardKey, true, true); }
        }

        /// <summary>
        /// InvitationService.GetCoreServerInfo reads this to decide whether API addresses come from
        /// the certificate bound to the API port; the default is true.
        /// </summary>
        public static bool EnableEndpointSecurity
        {
            get { return Helper.GetBooleanSetting(EndpointSecurityEnabledKey, true, true); }
        }

        public static bool StrictTransportSecurityEnabled
        {
            get { return Helper.GetBooleanSetting(StrictTransportSecurityEnabledKey, false, true); }
        }

        public static int LimitReportsCount
        {
            get { return Helper.GetIntegerSetting(LimitReportsCountKey, 1000, true); }
        }
    }
}
