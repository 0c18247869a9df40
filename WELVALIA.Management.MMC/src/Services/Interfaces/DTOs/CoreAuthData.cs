using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using WELVALIA.Core.Licensing.Interfaces;
using WELVALIA.Services.Interfaces.Services;

namespace WELVALIA.Services.Interfaces.DTOs
{
    /// <summary>
    ///     Parameters of core authentication.
    /// </summary>
    [DataContract]
    public class CoreAuthParameters
    {
        /// <summary>
        ///     Constructor.
        /// </summary>
        /// <param name="realm">Realm.</param>
        /// <param name="username">Username.</param>
        /// <param name="password">Password.</param>
        public CoreAuthParameters(UserRealm realm, string username, string password)
        {
            Realm = realm;
            Username = username;
            Password = password;
        }

        /// <summary>
        ///     Username.
        /// </summary>
        [DataMember]
        public string Username { get; set; }

        /// <summary>
        ///     Password.
        /// </summary>
        [DataMember]
        public string Password { get; set; }

        /// <summary>
        ///     Realm or repository ID to look up the user in.
        /// </summary>
        [DataMember]
        public UserRealm Realm { get; set; }

        /// <summary>
        ///     Protocol type for the authentication.
        /// </summary>
        [DataMember]
        public AuthProtocolType ProtocolType { get; set; }

        /// <summary>
        ///     RADIUS challenge.
        /// </summary>
        [DataMember]
        public byte[] Challenge { get; set; }

        /// <summary>
        ///     Additional RADIUS data.
        /// </summary>
        [DataMember]
        public byte[] MsChapV2Response { get; set; }

        /// <summary>
        ///     User has OTP in Soft Token app.
        /// </summary>
        [DataMember]
        public bool SoftTokenOtpAllowed { get; set; }

        /// <summary>
        ///     User has push notifications enabled in Soft Token app.
        /// </summary>
        [DataMember]
        public bool SoftTokenPushAllowed { get; set; }

        /// <summary>
        ///     User has SMS OTP enabled.
        /// </summary>
        [DataMember]
        public bool SmsOtpAllowed { get; set; }

        /// <summary>
        ///     User has hard token OTP enabled.
        /// </summary>
        [DataMember]
        public bool HardTokenOtpAllowed { get; set; }

        /// <summary>
        ///     For security event and for further verification. IPv4.
        /// </summary>
        [DataMember]
        public string UserIP { get; set; }

        /// <summary>
        ///     For the new computers view. Unique ID of the computer.
        /// </summary>
        [DataMember]
        public string ComputerKey { get; set; }

        /// <summary>
        ///     For security event and for further verification. Name of the computer connecting to Authentication server.
        /// </summary>
        [DataMember]
        public string ComputerName { get; set; }

        /// <summary>
        ///     Type of the component used for authentication.
        /// </summary>
        [DataMember]
        public string ComponentType { get; set; }
    }

    /// <summary>
    ///     Contains result of CoreAuth method.
    /// </summary>
    [DataContract]
    public class AuthResult
    {
        /// <summary>
        /// A new object on every call, so callers can modify the result without affecting others.
        /// </summary>
        public static AuthResult Failure
        {
            get
            {
                return new AuthResult() {Authenticated = false};
            }
        }

        /// <summary>
        /// Authenticated stays false. A challenge is not a success, and the caller must send the
        /// pairing key with the next step.
        /// </summary>
        public static AuthResult Challenge(string newRadiusChallengeRequestsPairingKey, string radiusChallengeMessage)
        {
            return new AuthResult() {NewRadiusChallengeRequestsPairingKey = newRadiusChallengeRequestsPairingKey, RadiusChallengeMessage = radiusChallengeMessage};
        }

        /// <summary>
        /// Set explicitly so that a result which has not been filled in reports no authentication.
        /// </summary>
        public AuthResult()
        {
            Authenticated = false;
        }

        /// <summary>
        ///     Login is OK?
        /// </summary>
        [DataMember]
        [Description("If the user is authenticated (should be let in).")]
        public bool Authenticated { get; set; }


        /// <summary>
        ///     MSCHAPV2 keys in case of RADIUS authentication.
        /// </summary>
        [DataMember]
        [Description("Only for RADIUS authentication.")]
        public byte[] MsChapV2Keys { get; set; }

        /// <summary>
        ///     MSCHAPV2 success response in case of RADIUS authentication.
        /// </summary>
        [DataMember]
        [Description("Only for RADIUS authentication.")]
        public string MsChapV2Success { get; set; }

        /// <summary>
        ///     Pairing id if new RADIUS challenge needs to be sent.
        /// </summary>
        [DataMember]
        [Description("Only for RADIUS authentication. Send it to second step of the authentication.")]
        public string NewRadiusChallengeRequestsPairingKey { get; set; }

        /// <summary>
        ///     Message to show to user typing one time password in case of the new RADIUS challenge is needed.
        /// </summary>
        [DataMember]
        [Description("Message to show to the user as the prompt for the second step of the authentication.")]
        public string RadiusChallengeMessage { get; set; }

