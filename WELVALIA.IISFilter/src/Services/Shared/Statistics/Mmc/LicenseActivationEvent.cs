/*
 * Records a "license_activation" event with the license username and whether activation succeeded.
 * Both values are fixed at construction by private setters.
 */
using WELVALIA.Services.Interfaces.StringEnums;

namespace WELVALIA.Services.Shared.Statistics.Mmc
{
    public class LicenseActivationEvent : LicenseEvent
    {
        private const string LicenseUsernameKey = "license_username";
        private const string SuccessfulKey = "successful";

        public string LicenseUsername
        {
            get { return (string)GetProperty(LicenseUsernameKey); }
            private set { AddProperty(LicenseUsernameKey, value); }
        }

        public bool Successful
        {

            get { return (bool)GetProperty(SuccessfulKey); }
            private set { AddProperty(SuccessfulKey, value); }
        }

        /// <summary>
        /// Only the event name is passed on; LicenseEvent supplies the Domain tab, and MmcEvent
        /// supplies the management console component.
        /// </summary>
        public LicenseActivationEvent(string licenseUsername, bool successful) : base("license_activation")
        {
            LicenseUsername = licenseUsername;
            Successful = successful;
        }
    }
}
