/*
 * Login credentials, validated through data annotations, and the user id and email that a
 * validated session resolves to.
 */
using System.ComponentModel.DataAnnotations;

namespace SELVOTEC.DTOs.Login
{
    public class LoginRequestDto
    {
        /// <summary>
        /// EmailAddress checks only the format of the text, not that the mailbox exists.
        /// </summary>
        [Required, EmailAddress]
        public string EmailID { get; set; }

        [Required]
        public string Password { get; set; }
    }

    public class SessionValidationResult
    {
        public int UserId { get; set; }
        public string? Email { get; set; }
    }
}
