/*
 * Handles password sign-in, OTP sign-in, permission lookup, password reset and password change,
 * and returns each outcome as a ResponseObject carrying an HTTP status code. Password sign-in
 * first checks whether the account still has only a legacy password (password set, new_password
 * empty). Such accounts get a password reset instead of a token. All other accounts are checked
 * against new_password and, on success, get a JWT from JwtTokenService. A reset writes one freshly
 * generated password hash to the user table, the registration table or both, then sends the plain
 * password through the email helper as a PDF.
 */
using System.Net;
using SELVOTEC.Config;
using SELVOTEC.DTOs.Login;
using SELVOTEC.Helpers;
using SELVOTEC.Interfaces;
using SELVOTEC.Models;
using SELVOTEC.Repositories;

namespace SELVOTEC.Services
{
    public class AuthService : IAuthService
    {
        private readonly IUserRegistrationRepository _userRegistrationRepository;
        private readonly IUserRepository _userRepository;
        private readonly JwtTokenService _jwtTokenService;
        private readonly PasswordHasher _passwordHasher;
        private readonly IEmailHelper _emailHelper;
        private readonly IRoleRepository _roleRepository;
        private readonly IPermissionRepository _permissionRepository;
        private readonly ILogger<AuthService> _logger;

        public AuthService(
            IUserRegistrationRepository userRegistrationRepository,
            IUserRepository userRepository,
            JwtTokenService jwtTokenService,
            PasswordHasher passwordHasher,
            IEmailHelper emailHelper,
            IRoleRepository roleRepository,
            IPermissionRepository permissionRepository,
            ILogger<AuthService> logger)
        {
            _userRegistrationRepository = userRegistrationRepository;
            _userRepository = userRepository;
            _jwtTokenService = jwtTokenService;
            _passwordHasher = passwordHasher;
            _emailHelper = emailHelper;
            _roleRepository = roleRepository;
            _permissionRepository = permissionRepository;
            _logger = logger;
        }

        /// <summary>
        /// No email is passed, so the registration token carries only sub and iat.
        /// </summary>
        public ResponseObject<string> GetUserRegistrationToken(int ur_id)
        {
            return _jwtTokenService.GenerateJwtTokenForUserRegistration(ur_id);
        }

        /// <summary>
        /// An unknown email and a wrong password both return null with the same warning, so callers
        /// cannot tell them apart. Only new_password is compared, so an account holding just a
        /// legacy password cannot pass here.
        /// </summary>
        public async Task<User?> ValidateUserAsync(string email, string password)
        {
            var user = await _userRepository.GetUserByEmailAsync(email);

            if (user == null || !_passwordHasher.VerifyPassword(password, user.new_password))
            {
                _logger.LogWarning("Invalid login attempt for {Email}", email);
                return null;
            }

            _logger.LogInformation(
                "User validated successfully: {Email}", email);

            return user;
        }

        /// <summary>
        /// The legacy check must run before ValidateUserAsync, because legacy accounts have an
        /// empty new_password and are sent to the reset flow instead of that comparison.
        /// </summary>
        public async Task<ResponseObject<string>> AuthenticateUserAsync(string email, string password)
        {
            // Check if old user and if password needs reset

            bool oldUser = await CheckIfOldUser(email, password);
            // A legacy account never gets a token from this call. A matching password starts a
            // reset and returns the check-your-email message. A wrong password, or a reset that
            // failed, returns the plain rejection.
            if (oldUser)
            {
                var user = await HandleOldPasswordFlowAsync(email, password);
                if (user != null)
                {
                    return ResponseHelper.CreateResponse<string>(
                        HttpStatusCode.Unauthorized, false, "Invalid credentials.Please check your email for updated credentials", null);
                }
                else
                {
                    return ResponseHelper.CreateResponse<string>(
                        HttpStatusCode.Unauthorized, false, "Invalid credentials.", null);
                }
            }

            // Validate the user
            var userData = await ValidateUserAsync(email, password);
            if (userData == null)
                return ResponseHelper.CreateResponse<string>(
                    HttpStatusCode.Unauthorized, false, "Invalid credentials.", null);

            // is_forget_password is passed on as isTempPassword, so someone signing in with an
            // emailed reset password gets a token carrying the tempPassword claim.
            _logger.LogInformation(
                "Temporary password flag: {IsForgotPassword}", userData.is_forget_password
            );

            // Generate JWT token
            return await _jwtTokenService.GenerateJwtToken(userData.user_id, email, userData.is_forget_password);
        }
        /// <summary>
        /// Returns true only for an existing account with a legacy password and an empty
        /// new_password. An unknown email returns false and falls through to ValidateUserAsync,
        /// which rejects it.
        /// </summary>
        private async Task<bool> CheckIfOldUser(string email, string password)
        {
            var user = await _userRepository.GetUserByEmailAsync(email);

            if (user != null)
            {
                // Old user: password exists but new_password is empty
                if (!string.IsNullOrEmpty(user.password) && string.IsNullOrEmpty(user.new_password))
                {
                    
                    return true;
                }
                else
                {
                   return false;
                }
            }
            return false;
        }

        

