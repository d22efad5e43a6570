/*
 * Builds one mail from a receiver list, a sender, a subject, a body and optional attachment paths,
 * and sends it over SMTP. Host, port, SSL and login come from the application settings. SendMailIf
 * sends only when its flag is true. Both methods write any exception to the console, break into an
 * attached debugger and rethrow it.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Mail;
using Garrovel.Xmltv.KissCon.Properties;

namespace Garrovel.Xmltv.KissCon.Code
{
    public static class Email
    {
        public static void SendMail(string receivers, string from, string subject, string body, System.Collections.Generic.IEnumerable<string> attachmentPaths)
        {
            try
            {
                // The message and its attachments are disposed on leaving, sent or not, so the
                // attached files are closed (Mono's MailMessage does not dispose its attachments).
                using var msg = new MailMessage();
                using var attachments = msg.Attachments;
                // Receivers may be separated by semicolons, commas or spaces, and empty pieces are
                // dropped, so two addresses joined by "; " give exactly two entries. A null
                // receiver string throws here and ends in the catch below.
                foreach (var receiver in receivers.Split(new[] { ';', ',', ' ' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    msg.To.Add(receiver.Trim());
                }
                // A malformed sender makes MailAddress throw, which also ends in the catch below.
                msg.From = new MailAddress(from);
                msg.Subject = subject;
                msg.Body = body;
                if (attachmentPaths != null)
                {
                    // Paths that do not exist when the mail is built are skipped rather than
                    // failing the send. A null sequence means no attachments.
                    foreach (var file in attachmentPaths.Where(System.IO.File.Exists))
                    {
                        msg.Attachments.Add(new Attachment(file));
                    }
                }
                var smtpClient = new SmtpClient();
                // The SSL flag chooses between two configured ports, so switching SSL on or off
                // needs no port change.
                smtpClient.Port = Settings.Default.SmtpUseSsl ? Settings.Default.SmtpPortSsl : Settings.Default.SmtpPort;
                smtpClient.EnableSsl = Settings.Default.SmtpUseSsl;
                smtpClient.Host = Settings.Default.SmtpHost;
                smtpClient.DeliveryMethod = SmtpDeliveryMethod.Network;
                if (Settings.Default.SmtpUseLogin)
                {
                    smtpClient.UseDefaultCredentials = false;
                    smtpClient.Credentials = new NetworkCredential(Settings.Default.SmtpUser,Settings.Default.SmtpPass);
                }
                else
                {
                    // Without login, the credentials of the account running the process are used.
                    smtpClient.UseDefaultCredentials = true;
                }
                smtpClient.Send(msg);
            }
            catch (Exception ex)
            {
                if (Debugger.IsAttached)
                {
                    Debugger.Break();
                }
                Console.WriteLine(ex);
                throw;
            }
        }

        public static void SendMailIf(bool ok, string receivers, string from, string subject, string body, System.Collections.Generic.IEnumerable<string> attachmentPaths)
        {
            try
            {
                if (ok)
                {
                    SendMail(receivers, from, subject, body, attachmentPaths);
                }
            }
            catch (Exception ex)
            {
                // Exceptions from SendMail were already written to the console there, so they
                // appear twice before reaching the caller.
                if (Debugger.IsAttached)
                {
                    Debugger.Break();
                }
                Console.WriteLine(ex);
                throw;
            }
        }
    }
}
