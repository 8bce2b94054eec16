/*
 * Reads and updates user accounts through stored procedures run as exec statements with named
 * parameters. Lookups by email or id return a user, a profile, an id or a role-and-permission
 * record. The two update methods change a password or a forgot-password flag and report success as
 * a bool. Error handling differs by method: the id and profile lookups log and return 0 or null,
 * the email and role-permission lookups log and rethrow as InvalidOperationException, and the
 * updates log and return false.
 */
using SELVOTEC.Models;
using SELVOTEC.Data;
using SELVOTEC.Interfaces;
using Microsoft.Extensions.Logging;
using SELVOTEC.DTOs;
using Microsoft.Extensions.Configuration;
using System.Net.Mail;
using System.Data;
using Dapper;
using SELVOTEC.DTOs.Common;

namespace SELVOTEC.Repositories.AuthRepositories
{
    public class UserRepository : IUserRepository
    {
        private readonly DBContextDapper _dbContext;
        private readonly string _schemaName;
        private readonly ILogger<UserRepository> _logger;

        public UserRepository(DBContextDapper dbContext, IConfiguration configuration, ILogger<UserRepository> logger)
        {
            _dbContext = dbContext;
            _schemaName = configuration["Database:SchemaName"] ?? "selvotec";
            _logger = logger;
        }

        public async Task<int> GetUserIdAsync(string email_id)
        {
            try
            {
                var userId = await _dbContext.QuerySingleOrDefaultAsync<int>(
                    $"exec SP_GetUserRegistrationId @EmailId",
                    new { EmailId = email_id }, commandType: CommandType.Text);

                return userId;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "An error occurred while checking user for OTP: {EmailId}", email_id);
                // A caught exception gives 0, the same value as the int default.
                return 0;
            }
        }



        /// <summary>
        /// DBContextDapper.QuerySingleOrDefaultAsync gives null when there is no row, so a missing user takes
        /// the null branch below; a database error surfaces as InvalidOperationException.
        /// </summary>
        public async Task<User> GetUserByEmailAsync(string email_id)
        {
            try
            {
                _logger.LogInformation("Fetching user by email: {Email}", email_id);

                var result = await _dbContext.QuerySingleOrDefaultAsync<User>(
                    $"exec SP_GetUserByEmail @EmailId",
                    new { EmailId = email_id }, commandType: CommandType.Text);

                if (result == null)
                {
                    _logger.LogWarning("User not found for email: {Email}", email_id);
                    return null;
                }
                return result;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error fetching user by email: {Email}", email_id);
                throw new InvalidOperationException("Error fetching user details.", ex);
            }
        }

        public async Task<UserRolePermission?> GetUserRolePermissionAsync(int user_id)
        {
            try
            {
                // A null row is logged as a warning and passed back as null, while a thrown error
                // is rethrown below.
                var result = await _dbContext.QuerySingleOrDefaultAsync<UserRolePermission>(
                    $"exec SP_GetUserRolePermission @UserID",
                    new { UserID = user_id }, commandType: CommandType.Text);

                if (result == null)
                {
                    _logger.LogWarning("User Details not found for UserID: {UserId}", user_id);
                    return null;
                }

                return result;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error fetching user by UserID: {UserID}", user_id);
                // Wrapping keeps the database error as InnerException, so callers catch one
                // exception type and can still inspect the cause.
                throw new InvalidOperationException("Error fetching user details.", ex);
            }
        }


        public async Task<bool> UpdatePasswordAsync(int userId, string hashedPassword)
        {
            try
            {
                // exec passes arguments by position, so @UserId must stay first and @Password
                // second to match the procedure's parameter list. The order of properties in the
                // anonymous object does not matter, because Dapper binds them by name.
                await _dbContext.ExecuteAsync(
                    $"exec SP_UpdatePassword @UserId, @Password",
                    new { Password = hashedPassword, UserId = userId }, commandType: CommandType.Text);

                _logger.LogInformation("Password updated successfully for user ID: {Id}", userId);
                // true means only that no exception was thrown, because the affected-row count is
                // not read. An unknown user id therefore still reports success.
                return true;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error updating password for user ID: {Id}", userId);
                return false;
            }
        }


        public async Task<UserProfileDto?> GetUserProfileByIdAsync(int userId)
        {
            try
            {
                // Null comes back both when no profile row exists and when the query throws, so
                // callers cannot tell the two apart.
                var result = await _dbContext.QuerySingleOrDefaultAsync<UserProfileDto?>(
                    $"exec SP_GetUserProfileById @UserId",
                new { UserId = userId },
                commandType: CommandType.Text);

                return result;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error fetching user profile for UserId: {UserId}", userId);
                return null;
            }
        }




        public async Task<bool> MarkUserAsForgotPasswordAsync(int userId, bool isForgotPassword)
        {
            try
            {
                // The same call sets or clears the flag, depending on isForgotPassword. In the
                // exec text the user id comes first and the flag second.
                await _dbContext.ExecuteAsync(
                 $"exec SP_MarkUserAsForgotPassword @UserId, @IsForgotPassword",
                new { IsForgotPassword = isForgotPassword, UserId = userId }, commandType: CommandType.Text);

                _logger.LogInformation("Marked user {UserId} as forgot password: {IsForgotPassword}",
                                       userId, isForgotPassword);

                return true;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error marking user {UserId} as forgot password.", userId);
                // Failures are logged and reported as false rather than thrown.
                return false;
            }
        }


    }
}
