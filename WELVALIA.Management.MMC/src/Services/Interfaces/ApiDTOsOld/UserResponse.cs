/*
 * Describes a user account's state, including lock status, failure counters and credential types,
 * together with the error code and message pair. Each of the two timestamps is serialized twice,
 * as a nullable DateTime and as a fixed-format string, and both forms are backed by one stored
 * value. The error code is a private enum that appears on the wire only as its string.
 */
using System;
using System.Runtime.Serialization;
using WELVALIA.Services.Interfaces.ApiEnumsOld;
using WELVALIA.Services.Interfaces.StringEnums;
using WELVALIA.Services.Interfaces.Extensions;

namespace WELVALIA.Services.Interfaces.ApiDTOsOld
{
    [DataContract]
    public class UserResponse : IResponse
    {
        [DataMember(Name = "username")]
        public string Username { get; set; }

        [DataMember(Name = "mobile_number")]
        public string MobileNumber { get; set; }

        [DataMember(Name = "is_locked")]
        public bool IsLocked { get; set; }

        [DataMember(Name = "last_success_dt")]
        public DateTime? LastSuccessDT { get; set; }

        [DataMember(Name = "last_success")]
        public string LastSuccess
        {
            get
            {
                // The text is accurate to the second: fractional seconds are dropped, and the
                // DateTimeKind is not written.
                return LastSuccessDT == null ? null : LastSuccessDT.Value.ToString("yyyy-MM-ddTHH:mm:ss");
            }
            set
            {
                // ParseExact accepts only this exact pattern in the invariant culture and throws
                // FormatException on anything else. The result is marked UTC without any
                // conversion, so the text is taken to be UTC already. Both members write
                // LastSuccessDT, so whichever the deserializer reads last wins.
                LastSuccessDT = value == null ? (DateTime?)null : DateTime.SpecifyKind(
                    DateTime.ParseExact(value, "yyyy-MM-ddTHH:mm:ss",
                        System.Globalization.CultureInfo.InvariantCulture
                        ),
                        DateTimeKind.Utc);
            }
        }

        [DataMember(Name = "last_failure_dt")]
        public DateTime? LastFailureDT { get; set; }

        [DataMember(Name = "last_failure")]
        public string LastFailure
        {
            get
            {
                return LastFailureDT == null ? null : LastFailureDT.Value.ToString("yyyy-MM-ddTHH:mm:ss");
            }
            set
            {
                // Parses and marks as UTC exactly as LastSuccess does, but writes LastFailureDT.
                LastFailureDT = value == null ? (DateTime?)null : DateTime.SpecifyKind(
                    DateTime.ParseExact(value, "yyyy-MM-ddTHH:mm:ss",
                        System.Globalization.CultureInfo.InvariantCulture
                        ),
                        DateTimeKind.Utc);
            }
        }

        [DataMember(Name = "consecutive_failures")]
        public long ConsecutiveFailures { get; set; }

        [DataMember(Name = "credential_type")]
        public OtpTypeEnum[] OtpTypes { get; set; }

        private ErrorEnum ErrorEnum { get; set; }

        [DataMember(Name = "error")]
        public string Error
        {
            get { return StringEnums.StringEnums.GetStringValue(this.ErrorEnum); }
            set { ErrorEnum = StringEnums.StringEnums.GetEnumFromStringValue<ErrorEnum>(value); }
        }

        [DataMember(Name = "error_message")]
        public string ErrorMessage { get; set; }

        public UserResponse() : this(ErrorEnum.None)
        {
        }

        public UserResponse(ErrorEnum error)
        {
            this.ErrorEnum = error;
            this.ErrorMessage = error.ToFriendly();
            // Starts with an empty credential list rather than null; the parameterless constructor
            // reaches this point with ErrorEnum.None.
            OtpTypes = new OtpTypeEnum[0];
        }
    }
}
