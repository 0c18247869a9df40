/*
 * Records a "custom_delivery" event for a given component. It holds two boolean properties,
 * CustomProvisioning and CustomOtp, stored under prov_custom and otp_custom.
 */
using WELVALIA.Services.Interfaces.StringEnums;

namespace WELVALIA.Services.Shared.Statistics.Mmc
{
    public class CustomDeliveryUpdateEvent : StatsEvent
    {
        private const string CustomProvisioningKey = "prov_custom";
        private const string CustomOtpKey = "otp_custom";

        public bool CustomProvisioning
        {
            get { return (bool) GetProperty(CustomProvisioningKey); }
            set { AddProperty(CustomProvisioningKey, value); }
        }

        public bool CustomOtp
        {
            get { return (bool) GetProperty(CustomOtpKey); }
            set { AddProperty(CustomOtpKey, value); }
        }

        /// <summary>
        /// The constructor sets both flags. They stay publicly settable, so either can be
        /// overwritten before the event is used.
        /// </summary>
        public CustomDeliveryUpdateEvent(bool customProvisioning, bool customOtp, WelvaliaComponents component) : base("custom_delivery", component)
        {
            CustomProvisioning = customProvisioning;
            CustomOtp = customOtp;
        }
    }
}
