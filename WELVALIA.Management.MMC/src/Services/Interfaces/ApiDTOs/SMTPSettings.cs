using System.ComponentModel;
using System.Runtime.Serialization;

namespace WELVALIA.Services.Interfaces.ApiDTOs
{
    /// <summary>
    /// CoreSettings SMTP settings.
    /// </summary>
    [DataContract]
    public class SMTPSettings
    {
        /// <summary>
        /// SMTP server address.
        /// </summary>
        [DataMember, Description("SMTP server address.")]
        public string Smtp;

        /// <summary>
        /// SMTP server port.
        /// </summary>
        [DataMember, Description("SMTP server port.")]
        public int? Port;

        /// <summary>
        /// Login to SMTP server.
        /// </summary>
        [DataMember, Description("Login to SMTP server.")]
        public string Login;

        /// <summary>
        /// Password for specified login.
        /// </summary>
        [DataMember, Description("Password for specified login.")]
        public string Password;

        /// <summary>
        /// Sender address.
        /// </summary>
        [DataMember, Description("Sender address.")]
        public string Sender;

        /// <summary>
        /// SSL/TLS mode of the SMTP server. 0 - none, 1 - auto, 2 - SSL on connect, 3 - start TLS, 4 - start TLS when available 
        /// </summary>
        [DataMember, Description("SSL/TLS mode of the SMTP server. 0 - none, 1 - auto, 2 - SSL on connect, 3 - start TLS, 4 - start TLS when available ")]
        public SmtpSecurity SslTls;

    }
}