        /// <summary>
        /// This relies on CheckIfOldUser having just found the account by the same email. It
        /// returns the user only when the legacy password matches and the reset succeeds, otherwise
        /// null.
        /// </summary>
        private async Task<User?> HandleOldPasswordFlowAsync(string email, string password)
        {
            _logger.LogInformation("Handling old password flow for {Email}", email);
            var user = await _userRepository.GetUserByEmailAsync(email);

            if (_passwordHasher.VerifyPassword(password, user.password, true))
            {
                // The reset uses the stored email_id, not the typed email, so the new password
                // goes to the address on record.
                var resetResponse = await ResetPasswordAsync(user.email_id);
                if (resetResponse.Success)
                {
                    return user;
                }
               
            }
            else
            {
                _logger.LogWarning("Invalid login attempt for {Email}", email);
                return null;
            }
            return null;
        }






        // 🔐 Authenticate via OTP (no password check)
        public async Task<ResponseObject<string>> AuthenticateUserViaOtpAsync(string email)
        {
            // An approved user's id takes priority. The registration id is used only when the user
            // id is null or 0. Example: no user row and registration 12 gives a token with sub
            // "12", so sub can hold either kind of id.
            int? user_id = await _userRepository.GetUserIdAsync(email);

            if (user_id == null || user_id==0)
            {
                int? ur_id = await _userRegistrationRepository.GetUserRegistrationIdAsync(email, false);
                if(ur_id==null || ur_id ==0)
                {
                    _logger.LogWarning("No user found with email: {Email}", email);
                    return ResponseHelper.CreateResponse<string>(
                        HttpStatusCode.NotFound, false, "User not found.", null);
                }   
                else
                {
                    user_id = ur_id;
                }
            }

            // No temp-password flag is passed, so OTP tokens never carry tempPassword.
            return await _jwtTokenService.GenerateJwtToken(user_id.Value, email);
        }

        // 🔍 Get user permissions based on user ID
        public async Task<ResponseObject<object>> GetUserPermissionsAsync(int userId)
        {
            var role = await _roleRepository.GetUserRoleAsync(userId);

            // A role without a role_code is treated the same as no role at all.
            if (role == null || role.role_code == null)
            {
                _logger.LogWarning("Role not found for userId: {UserId}", userId);
                return ResponseHelper.CreateResponse<object>(
                    HttpStatusCode.NotFound,
                    false,
                    "Role not found for the user.",
                    null);
            }

            // A null permission list becomes an empty one, so a role with no permissions still
            // returns 200 with an empty code list.
            var permissions = await _permissionRepository.GetPermissionsByRoleIdAsync(role.role_id)
                              ?? new List<Permission>();

            var permissionData = new UserPermissionsDto(
                role.role_code,
                permissions.Select(p => p.PermissionCode).ToList()
            );

            return ResponseHelper.CreateResponse<object>(
                HttpStatusCode.OK,
                true,
                "Permissions fetched successfully.",
                permissionData);
        }

