namespace WELVALIA.Management.MMC.UI.ViewModels
{
    /// <summary>
    /// The delivery type of the OTP.
    /// </summary>
    public enum DeliveryTypeUi
    {
        /// <summary>
        /// Send SMS to the SOLVEREN token servers.
        /// </summary>
        BySolverenServers,
        /// <summary>
        /// Invoke the custom SMS application to send the message.
        /// </summary>
        ByCustomApp,
        /// <summary>
        /// Send the OTP codes by an e-mail gateway. The mobile number must be in the form of e-mail address and not just like a mobile number.
        /// </summary>
        ByEmail
    }
}
