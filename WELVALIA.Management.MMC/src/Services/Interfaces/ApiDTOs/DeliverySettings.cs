using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace WELVALIA.Services.Interfaces.ApiDTOs
{
    /// <summary>
    /// Delivery settings for messages.
    /// </summary>
    [DataContract]
    public class DeliverySettings
    {
        /// <summary>
        /// Nullable, so null means the client left this value unset. Any integer that fits the enum
        /// deserializes; the contract does not limit it to the values in the description. Value 1
        /// only works together with ProvisioningCustomApp.
        /// </summary>
        [DataMember, Description("Type of delivery for provisioning messages. Possible values: 0 - default SMS delivery by ALRILIX servers, 1 - custom delivery (specify ProvisioningCustomApp), 2 - by email.")]
        /// <summary>
        /// Type of delivery for provisioning messages. Possible values: 0 - default SMS delivery by ALRILIX servers, 1 - custom delivery (specify ProvisioningCustomApp), 2 - by email.
        /// </summary>
        public DeliveryType? Provisioning { get; set; }

        /// <summary>
        /// Same rules as Provisioning, but for OTP messages. Value 1 depends on OtpCustomApp being
        /// filled in. Provisioning and OTP delivery are set independently, so one can use email
        /// while the other uses SMS.
        /// </summary>
        [DataMember, Description("Type of delivery for OTP messages. Possible values: 0 - default SMS delivery by ALRILIX servers, 1 - custom delivery (specify OtpCustomApp), 2 - by email.")]
        /// <summary>
        /// Type of delivery for OTP messages. Possible values: 0 - default SMS delivery by ALRILIX servers, 1 - custom delivery (specify OtpCustomApp), 2 - by email.
        /// </summary>
        public DeliveryType? SendingOTP { get; set; }

        /// <summary>
        /// The text is stored as a command line and run for each provisioning message, with the
        /// bracketed placeholders replaced first. Any placeholder other than the built-in ones
        /// needs an entry in AttributeNameMap.
        /// </summary>
        [DataMember, Description("Command line to execute for delivery of provisioning messages. Placeholders in [] will be replaced.")]
        /// <summary>
        /// Command line to execute for delivery of provisioning messages. Placeholders in [] will be replaced.
        /// </summary>
        public string ProvisioningCustomApp { get; set; }

        /// <summary>
        /// Same as ProvisioningCustomApp, but used for OTP messages. Because the whole
        /// DeliverySettings structure is saved at once, sending it with this left null replaces the
        /// stored value.
        /// </summary>
        [DataMember, Description("Command line to execute for delivery of OTP messages. Placeholders in [] will be replaced.")]
        /// <summary>
        /// Command line to execute for delivery of OTP messages. Placeholders in [] will be replaced.
        /// </summary>
        public string OtpCustomApp { get; set; }

        /// <summary>
        /// Keys are the placeholder names written in brackets in the custom command lines. Values
        /// are ldapDisplayName attribute names. The Dictionary forbids duplicate keys, so each
        /// placeholder maps to exactly one attribute.
        /// </summary>
        [DataMember, Description("Mapping of used placeholders in [] to ldapDisplayName of the Active Directory attributes.")]
        /// <summary>
        /// Mapping of used placeholders in [] to ldapDisplayName of the Active Directory attributes.
        /// </summary>
        public Dictionary<string, string> AttributeNameMap { get; set; }

        /// <summary>
        /// Wherher the command authorization using hash is needed.
        /// </summary>
        [DataMember, Description("Wherher the command authorization using hash is needed.")]
        public bool AuthorizedCommand {get; set; }
    }
}
