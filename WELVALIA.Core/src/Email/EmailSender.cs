/*
 * Builds HTML mail from an embedded template and sends it over SMTP through MailKit. The template
 * is read once at construction, and each send fills in its placeholders. SendEmailInternal then
 * builds a System.Net.Mail message with plain-text and HTML views, an inline logo and an optional
 * inline bitmap, converts it to a MimeKit message and sends it. Normal sends use SMTP settings
 * loaded from storage and cached for up to 15 seconds; they run on a new thread, so failures are
 * only logged. Test sends use settings passed in by the caller, run on the calling thread and
 * throw on failure.
 */
using NLog;
using System;
using System.Collections.Generic;
using System.Text;
using System.Net.Mail;
using Newtonsoft.Json;
using System.Net.Http;
using System.Net.Http.Headers;
using System.IO;
using System.Net.Mime;
using System.Reflection;
using WELVALIA.Core.Storage;
using System.Net.NetworkInformation;
using MailKit.Security;
using System.Threading;
using System.Drawing;
using System.Drawing.Imaging;
using MailKit.Net.Smtp;
using WELVALIA.Services.Interfaces.ApiDTOs;
using WELVALIA.Services.Interfaces.Exceptions;
using WELVALIA.Core.SettingsAccess;

namespace WELVALIA.Core.Email
{
    public class EmailSender : IEmailSender
    {
        public static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Cached value.
        /// </summary>
        private string templateMail;

        // assembly used for loading resources
        private Assembly assembly;

        /// <summary>
        /// Cached value. Refreshed at most every 15 seconds.
        /// </summary>
        private WELVALIA.Services.Interfaces.ApiDTOs.SMTPSettings smtp;

        private readonly IStorageProvider _storageProvider;

        /// <summary>
        /// When true, the MailKit client skips certificate revocation checking for the SMTP
        /// server's certificate on connect.
        /// </summary>
        private readonly bool _disableCertificateRevocationCheck;

        // helper variable for settings refresch (since it can happen really often because of management login page load - which needs to know whether SMTP is configured and refreshes all attributes)
        private DateTime lastSettingsRefresh = DateTime.MinValue;

        public EmailSender(IStorageProvider storageProvider, bool disableCertificateRevocationCheck)
        {
            _storageProvider = storageProvider;
            _disableCertificateRevocationCheck = disableCertificateRevocationCheck;
            // Kept so SendEmailInternal can load the inline logo from the same assembly's embedded
            // resources.
            assembly = Assembly.GetExecutingAssembly();
            // The template is read once per instance, so a changed resource needs a new
            // EmailSender. If the resource name does not match, the stream is null and the
            // StreamReader constructor throws, so construction fails.
            using (Stream resourceStream = assembly.GetManifestResourceStream("WELVALIA.Core.Notifications.resources.templateMail.html"))
            using (StreamReader reader = new StreamReader(resourceStream))
            {
                templateMail = reader.ReadToEnd();
            }
        }

        /// <summary>
        /// Function used to replace params in given template.
        /// </summary>
        /// <param name="template">this method requires html template</param>
        /// <param name="data">
        /// List of tupples - Array of strings - 
        /// first is used to find toReplace in original template, 
        /// second is used to replace the toReplace text</param>
        /// <returns>html filled with data</returns>
        private string ReplaceTemplate(string template, List<System.Tuple<string, string>> data)
        {
            // Pairs are applied in list order and every occurrence is replaced, so later pairs
            // also act on text inserted by earlier ones. For example, a body that contains the
            // year placeholder comes out with the year filled in. An empty list returns the
            // template unchanged.
            foreach (var tuple in data)
            {
                template = template.Replace(tuple.Item1, tuple.Item2);
            }
            return template;
        }

        /// <summary>
        /// Refreshes mails settings and caches the queried value for later use.
        /// Use before every usage of settings.
        /// </summary>
        private void RefreshSettings()
        {
            var now = DateTime.Now;
            // DateTime.MinValue as the start value makes the first call always load. Trace: load
            // at t=0, a call at t=10s returns at once with the cached smtp, and a call at t=16s
            // reloads.
            if ((now - lastSettingsRefresh).TotalSeconds < 15)
                return;
            lastSettingsRefresh = now;
            // A new accessor is built over the storage's current settings provider, and the whole
            // smtp object is replaced rather than updated field by field.
            var accessor = new Core.SettingsAccess.CoreSettingsAccess(_storageProvider.Get().settingsProvider);
            smtp = accessor.GetSmtp();
        }

        /// <summary>
        /// Checks whether SMTP server has all neccessary settings set to work.
        /// </summary>
        public bool IsConfigured()
        {
            RefreshSettings();
            // A missing port counts as 0 and fails the range check. For example, Port 587 with
            // host and sender set gives true, while null or 70000 gives false.
            int port = smtp.Port ?? 0;
            bool configured = !String.IsNullOrWhiteSpace(smtp.Smtp)
                && smtp.Port != 0
                && !String.IsNullOrWhiteSpace(smtp.Sender)
                && port > 0
                && port <= 65535;
            return configured;
        }

