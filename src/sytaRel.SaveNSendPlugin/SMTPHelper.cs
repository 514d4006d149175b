/*
 * Sends one HTML email with a file attached over SMTP, taking sender, subject, body file, host,
 * port and credentials from the application settings. The first address is the recipient given to
 * the MailMessage constructor, and any further addresses are added to To, so the array needs at
 * least one entry.
 */
using NLog;
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Mail;

namespace sytaRel.SaveNSendPlugin
{
    internal class SMTPHelper
    {
        private static readonly Logger logger = LogManager.GetLogger(nameof(SMTPHelper));

        internal static void SendEmail(string[] addresses, string filePath)
        {
            logger.Trace(() => "=> 'SendEmail(" + Path.GetFileName(filePath) + ")'");

            // A null or empty array raises ArgumentNullException before any setting or file is
            // read, since addresses[0] is needed below.
            if (addresses == null || !addresses.Any())
                throw new ArgumentNullException(nameof(addresses));

            logger.Trace(() => string.Join(", ", addresses) ?? "");

            // Message and client are disposed when the using blocks end, which also releases the
            // attachment's handle on the file after sending.
            using (var mailMsg = new MailMessage(Properties.Settings.Default.EmailFrom, addresses[0]))
            using (var smtpClient = new SmtpClient(Properties.Settings.Default.SmtpHost, Properties.Settings.Default.SmtpPort))
            {
                for (int i = 1; i < addresses.Length; i++)
                {
                    mailMsg.To.Add(addresses[i]);
                }

                mailMsg.Subject = Properties.Settings.Default.EmailSubject;
                // The body file is read on every call, so a missing file throws here, before Send
                // is reached.
                mailMsg.Body = File.ReadAllText(Properties.Settings.Default.HtmlBodyPath);
                mailMsg.IsBodyHtml = true;

                mailMsg.Attachments.Add(new Attachment(filePath));

                // TLS is required, and only the configured credentials are used instead of the
                // logged-on Windows account.
                smtpClient.EnableSsl = true;
                smtpClient.DeliveryMethod = SmtpDeliveryMethod.Network;
                smtpClient.UseDefaultCredentials = false;

                smtpClient.Credentials = new NetworkCredential(Properties.Settings.Default.SmtpUsername,
                                                               Properties.Settings.Default.SmtpPass,
                                                               Properties.Settings.Default.SmtpCredentialDomain);

                smtpClient.Send(mailMsg);

                logger.Trace("<= 'SendEmail()'");
            }
        }
    }
}
