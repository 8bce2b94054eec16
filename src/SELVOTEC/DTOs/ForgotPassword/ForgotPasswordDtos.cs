/*
 * Request bodies for starting a password reset by email and setting the new password.
 */
namespace SELVOTEC.DTOs.ForgotPassword
{
    public class ForgotPasswordRequestDto
    {
        public string email_id { get; set; }
    }

    public class SetNewPasswordDto
    {
        public string NewPassword { get; set; }
    }
}
