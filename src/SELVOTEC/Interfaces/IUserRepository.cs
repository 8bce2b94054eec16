/*
 * Declares user account queries by email or numeric user id, password and forgot-password flag
 * updates, and the profile lookup that PermissionHandler uses to find a user's role_id.
 */
using SELVOTEC.DTOs.Common;
using SELVOTEC.Models;

namespace SELVOTEC.Interfaces
{
    public interface IUserRepository
    {
        Task<int> GetUserIdAsync(string email_id);
        Task<User> GetUserByEmailAsync(string email_id);
        Task<bool> UpdatePasswordAsync(int userId, string hashedPassword);
        Task<UserProfileDto> GetUserProfileByIdAsync(int userId);
        Task<bool> MarkUserAsForgotPasswordAsync(int userId, bool isForgotPassword);
        Task<UserRolePermission> GetUserRolePermissionAsync(int user_id);
    }
}
