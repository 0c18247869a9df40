/*
 * Lists five SMTP connection security options; None is 0 and thus the default.
 */
namespace WELVALIA.Services.Interfaces.ApiDTOs
{
    public enum SmtpSecurity
    {
        None = 0,
        Auto = 1,
        SslOnConnect = 2,
        StartTls = 3,
        StartTlsWhenAvailable = 4
    }
}