        /// <summary>
        /// Sends mail using email templates and parameters from the parameters.
        /// </summary>
        /// <param name="targetEmail">Email of the target recipient.</param>
        /// <param name="title">Title of the mail.</param>
        /// <param name="htmlBodyComponent">Html component used for insertion in the template file.</param>
        public void SendEmail(string targetEmail, string title, string htmlBodyComponent, string textBody, string emailType, Bitmap bodyBitmap = null, string bodyBitmapId = null)
        {
            // Settings are refreshed here because the worker thread below passes smtp to
            // SendEmailInternal.
            RefreshSettings();
            // The body goes in first, so placeholders inside htmlBodyComponent are also filled by
            // the later pairs.
            var data = new List<System.Tuple<string, string>>()
            {
                  new System.Tuple<string, string>("%ALRILIX_EMAIL_BODY%", htmlBodyComponent)
                , new System.Tuple<string, string>("%ALRILIX_PRODUCT_NAME%", "SOLVEREN Secure Authentication")
                , new System.Tuple<string, string>("%ALRILIX_COPYRIGHT_YEAR%", "2026")
            };
            string htmlBody = ReplaceTemplate(templateMail, data);
            // Each email gets its own thread and SendEmail returns before anything is sent.
            // Because throwException is false, SMTP or address errors are only logged and never
            // reach the caller.
            Thread th = new Thread(() =>
            {
                SendEmailInternal(targetEmail, title, htmlBody, textBody, emailType, smtp, false, bodyBitmap, bodyBitmapId);
            });
            th.Start();
        }

        private void SendEmailInternal(string targetEmail, string title, string htmlBody, string textBody, string emailType, WELVALIA.Services.Interfaces.ApiDTOs.SMTPSettings smtpConfig, bool throwException, Bitmap bodyBitmap = null, string bodyBitmapId = null)
        {
            string step = "Init";
            try
            {
                // MailAddress throws on malformed input, and the catch blocks below handle that.
                // The equality check also rejects input that parses but is not a bare address,
                // such as a display name with the address in angle brackets, because Address then
                // holds only the address part.
                var target = new MailAddress(targetEmail);
                if (target.Address != targetEmail)
                {
                    throw new WelvaliaMissingOrInvalidEmail("target email missing");
                }
                // The sender gets the same bare-address rule; a null Sender makes the MailAddress
                // constructor throw, and the catch below handles it.
                var source = new MailAddress(smtpConfig.Sender);
                if (source.Address != smtpConfig.Sender)
                {
                    throw new WelvaliaMissingOrInvalidEmail("sender email missing");
                }


                // The logo stream stays open until the send has finished, because the linked
                // resource reads from it when the message is converted and sent.
                using (var stream = assembly.GetManifestResourceStream("WELVALIA.Core.Notifications.resources.eb.alrilix.inline-white.png"))
                {
                    // png logo attachment ALRILIX 'inline logo' #logoWhite
                    var imgSource = new LinkedResource(stream);
                    // The HTML can show the logo inline by a cid: reference to this content id.
                    imgSource.ContentId = "esalogo";
                    imgSource.TransferEncoding = TransferEncoding.Base64;
                    imgSource.ContentType = new ContentType("image/png; name=\"esalogo.png\"");

                    var mail = new MailMessage(source, target);
                    mail.Subject = title;
                    mail.SubjectEncoding = Encoding.GetEncoding("utf-8");
                    mail.Body = htmlBody;
                    mail.IsBodyHtml = true;
                    mail.BodyEncoding = Encoding.GetEncoding("utf-8");

                    using (mail)
                    using (var bodyBitmapStream = new MemoryStream())
                    {
                        // add text body as an alternate view
                        mail.AlternateViews.Add(AlternateView.CreateAlternateViewFromString(textBody, new ContentType("text/plain")));

                        // add the HTML body as an alternate view
                        AlternateView htmlView = AlternateView.CreateAlternateViewFromString(htmlBody, new ContentType("text/html"));
                        // The logo is linked only to the HTML view; the plain-text view carries no
                        // images.
                        htmlView.LinkedResources.Add(imgSource);

                        // add the QR code as an attachment if generated
                        if (bodyBitmap != null)
                        {
                            // The caller's bitmap is encoded to PNG and then disposed here, so
                            // ownership passes to this method and the caller must not use the
                            // bitmap afterwards. The seek rewinds the stream; without it the
                            // linked resource would read from the end and attach an empty image.
                            bodyBitmap.Save(bodyBitmapStream, ImageFormat.Png);
                            bodyBitmap.Dispose();
                            bodyBitmapStream.Seek(0, SeekOrigin.Begin);

                            var bodyImgSource = new LinkedResource(bodyBitmapStream);
                            // The content id comes from the caller (MessageSender uses "urlqr")
                            // and must match the cid: reference in the HTML it supplied.
                            bodyImgSource.ContentId = bodyBitmapId;
                            bodyImgSource.TransferEncoding = TransferEncoding.Base64;
                            bodyImgSource.ContentType = new ContentType("image/png; name=\"bodyBitmapId.png\"");

                            htmlView.LinkedResources.Add(bodyImgSource);

                        }

                        // The HTML view is added after the text view; in multipart/alternative the
                        // last part is the preferred one, so capable clients show HTML.
                        mail.AlternateViews.Add(htmlView);

                        var client = new MailKit.Net.Smtp.SmtpClient();
                        // step records the last stage reached, so the warning logged in the catch
                        // blocks names where the send stopped.
                        step = "Connect";
                        if (_disableCertificateRevocationCheck)
                        {
                            client.CheckCertificateRevocation = false;
                        }

                        // A missing port falls back to 465. The cast maps SmtpSecurity to
                        // SecureSocketOptions by numeric value, so the two enums must keep
                        // matching numbers.
                        client.Connect(
                            smtpConfig.Smtp
                            , smtpConfig.Port ?? 465
                            , (MailKit.Security.SecureSocketOptions)smtpConfig.SslTls
                            );

                        // Note: only needed if the SMTP server requires authentication
                        step = "Authenticate";
                        // Authentication is skipped only when both login and password are empty.
                        // If just one is set and the server advertises AUTH, it authenticates with
                        // the empty other value.
                        if (string.IsNullOrEmpty(smtpConfig.Login) && string.IsNullOrEmpty(smtpConfig.Password))
                        {
                            // SMTP AUTH might not be needed - some servers allow emailing without auth...
                            Logger.Trace("SMTP Authentication skipped - no credentials provided");
                        }
                        else if (!client.Capabilities.HasFlag(SmtpCapabilities.Authentication))
                        {
                            // SMTP AUTH might not be supported - some servers allow emailing without auth...
                            Logger.Trace("SMTP Authentication skipped - server does not support authentication");
                        }
                        else
                        {
                            Logger.Trace("Doing SMTP Authentication");
                            client.Authenticate(smtpConfig.Login, smtpConfig.Password);
                        }


                        step = "Send";
                        // MimeKit's explicit conversion turns the MailMessage, with its alternate
                        // views and linked resources, into a MimeMessage for MailKit.
                        client.Send((MimeKit.MimeMessage)mail);

                        step = "Disconnect";
                        // Passing true sends QUIT before closing the connection.
                        client.Disconnect(true);
                        step = "Finished";
                    }

                    Logger.Trace("Email {0} sent", emailType);
                }
            }
            catch (MailKit.Security.SslHandshakeException ex)
            {
                // A TLS handshake failure gets its own handler so test sends can report a readable
                // cause; the exception details go only to the log.
                Logger.Warn(ex, "Sending email {0} failed with error in stage {1}", emailType, step);
                if (throwException)
                {
                    throw new WelvaliaException("An error occurred while attempting to establish an SSL or TLS connection. SSL/TLS could be misconfigured or the SMTP server certificate is not trusted. See server logs for details.");
                }
            }
            catch (Exception ex)
            {
                Logger.Warn(ex, "Sending email {0} failed with error in stage {1}", emailType, step);
                if (throwException)
                {
                    // A bare rethrow keeps the original stack trace for SendTestEmail to wrap.
                    throw;
                }
            }
        }

