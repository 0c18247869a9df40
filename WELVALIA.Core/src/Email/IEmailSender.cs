/*
 * Sends an email with HTML and text bodies and an optional embedded bitmap. Also sends a test
 * email using explicit SMTP settings, and reports whether sending is configured.
 */
using System.Drawing;

namespace WELVALIA.Core.Email
{
    public interface IEmailSender
    {
      void SendEmail(string targetEmail, string title, string htmlBodyComponent, string textBody, string emailType,  Bitmap bodyBitmap = null, string bodyBitmapId = null);
      void SendTestEmail(string smtp, int port, string login, string password, string senderEmail, WELVALIA.Services.Interfaces.ApiDTOs.SmtpSecurity sslTls, string targetEmail);
      bool IsConfigured();
    }
}