        // Reset password and email new password as PDF
        public async Task<ResponseObject<string>> ResetPasswordAsync(string email)
        {
            try
            {
                // Both tables are searched because an email may belong to an approved user, a
                // pending registration, or both. A result of 0 means the email is absent from that
                // table.
                var userRegistrationId = await _userRegistrationRepository.GetUserRegistrationIdAsync(email, false);
                var userId = await _userRepository.GetUserIdAsync(email);

                // The request counts as not found only when both ids are 0. Example: userId 0 with
                // registration 5 continues and updates only the registration.
                if (userId == 0 && userRegistrationId == 0)
                {
                    _logger.LogWarning("No user found with email: {Email}", email);
                    return ResponseHelper.CreateResponse<string>(
                        HttpStatusCode.NotFound, false, "User not found.", null);
                }

                // Generate new password
                var newPassword = PasswordHelper.GenerateStrongRandomPassword();
                // The same hash is written to every table holding the email, so either record
                // accepts the new password.
                var hashedPassword = _passwordHasher.HashPassword(newPassword, false);

                // Update password using PasswordHasher
                bool updatedInReg = userRegistrationId != 0 && await _userRegistrationRepository.UpdatePasswordAsync(userRegistrationId, hashedPassword);
                // && short-circuits, so a table whose id is 0 is never written. The reset fails
                // only when neither write succeeded, so one successful write is enough.
                bool updatedInUser = userId != 0 && await _userRepository.UpdatePasswordAsync(userId, hashedPassword);
                if (!updatedInReg && !updatedInUser)
                {
                    _logger.LogError("Failed to update password for user with email: {Email}", email);
                    return ResponseHelper.CreateResponse<string>(
                        HttpStatusCode.InternalServerError, false, "Failed to update password.", null);
                }
                var user = await _userRepository.GetUserByEmailAsync(email);
                // A pending registration has no User row, so a User is built only to carry the
                // entity and user names the PDF needs.
                if (user == null && userRegistrationId != 0)
                {
                    // Not approved yet: the names for the PDF's open code come from the registration.
                    var registration = await _userRegistrationRepository.GetUserByEmailAsync(email);
                    user = registration == null ? null : new User { email_id = email, entity_nm = registration.entity_name, user_nm = registration.user_name };
                }
                if (user == null)
                {
                    _logger.LogWarning("User details not found for email: {Email}", email);
                    return ResponseHelper.CreateResponse<string>(
                        HttpStatusCode.NotFound, false, "User details not found.", null);
                }
                // The forgot-password flag is set only on the user table. A failure is logged but
                // does not stop the email. This flag later makes AuthenticateUserAsync add
                // tempPassword to the token.
                if (userId != 0)
                {
                    var markForgotFlag = await _userRepository.MarkUserAsForgotPasswordAsync(userId, true);
                    if (!markForgotFlag)
                    {
                        _logger.LogWarning("Unable to mark user as forgot password for userId: {UserId}", userId);
                    }
                }

                // Send password PDF via email
                var emailSent = await _emailHelper.SendEncryptedPasswordPdfAsync(email, newPassword, user.entity_nm ?? string.Empty, user.user_nm);
                // The stored hash has already changed by this point, so a failed send still leaves
                // the old password replaced.
                if (!emailSent)
                {
                    _logger.LogError("Failed to send password PDF to email: {Email}", email);
                    return ResponseHelper.CreateResponse<string>(
                        HttpStatusCode.InternalServerError, false, "Failed to send password PDF.", null);
                }
                _logger.LogInformation("Password reset successfully for email: {Email}", email);
                return ResponseHelper.CreateResponse<string>(
                    HttpStatusCode.OK, true, "Password reset successfully. PDF sent.", null);
            }
            catch (Exception ex)
            {
                // Any exception, including one from a lookup or the email helper, becomes a
                // generic 500 response, and its details appear only in the log.
                _logger.LogError(ex, "Error resetting password for email: {Email}", email);
                return ResponseHelper.CreateResponse<string>(
                    HttpStatusCode.InternalServerError, false, "An error occurred while resetting password.", null);
            }
        }


        /// <summary>
        /// Hashes with HashPassword's default arguments, unlike the reset path's explicit false.
        /// Only the user table is written, and the forgot-password flag is left as it is.
        /// </summary>
        public async Task<ResponseObject<string>> SetNewPasswordAsync(int userId, string newPassword)
        {
            try
            {
                var hashedPassword = _passwordHasher.HashPassword(newPassword);

                var updated = await _userRepository.UpdatePasswordAsync(userId, hashedPassword);
                if (!updated)
                {
                    _logger.LogError("Failed to update password for user with id: {UserId}", userId);
                    return ResponseHelper.CreateResponse<string>(
                        HttpStatusCode.InternalServerError, false, "Failed to update password.", null);
                }

                _logger.LogInformation("Password updated successfully for user id: {UserId}", userId);
                return ResponseHelper.CreateResponse<string>(
                    HttpStatusCode.OK, true, "Password updated successfully.", null);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error updating password for user id: {UserId}", userId);
                return ResponseHelper.CreateResponse<string>(
                    HttpStatusCode.InternalServerError, false, "An error occurred while updating password.", null);
            }
        }
    }
}
