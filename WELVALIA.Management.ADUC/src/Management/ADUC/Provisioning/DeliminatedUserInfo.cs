/*
 * Parses a pipe-delimited authentication string into a shared secret, a counter and an optional
 * provisioning URL and phone number. The provisioned and validated flags are set once, in the
 * constructor. Later changes to SharedSecret or Counter do not update them.
 */
using System;
using WELVALIA.Services.Connector;
using WELVALIA.Services.Interfaces;

namespace WELVALIA.Management.ADUC.Provisioning
{
    public class DeliminatedUserInfo : IUserProvisioningInfo
    {
        private bool isProvisioned;
        private bool hasValidated;
        private string sharedSecret;
        private long counter;


        public DeliminatedUserInfo(string authenticationData)
        {
            String[] AuthInfo = authenticationData.Split('|');

            // With fewer than two fields, such as "ABC", SharedSecret stays null and Counter stays
            // 0, so both flags end false.
            if (AuthInfo.Length > 1)
            {
                this.SharedSecret = AuthInfo[0];
                // Throws FormatException if the second field is not an integer.
                this.Counter = long.Parse(AuthInfo[1]);
            }
            else
            {
                this.isProvisioned = false;
            }
            if (AuthInfo.Length > 2)
            {
                this.ProvisioningURL = AuthInfo[2];
            }

            if (AuthInfo.Length > 3) {
                this.PhoneNumber = AuthInfo[3];
            }

            if (!string.IsNullOrEmpty(this.SharedSecret))
            {
                this.isProvisioned = true;
            }
            // For "ABC|0", the secret marks the user provisioned, but the zero counter leaves
            // HasValidated false.
            if (this.Counter > 0)
            {
                this.hasValidated = true;
            }
        }

        public string SharedSecret { get; set; }

        public long Counter { get; set; }

        public string PhoneNumber { get; set; }

        public string ProvisioningURL { get; set; }

        public bool IsProvisioned
        {
            get { return isProvisioned; }
        }

        public bool HasValidated
        {
            get { return hasValidated; }
        }

        /// <summary>
        /// The constructor never sets this, so it stays false until assigned.
        /// </summary>
        public bool IsOTPEnabled { get; set; }
    }
}