        /// <summary>
        ///     Key to provide to SelfEnroll.
        /// </summary>
        [DataMember]
        [Description("Key to provide to SelfEnroll.")]
        public string SelfEnrollmentKey { get; set; }
    }

    /// <summary>
    ///     Contains all requested parameters of event.
    /// </summary>
    [DataContract]
    public class StatsEventData
    {
        /// <summary>
        /// The dictionaries start empty so that ToString and callers can enumerate them without
        /// null checks. The data contract serializer does not run constructors on deserialization,
        /// though, so a received instance may still hold null dictionaries if the message omits
        /// them.
        /// </summary>
        public StatsEventData()
        {
            BooleanProperties = new Dictionary<string, bool>();
            IntegerProperties = new Dictionary<string, int>();
            StringProperties = new Dictionary<string, string>();
        }

        /// <summary>
        ///     Name of event.
        /// </summary>
        [DataMember]
        public string Name { get; set; }

        /// <summary>
        ///     ID of event.
        /// </summary>
        [DataMember]
        public string Id { get; set; }

        /// <summary>
        ///     Boolean arguments registered with the event.
        /// </summary>
        [DataMember]
        public Dictionary<string, bool> BooleanProperties { get; set; }

        /// <summary>
        ///     Integer arguments registered with the event.
        /// </summary>
        [DataMember]
        public Dictionary<string, int> IntegerProperties { get; set; }

        /// <summary>
        ///     String arguments registered with the event.
        /// </summary>
        [DataMember]
        public Dictionary<string, string> StringProperties { get; set; }

        /// <summary>
        /// Merges all typed properties into one key-sorted list, so the output does not depend on
        /// dictionary order. The same key in two dictionaries makes Add throw ArgumentException.
        /// Values are formatted with the current culture.
        /// </summary>
        public override string ToString()
        {
            var sortedProperties = new SortedDictionary<string, object>();
            foreach (var pair in BooleanProperties)
            {
                sortedProperties.Add(pair.Key, pair.Value);
            }
            foreach (var pair in IntegerProperties)
            {
                sortedProperties.Add(pair.Key, pair.Value);
            }
            foreach (var pair in StringProperties)
            {
                sortedProperties.Add(pair.Key, pair.Value);
            }
            // Each value is quoted whatever its type. For example, Name = "E", Properties = {a =
            // "True", n = "3"}.
            var strProperties = string.Join(", ", 
                sortedProperties.Select(x => string.Format("{0} = \"{1}\"", x.Key, x.Value)).ToArray());
            // The doubled braces produce literal braces around the property list.
            return string.Format("Name = \"{0}\", Properties = {{{1}}}", Name, strProperties);
        }
    }

    /// <summary>
    /// Some extension methods on <see cref="TwoFactorAuthenticationTypes"/>
    /// </summary>
    public static class TwoFactorAuthenticationTypesExtensions
    {
        /// <summary>
        /// Checks if flags are set 
        /// </summary>
        /// <param name="self">the flags we check against</param>
        /// <param name="tfaTypes">the flags we check</param>
        /// <returns>true if all <see cref="TwoFactorAuthenticationTypes"/> flags are set, otherwise - false</returns>
        public static bool IsSet(this TwoFactorAuthenticationTypes self, TwoFactorAuthenticationTypes tfaTypes)
        {
            // Returns true only when every bit in tfaTypes is also in self. An empty tfaTypes (0)
            // is therefore always reported as set.
            return (self & tfaTypes) == tfaTypes;
        }
    }

    /// <summary>
    ///     Summarizes how many users the server has (can have) and how many connected to the service.
    /// </summary>
    [DataContract]
    public class UsageInfo
    {
        public UsageInfo()
        {
            ActiveUsers = 0;
            SmsUsers = 0;
            AppUsers = 0;
            HardTokenUsers = 0;
            FIDOUsers = 0;
        }

        /// <summary>
        ///     Currently used users.
        /// </summary>
        [DataMember]
        [Description("Currently used users.")]
        public int ActiveUsers { get; set; }

        /// <summary>
        ///     Current count of app users (OTP or push).
        /// </summary>
        [DataMember]
        [Description("Current count of mobile application users (OTP or push).")]
        public int AppUsers { get; set; }

        /// <summary>
        ///     Current count of SMS users.
        /// </summary>
        [DataMember]
        [Description("Current count of SMS users.")]
        public int SmsUsers { get; set; }

        /// <summary>
        ///     Current count of hard token users.
        /// </summary>
        [DataMember]
        [Description("Current count of hard token users.")]
        public int HardTokenUsers { get; set; }

        /// <summary>
        ///     Current count of FIDO users.
        /// </summary>
        [DataMember]
        [Description("Current count of FIDO users.")]
        public int FIDOUsers { get; set; }

