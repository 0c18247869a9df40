/*
 * Carries a user's two-factor profile across a WCF data contract. It holds switches for each
 * second-factor method, a static password, nullable expiry and lock dates, timestamps kept as long
 * values, and directory identity. The constructor fills every property but HasOTPValidated. The
 * data contract serializer fills all of them through their setters without calling the
 * constructor, so a member absent from the payload keeps its default.
 */
using System;
using System.Runtime.Serialization;

namespace WELVALIA.Services.Interfaces.DTOs
{
    /// <summary>
    /// A user's 2FA profile as the core's authentication service returns it.
    /// </summary>
    [DataContract]
    public class UserProfile
    {
        /// <summary>
        /// A profile built here always starts with HasOTPValidated false; a caller that needs it
        /// true must set it afterwards.
        /// </summary>
        public UserProfile(bool welvaliaEnabled, bool useStaticPassword, bool useOtp, bool useSoftwareToken, string staticPassword,
            DateTime? expirationDate, DateTime? lockUntilDateTime, long lastAuthDateTicks, long lastActionDateTicks, string distinguishedName,
            bool ssoEnabled, bool smsEnabled, bool smartphone, long smsDateCreated, string username, string mobilePhone, bool mobilePhoneCannotBeAdded)
        {
            WelvaliaEnabled = welvaliaEnabled;
            UseStaticPassword = useStaticPassword;
            UseOtp = useOtp;
            UseSoftwareToken = useSoftwareToken;
            StaticPassword = staticPassword;
            ExpirationDate = expirationDate;
            LockUntilDateTime = lockUntilDateTime;
            LastAuthDateTicks = lastAuthDateTicks;
            LastActionDateTicks = lastActionDateTicks;
            DistinguishedName = distinguishedName;
            SsoEnabled = ssoEnabled;
            SmsEnabled = smsEnabled;
            Smartphone = smartphone;
            SmsDateCreated = smsDateCreated;
            Username = username;
            MobilePhone = mobilePhone;
            MobilePhoneCannotBeAdded = mobilePhoneCannotBeAdded;
        }

        [DataMember] public bool WelvaliaEnabled { get; set; }
        [DataMember] public bool UseStaticPassword { get; set; }
        [DataMember] public bool UseOtp { get; set; }
        [DataMember] public bool UseSoftwareToken { get; set; }
        [DataMember] public string StaticPassword { get; set; }
        /// <summary>
        /// ExpirationDate and LockUntilDateTime may be null, so readers must test for null before
        /// comparing them with a time.
        /// </summary>
        [DataMember] public DateTime? ExpirationDate { get; set; }
        [DataMember] public DateTime? LockUntilDateTime { get; set; }
        /// <summary>
        /// These timestamps are plain long values; this type fixes neither their unit nor their
        /// starting point.
        /// </summary>
        [DataMember] public long LastAuthDateTicks { get; set; }
        [DataMember] public long LastActionDateTicks { get; set; }
        [DataMember] public string DistinguishedName { get; set; }
        [DataMember] public bool SsoEnabled { get; set; }
        [DataMember] public bool SmsEnabled { get; set; }
        [DataMember] public bool Smartphone { get; set; }
        [DataMember] public long SmsDateCreated { get; set; }
        [DataMember] public string Username { get; set; }
        [DataMember] public string MobilePhone { get; set; }
        [DataMember] public bool MobilePhoneCannotBeAdded { get; set; }

        /// <summary>
        /// Whether the user has already validated an OTP.
        /// </summary>
        [DataMember] public bool HasOTPValidated { get; set; }
    }
}
