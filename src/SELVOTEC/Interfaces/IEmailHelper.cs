/*
 * Declares sending OTP emails, registration-decision emails and password PDF emails, each
 * reporting success as a bool.
 */
using SELVOTEC.Models;

namespace SELVOTEC.Interfaces
{
    public interface IEmailHelper
    {
        Task<bool> SendOtpEmailAsync(string email, string otp, string purpose);
        Task<bool> SendUserRegistrationStatusEmailAsync(string email, bool isApproved);
        Task<bool> SendEncryptedPasswordPdfAsync(string email, string newPassword, string orgName, string userName);
    }
}