        /// <summary>
        /// True when any counter is positive. Negative counts count as none.
        /// </summary>
        public bool Any
        {
            get
            {
                return AppUsers > 0 ||
                    SmsUsers > 0 ||
                    HardTokenUsers > 0 ||
                    FIDOUsers > 0 ||
                    ActiveUsers > 0;
            }
        }

        /// <summary>
        /// Differences from the subtraction operator can go below zero. Use this to detect that
        /// before calling FixNegative.
        /// </summary>
        public bool IsNegative()
        {
            return AppUsers < 0 ||
                SmsUsers < 0 ||
                HardTokenUsers < 0 ||
                FIDOUsers < 0 ||
                ActiveUsers < 0;
        }

        /// <summary>
        /// Clamps each counter to zero on its own and leaves the others as they are. For example,
        /// Sms -2, App 5 becomes Sms 0, App 5.
        /// </summary>
        public void FixNegative()
        {
            if (AppUsers < 0)
            {
                AppUsers = 0;
            }

            if (SmsUsers < 0)
            {
                SmsUsers = 0;
            }

            if (HardTokenUsers < 0)
            {
                HardTokenUsers = 0;
            }

            if (FIDOUsers < 0)
            {
                FIDOUsers = 0;
            }

            if (ActiveUsers < 0)
            {
                ActiveUsers = 0;
            }
        }

        /// <summary>
        /// Adds each field separately into a new object, and neither operand changes. Throws if
        /// either operand is null. The sums are unchecked ints, so they wrap on overflow.
        /// </summary>
        public static UsageInfo operator +(UsageInfo u1, UsageInfo u2)
        {
            return new UsageInfo
            {
                ActiveUsers = u1.ActiveUsers + u2.ActiveUsers,
                AppUsers = u1.AppUsers + u2.AppUsers,
                SmsUsers = u1.SmsUsers + u2.SmsUsers,
                HardTokenUsers = u1.HardTokenUsers + u2.HardTokenUsers,
                FIDOUsers = u1.FIDOUsers + u2.FIDOUsers,
            };
        }

        /// <summary>
        /// Results can be negative, for example 3 - 5 = -2. Call FixNegative if that must not
        /// happen.
        /// </summary>
        public static UsageInfo operator -(UsageInfo u1, UsageInfo u2)
        {
            return new UsageInfo
            {
                ActiveUsers = u1.ActiveUsers - u2.ActiveUsers,
                AppUsers = u1.AppUsers - u2.AppUsers,
                SmsUsers = u1.SmsUsers - u2.SmsUsers,
                HardTokenUsers = u1.HardTokenUsers - u2.HardTokenUsers,
                FIDOUsers = u1.FIDOUsers - u2.FIDOUsers,
            };
        }

        /// <summary>
        /// AppUsers is labelled OtpUsers in this text.
        /// </summary>
        public override string ToString()
        {
            return string.Format(" ActiveUsers: {0}, OtpUsers: {1}, SmsUsers: {2}, HardTokenUsers: {3}, FIDOUsers: {4}",
                ActiveUsers,
                AppUsers,
                SmsUsers,
                HardTokenUsers,
                FIDOUsers
                );
        }
    }

    /// <summary>
    ///     License information.
    /// </summary>
    [DataContract]
    public class LicenseInformation
    {
        /// <summary>
        ///     ctor
        /// </summary>
        public LicenseInformation()
        {
        }

        public LicenseInformation(LicenseInfo newInfo)
        {
            // Without a primary expiry date, ExpiryDate keeps default(DateTime).
            if (newInfo.ProductInstance_Primary.ExpiryDate.HasValue)
                ExpiryDate = newInfo.ProductInstance_Primary.ExpiryDate.Value;
            // Casts are unchecked, so a Total or Free value beyond int range wraps instead of
            // throwing. Both product instances and their resources must be non-null.
            MaxUsers = (int)newInfo.ProductInstance_Primary.Resource.Total;
            // Takes the free, meaning remaining, SMS credits, not the total.
            SmsCredits = (int)newInfo.ProductInstance_Secondary.Resource.Free;
            UpdatedAt = newInfo.UpdatedAt;
        }

        /// <summary>
        ///     Subscription expiration date.
        /// </summary>
        [DataMember, Description("Subscription expiration date.")]
        public DateTime ExpiryDate { get; set; }

        /// <summary>
        ///     Count of users.
        /// </summary>
        [DataMember, Description("Count of users.")]
        public int MaxUsers { get; set; }

        /// <summary>
        ///     Count of SMS credits.
        /// </summary>
        [DataMember, Description("Count of SMS credits.")]
        public int SmsCredits { get; set; }

        /// <summary>
        ///     When we last updated license state.
        /// </summary>
        [DataMember, Description("Last update of the subscription state.")]
        public DateTime UpdatedAt { get; set; }

        public override string ToString()
        {
            return string.Format("ExpiryDate: {0}, MaxUsers: {1}, SmsCredits: {2}", ExpiryDate, MaxUsers, SmsCredits);
        }
    }
}
