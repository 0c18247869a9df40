using System.Runtime.Serialization;

namespace WELVALIA.Services.Interfaces.DTOs
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using WELVALIA.Core.Licensing.Interfaces;
    using SwaggerWcf.Attributes;

    /// <summary>
    ///     Contains state of the license.
    /// </summary>
    [DataContract]
    public class LicenseState2
    {
        /// <summary>
        /// Placeholder state used before any license data exists. Its users status is Disabled, so
        /// Summary reports Disabled unless that enum value ranks below Warning and Ok.
        /// </summary>
        private static readonly LicenseState2 _empty =
            new LicenseState2(
                new LicenseInfo(),
                ActivationType.Unknown,
                new LicenseParameterState2(LicenseStatus.Disabled, LicenseConstraint2.Users, "", null),
                new LicenseParameterState2(LicenseStatus.Warning, LicenseConstraint2.ExpiryDate, "", null),
                new LicenseParameterState2(LicenseStatus.Ok, LicenseConstraint2.SmsCredits, "", null),
                new List<LicenseParameterState2> { new LicenseParameterState2(LicenseStatus.Ok, LicenseConstraint2.Feature, "", "LIC_MODEL_1") },
                null,
                0
            );

        /// <summary>
        ///     State of users count.
        /// </summary>
        [DataMember]
        [Description("The current state of users usage.")]
        public LicenseParameterState2 Users { get; private set; }

        /// <summary>
        ///     State of OTP SMS credits count.
        /// </summary>
        [DataMember]
        [Description("The current state of OTP SMS credits usage.")]
        public LicenseParameterState2 OtpSmsCredits { get; private set; }

        /// <summary>
        ///     State of expiration date.
        /// </summary>
        [DataMember]
        [Description("The current state of subscription expiration.")]
        public LicenseParameterState2 ExpiryDate { get; private set; }

        /// <summary>
        /// State of ALRILIX features.
        /// </summary>
        [DataMember]
        [Description("The current state of ALRILIX features.")]
        public List<LicenseParameterState2> Features { get; private set; } 

        /// <summary>
        /// Various information about the subscription.
        /// </summary>
        [DataMember]
        [Description("Information about the current subscription(s).")]
        public LicenseInfo LicenseInfo { get; private set; }

        /// <summary>
        /// Information about the type of the subscription activation.
        /// </summary>
        [DataMember]
        [Description("Information about the type of the current subscription activation.")]
        public ActivationType LicenseActivationType { get; private set; }

        /// <summary>
        ///     Additional message.
        /// </summary>
        [DataMember]
        [Description("Extra information about the subscription state.")]
        public string ExtraMessage { get; private set; }

        /// <summary>
        /// How many users we assume we use in this instance (when using shared licenses).
        /// </summary>
        [DataMember]
        [Description("Information about the number of users consumed from subscription by this ALRILIX instance.")]
        public uint LocalUserUsage { get; private set; }

        /// <summary>
        /// Parameters that feed Summary. Only features named "LIC_MODEL_1" are included, so other
        /// features never affect the overall status.
        /// </summary>
        public LicenseParameterState2[] All
        {
            get
            {
                var all = new List<LicenseParameterState2> { Users, OtpSmsCredits, ExpiryDate };
                // Throws if Features is null, and a feature entry that is itself null also throws
                // here; the Empty state always supplies a one-item list.
                all.AddRange(Features.Where(f => f.Feature == "LIC_MODEL_1"));
                return all.ToArray();
            }
        }

        /// <summary>
        ///     Summary of the state.
        /// </summary>
        public LicenseStatus Summary
        {
            get
            {
                // Picks the status with the highest numeric value, so the enum order decides which
                // state wins. With the documented codes, one expired parameter (3) outranks a
                // warning (2), which outranks Ok (1). All is never empty, because it always holds
                // the three fixed parameters.
                return All.OrderByDescending(warning => (int)warning.Status).First().Status;
            }
        }

        /// <summary>
        ///     Creates instance of license state.
        /// </summary>
        public LicenseState2(
            LicenseInfo licenseInfo,
            ActivationType licenseActivationType,
            LicenseParameterState2 users,
            LicenseParameterState2 smsCredits,
            LicenseParameterState2 expiryDate,
            List<LicenseParameterState2> features,
            string extraMessage,
            uint localUserUsage)
        {
            LicenseInfo = licenseInfo;
            LicenseActivationType = licenseActivationType;
            Users = users;
            OtpSmsCredits = smsCredits;
            ExpiryDate = expiryDate;
            Features = features;
            ExtraMessage = extraMessage;
            LocalUserUsage = localUserUsage;
        }

        /// <summary>
        /// Lines are separated with "\n" only. Throws if Features is null.
        /// </summary>
        public override string ToString()
        {
            return string.Format("LicenseInfo: {0}\n LicenseActivationType: {1}\n Users: {2}\n OtpSmsCredits: {3}\n ExpiryDate: {4}\n Features: {5}\n ExtraMessage: {6}\n LocalUserUsage: {7}\n", 
                LicenseInfo, LicenseActivationType, Users, OtpSmsCredits, ExpiryDate, string.Join(", ", Features.ConvertAll(f => f.ToString()).ToArray()), ExtraMessage, LocalUserUsage);
        }

        /// <summary>
        /// Returns one shared instance. Its Features list is mutable, so changing it changes Empty
        /// for every caller.
        /// </summary>
        public static LicenseState2 Empty
        {
            get
            {
                return _empty;
            }
        }
    }

    /// <summary>
    ///     Contains state of the license parameter.
    /// </summary>
    [DataContract]
    public class LicenseParameterState
    {
        /// <summary>
        ///     Message describing the state.
        /// </summary>
        [DataMember]
        [Description("Message describing the current state.")]
        public string Message { get; private set; }

        /// <summary>
        ///     State of the license.
        /// </summary>
        [DataMember]
        [Description("Current state: 0 - subscription not activated, 1 - OK, 2 - warning (something will expire soon), 3 - expired but not limited yet, 4 - expired and functionality is limited, 5 - expired and functionality disabled.")]
        public LicenseStatus Status { get; private set; }

        /// <summary>
        ///     Constraint influencing the state.
        /// </summary>
        [DataMember]
        [Description("Which parameter influences this state: 0 - expiration date, 1 - users, 2 - OTP SMS credits.")]
        public LicenseConstraint Constraint { get; private set; }

        /// <summary>
        ///     Creates OK license parameter state.
        /// </summary>
        /// <param name="constraint"></param>
        /// <returns></returns>
        public static LicenseParameterState GetOk(LicenseConstraint constraint)
        {
            return new LicenseParameterState(LicenseStatus.Ok, constraint, "OK");
        }

        /// <summary>
        ///     Creates instance of the license parameter state.
        /// </summary>
        public LicenseParameterState(LicenseStatus severity, LicenseConstraint constraint, string message)
        {
            Message = message;
            Status = severity;
            Constraint = constraint;
        }

        /// <summary>
        /// Converts the newer parameter state to the older contract, which has no feature
        /// constraint. Feature states are reported as ExpiryDate, and the feature name is dropped.
        /// </summary>
        public LicenseParameterState(LicenseParameterState2 newState)
        {
            Message = newState.Message;
            Status = newState.Status;
            switch (newState.Constraint)
            {
                case LicenseConstraint2.ExpiryDate:
                case LicenseConstraint2.Feature:
                    Constraint = LicenseConstraint.ExpiryDate;
                    break;
                case LicenseConstraint2.Users:
                    Constraint = LicenseConstraint.Users;
                    break;
                case LicenseConstraint2.SmsCredits:
                    Constraint = LicenseConstraint.SmsCredits;
                    break;
                default:
                    // Any constraint value added to LicenseConstraint2 needs a case here, or
                    // conversion throws.
                    throw new Exception(string.Format("Unknown subscription constraint '{0}'", newState.Constraint));
            }
        }

        public override string ToString()
        {
            return string.Format("Message: {0}, Status: {1}, Constraint: {2}", Message, Status, Constraint);
        }
    }

    /// <summary>
    ///     Contains state of the license parameter.
    /// </summary>
    [DataContract]
    public class LicenseParameterState2
    {
        /// <summary>
        ///     Message describing the state.
        /// </summary>
        [DataMember]
        [Description("Message describing the current state.")]
        public string Message { get; private set; }

        /// <summary>
        ///     State of the license.
        /// </summary>
        [DataMember]
        [Description("Current state: 0 - subscription not activated, 1 - OK, 2 - warning (something will expire soon), 3 - expired but not limited yet, 4 - expired and functionality is limited, 5 - expired and functionality disabled.")]
        public LicenseStatus Status { get; private set; }

        /// <summary>
        ///     Constraint influencing the state.
        /// </summary>
        [DataMember]
        [Description("Which parameter influences this state: 0 - expiration date, 1 - users, 2 - OTP SMS credits, 3 - feature.")]
        public LicenseConstraint2 Constraint { get; private set; }

        /// <summary>
        ///     Feature constraint influencing the state.
        /// </summary>
        [DataMember]
        [Description("If the constraint is a feature, the feature itself.")]
        public string Feature { get; set; }

        /// <summary>
        ///     Creates OK license parameter state.
        /// </summary>
        /// <param name="constraint"></param>
        /// <returns></returns>
        public static LicenseParameterState2 GetOk(LicenseConstraint2 constraint)
        {
            // Feature stays null, so a Feature constraint built this way prints no feature name in
            // ToString.
            return new LicenseParameterState2(LicenseStatus.Ok, constraint, "OK");
        }

        /// <summary>
        ///     Creates instance of the license parameter state.
        /// </summary>
        public LicenseParameterState2(LicenseStatus severity, LicenseConstraint2 constraint, string message, string feature = null)
        {
            Message = message;
            Status = severity;
            Constraint = constraint;
            Feature = feature;
        }

        public override string ToString()
        {
            // The feature name is appended only when the constraint is Feature and a name is set.
            // For example: "Message: OK, Status: Ok, Constraint: Feature, Feature: X".
            return string.Format("Message: {0}, Status: {1}, Constraint: {2}{3}", Message, Status, Constraint, Constraint == LicenseConstraint2.Feature && Feature != null ? string.Format(", Feature: {0}", Feature) : "");
        }
    }

    /// <summary>
    ///     Basic server info
    /// </summary>
    [DataContract]
    public class ServiceDiscoveryInfo
    {
        /// <summary>
        ///     Current version of Authentication server.
        /// </summary>
        [DataMember]
        [Description("Version of Authentication server.")]
        public string ServerVersion { get; set; }

        /// <summary>
        ///     Current Authentication server integration mode.
        /// </summary>
        [DataMember]
        [Description("Authentication server integration mode. Possible values: 0 - Active Directory integration, 1 - Standalone mode.")]
        public int IntegrationMode { get; set; }

        /// <summary>
        ///     Current Authentication server data compatibility version.
        /// </summary>
        [DataMember]
        [SwaggerWcfHidden]
        public int? DataCompatibility { get; set; }
        /// <summary>
        ///     Current Authentication server compatibility version.
        /// </summary>
        [DataMember]
        [SwaggerWcfHidden]
        public int? Compatibility { get; set; }


        /// <summary>
        ///     Process id of Authentication service
        /// </summary>
        [DataMember]
        [SwaggerWcfHidden]
        public string ProcessId { get; set; }

    }
}
