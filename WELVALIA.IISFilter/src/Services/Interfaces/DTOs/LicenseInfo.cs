/*
 * Serializable license details: expiry date, user limit, SMS credit count and the time the details
 * were last updated.
 */
using System;
using System.Runtime.Serialization;

namespace WELVALIA.Services.Interfaces.DTOs
{
    [DataContract]
    public class LicenseInfo
    {
        [DataMember]
        public DateTime ExpiryDate { get; set; }

        [DataMember]
        public int MaxUsers { get; set; }

        [DataMember]
        public int SmsCredits { get; set; }

        [DataMember]
        public DateTime UpdatedAt { get; set; }

        /// <summary>
        /// UpdatedAt is left out of the text, so two instances that differ only in update time
        /// print the same.
        /// </summary>
        public override string ToString()
        {
            return string.Format("ExpiryDate: {0}, MaxUsers: {1}, SmsCredits: {2}", ExpiryDate, MaxUsers, SmsCredits);
        }
    }
}
