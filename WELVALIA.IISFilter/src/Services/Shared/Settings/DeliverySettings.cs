/*
 * Holds how provisioning and one-time-password sending are delivered, along with optional custom
 * app names and an attribute name map. Both delivery types start as BySolverenServers, and every
 * other member stays null until it is set.
 */
using WELVALIA.Services.Interfaces.ApiDTOs;
using System.Collections.Generic;

namespace WELVALIA.Services.Shared.Settings
{
    public class DeliverySettings
    {
        public DeliverySettings()
        {
            Provisioning = DeliveryType.BySolverenServers;
            SendingOTP = DeliveryType.BySolverenServers;
        }

        public DeliveryType Provisioning { get; set; }
        public DeliveryType SendingOTP { get; set; }
        public string ProvisioningCustomApp { get; set; }
        public string OtpCustomApp { get; set; }
        public Dictionary<string, string> AttributeNameMap { get; set; }
    }
}
