/*
 * Declares password and OTP login, password reset and change, permission lookup and a registration
 * token. Every member except ValidateUserAsync wraps its result in a ResponseObject, and
 * GetUserRegistrationToken is the only synchronous member.
 */
using SELVOTEC.Models;
using SELVOTEC.Models.Common;

namespace SELVOTEC.Interfaces
{
    public interface IAuthService
    {
        /// <summary>
        /// Takes a registration id (ur_id), not the user id that the other id-based members use.
        /// </summary>
        ResponseObject<string> GetUserRegistrationToken(int ur_id);
        Task<ResponseObject<string>> AuthenticateUserAsync(string email, string password);
        Task<User> ValidateUserAsync(string email, string password);
        Task<ResponseObject<string>> AuthenticateUserViaOtpAsync(string email);
        Task<ResponseObject<object>> GetUserPermissionsAsync(int userId);
        Task<ResponseObject<string>> ResetPasswordAsync(string email);
        Task<ResponseObject<string>> SetNewPasswordAsync(int userId, string newPassword);
    }
}
