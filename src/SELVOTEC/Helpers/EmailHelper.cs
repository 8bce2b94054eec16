/*
 * Builds and sends the portal's mail over SMTP: OTP codes, notices that a registration was
 * approved or rejected, and a new password inside a password-protected PDF. Each public method
 * composes a subject and body and hands them to SendAsync. SendAsync reads the Smtp settings on
 * every call and adds credentials only when a username is set. Sending failures are logged and
 * come back as false rather than as exceptions.
 */
using System.Net;
using System.Net.Mail;
using iTextSharp.text;
using iTextSharp.text.pdf;
using SELVOTEC.Interfaces;

namespace SELVOTEC.Helpers
{
    /// <summary>
    /// Sends the portal's mails through the SMTP server named by the Smtp settings.
    /// </summary>
    public class EmailHelper : IEmailHelper
    {
        private readonly IConfiguration _configuration;
        private readonly ILogger<EmailHelper> _logger;

        public EmailHelper(IConfiguration configuration, ILogger<EmailHelper> logger)
        {
            _configuration = configuration;
            _logger = logger;
        }

        public Task<bool> SendOtpEmailAsync(string email, string otp, string purpose)
        {
            // Any purpose other than exactly "FORGOT_PASSWORD" (case-sensitive) gets the
            // registration subject; for example, "forgot_password" does.
            string subject = purpose == "FORGOT_PASSWORD" ? "Your password reset OTP" : "Your registration OTP";
            // The body promises five minutes; this class does not enforce that limit.
            return SendAsync(email, subject, $"Your OTP is {otp}. It is valid for 5 minutes.");
        }

        public Task<bool> SendUserRegistrationStatusEmailAsync(string email, bool isApproved)
        {
            string status = isApproved ? "approved" : "rejected";
            return SendAsync(email, $"Your registration has been {status}", $"Your registration has been {status}.");
        }

        /// <summary>
        /// The PDF opens with PasswordHelper.GenerateEncryptionCode(orgName, userName).
        /// </summary>
        public Task<bool> SendEncryptedPasswordPdfAsync(string email, string newPassword, string orgName, string userName)
        {
            // Buffer for the PDF bytes; they are complete only once the Document below is closed.
            using var output = new MemoryStream();
            // Disposing the Document closes it and flushes the encrypted PDF into output, so
            // ToArray must come after this block.
            using (var document = new Document())
            {
                var writer = PdfWriter.GetInstance(document, output);
                string openPassword = PasswordHelper.GenerateEncryptionCode(orgName, userName ?? string.Empty);
                // Encryption must be set before document.Open(). Viewing needs the open password,
                // and only printing is permitted.
                writer.SetEncryption(PdfWriter.STRENGTH128BITS, openPassword, null, PdfWriter.AllowPrinting);
                document.Open();
                document.Add(new Paragraph($"Your new password is: {newPassword}"));
            }
            // A fresh stream over copied bytes, because output is disposed when this method
            // returns while the mail may still be sending.
            var attachment = new Attachment(new MemoryStream(output.ToArray()), "password.pdf", "application/pdf");
            // The body explains how to form the open password, so it needs updating together with
            // GenerateEncryptionCode.
            string body = "Your new password is in the attached PDF. Open it with the first 4 letters of your organisation name "
                + "(without spaces) followed by the first 2 letters of your first and last names, all in lower case.";
            return SendAsync(email, "Your new password", body, attachment);
        }

        private async Task<bool> SendAsync(string email, string subject, string body, Attachment? attachment = null)
        {
            try
            {
                // If the From or recipient address is missing or malformed, the constructor
                // throws, and the catch turns that into false.
                using var message = new MailMessage(_configuration["Smtp:From"], email, subject, body);
                // Disposing the message also disposes the attachment and its stream.
                if (attachment != null) message.Attachments.Add(attachment);
                // Port falls back to 25 when Smtp:Port is absent; EnableSsl falls back to false.
                using var client = new SmtpClient(_configuration["Smtp:Host"], _configuration.GetValue<int>("Smtp:Port", 25))
                {
                    EnableSsl = _configuration.GetValue<bool>("Smtp:EnableSsl")
                };
                // An empty or missing Smtp:Username sends the mail without authentication.
                if (!string.IsNullOrEmpty(_configuration["Smtp:Username"]))
                {
                    client.Credentials = new NetworkCredential(_configuration["Smtp:Username"], _configuration["Smtp:Password"]);
                }
                await client.SendMailAsync(message);
                return true;
            }
            catch (Exception ex)
            {
                // Logs the error with the subject and recipient and swallows it, so callers see
                // only false.
                _logger.LogError(ex, "Failed to send mail '{Subject}' to {Email}", subject, email);
                return false;
            }
        }
    }
}