        /// <summary>
        /// Sends one message with caller-supplied settings and no caching, so an administrator can
        /// check settings before saving them.
        /// </summary>
        public void SendTestEmail(string smtp, int port, string login, string password, string senderEmail, WELVALIA.Services.Interfaces.ApiDTOs.SmtpSecurity sslTls, string targetEmail)
        {
            string emailBody = "Email test successful.";
            var data = new List<System.Tuple<string, string>>()
            {
                  new System.Tuple<string, string>("%ALRILIX_EMAIL_BODY%", emailBody)
                , new System.Tuple<string, string>("%ALRILIX_PRODUCT_NAME%", "SOLVEREN Secure Authentication")
                , new System.Tuple<string, string>("%ALRILIX_COPYRIGHT_YEAR%", "2026")
            };
            string htmlBody = ReplaceTemplate(templateMail, data);
            string title = string.Format("{0} Test Email", "SOLVEREN Secure Authentication");
            // Port is always set here, so the 465 fallback in SendEmailInternal does not apply to
            // test sends.
            var smtpConfig = new WELVALIA.Services.Interfaces.ApiDTOs.SMTPSettings
            {
                Smtp = smtp,
                Port = port,
                Login = login,
                Password = password,
                Sender = senderEmail,
                SslTls = sslTls
            };
            try
            {
                // Runs synchronously with throwException true, and the same short sentence serves
                // as both the HTML body fragment and the text body.
                SendEmailInternal(targetEmail, title, htmlBody, emailBody, "test", smtpConfig, true); // no QR code
            }
            catch (Exception ex)
            {
                // Every failure becomes WelvaliaEmailException carrying only the message; the
                // original type and stack trace are visible only in the log.
                throw new WelvaliaEmailException(ex.Message);
            }
        }
    }
}
