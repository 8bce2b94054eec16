/*
 * Stores and manages pending user registrations through stored procedures. It creates a
 * registration with hashed passwords, looks registrations up by email or lists them by DDP id,
 * sets the verification flag, updates the DDP id or password, and approves or rejects a
 * registration for an admin. Each method catches its own exceptions, logs them and returns a
 * fallback value (an ERROR result, 0, null, false or an empty list) instead of throwing. When
 * approve or reject fails, it also calls RollbackTransaction on the shared context and logs any
 * failure of that rollback.
 */
using SELVOTEC.Models;
using SELVOTEC.Data;
using SELVOTEC.Helpers;
using Microsoft.Extensions.Configuration;
using System.Data;
using SELVOTEC.Interfaces;
using Microsoft.Extensions.Logging;
using System.Collections.Generic;
using SELVOTEC.DTOs.Registration;

namespace SELVOTEC.Repositories.UserRegistrationRepositories
{
    public class UserRegistrationRepository : IUserRegistrationRepository
    {
        private readonly DBContextDapper _dbContext;
        /// <summary>
        /// Builds both password hashes stored at registration.
        /// </summary>
        private readonly PasswordHasher _passwordHasher;
        private readonly string _schemaName;
        private readonly ILogger<UserRegistrationRepository> _logger;
        private readonly IEmailHelper _emailHelper;
        private readonly IConfiguration _configuration;

        public UserRegistrationRepository(
            DBContextDapper dbContext,
            PasswordHasher passwordHasher,
            IConfiguration configuration,
            ILogger<UserRegistrationRepository> logger,
            IEmailHelper emailHelper)
        {
            _dbContext = dbContext;
            _passwordHasher = passwordHasher;
            // Schema falls back to "selvotec" when Database:SchemaName is absent.
            _schemaName = configuration["Database:SchemaName"] ?? "selvotec";
            _logger = logger;
            _emailHelper = emailHelper;
            _configuration = configuration;
        }

        /// <summary>
        /// Never throws. A missing row or any exception comes back as an SPResult with Status
        /// "ERROR". A reply from the database is returned as it is, so its own Status and Message
        /// reach the caller.
        /// </summary>
        public async Task<SPResult> RegisterUserAsync(UserRegistrationDto user)
        {
            try
            {
                _logger.LogInformation("Starting registration for user: {Email}", user.email_id);

                // Both hashes are made from the same plain password; only the useMd5 flag
                // differs between them.
                var hashedNewPassword = _passwordHasher.HashPassword(user.password, false);
                var hashedPassword = _passwordHasher.HashPassword(user.password, useMd5: true);
                // FindSystemTimeZoneById throws if the host does not know this id, and the catch
                // turns that into an ERROR result.
                var indiaTimeZone = TimeZoneInfo.FindSystemTimeZoneById("India Standard Time");

                // dob is treated as UTC and shifted to India time, so 2000-01-01 00:00 UTC becomes
                // 2000-01-01 05:30. ConvertTimeFromUtc throws for a Local-kind value, which also
                // ends in the catch. A null dob stays null and is sent as a database null.
                var indianDateTime = user.dob != null
                    ? TimeZoneInfo.ConvertTimeFromUtc(user.dob.Value, indiaTimeZone)
                    : (DateTime?)null;

                // exec passes these arguments by position, so this list must match the procedure's
                // parameter order. @Password receives the MD5-flag hash and @NewPassword the other
                // hash.
                var sqlQuery = @"exec SP_RegisterUserCombined  @Number, @Useras, @EntityName, @SpecifyReg, @LeiRegNo, @LeiDetails, @User_Name_FPIAPP, @GCName, @GCRegNo, @GCUserName, @Address1, @Address2, @Address3, @City, @State, @Pincode, @Country, @CountryCode, @AreaCode, @UserName, @Password, @NewPassword, @SpecifyOther, @DOB";

                var result = await _dbContext.QuerySingleOrDefaultAsync<SPResult>(
                    sqlQuery,
                    new
                    {
                        Number = user.number,
                        Useras = user.user_as.ToString(),
                        EntityName = user.entity_name,
                        SpecifyReg = user.specify_reg,
                        LeiRegNo = user.lei_reg_no,
                        LeiDetails = user.lei_details,
                        User_Name_FPIAPP = user.user_name_fpi_app,
                        GCName = user.gc_name,
                        GCRegNo = user.gc_reg_no,
                        GCUserName = user.gc_name_of_user,
                        Address1 = user.address_1,
                        Address2 = user.address_2,
                        Address3 = user.address_3,
                        City = user.city,
                        State = user.state,
                        Pincode = user.pincode,
                        Country = user.country,
                        CountryCode = user.country_code,
                        AreaCode = user.area_code,
                        UserName = user.email_id,
                        Password = hashedPassword,
                        NewPassword = hashedNewPassword,
                        SpecifyOther = user.specify_other,
                        DOB = indianDateTime
                    },
                    commandType: CommandType.Text
                );

                if (result != null)
                {
                    _logger.LogInformation("Stored Procedure returned Status: {Status}, Message: {Message} for {Email}",
                        result.Status, result.Message, user.email_id);

                    return result;
                }

                // A null row means the procedure returned nothing. It is reported as an error so
                // that callers always have a Status to read.
                return new SPResult
                {
                    Status = "ERROR",
                    Message = "Unexpected null result from stored procedure."
                };
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error during user registration for {Email}", user.email_id);

                // The exception text goes into Message, so callers see the database or hashing
                // error.
                return new SPResult
                {
                    Status = "ERROR",
                    Message = "Exception occurred: " + ex.Message
                };
            }
        }

        public async Task<int> GetUserRegistrationIdAsync(string email_id, bool isVerified = false)
        {
            try
            {
                _logger.LogInformation("email {email_id}", email_id);
                _logger.LogInformation("isVerified {isVerified}", isVerified);

                var sp_query = $"exec SP_GetUserRegistrationIdByEmail @EmailId, @IsVerified";
                _logger.LogInformation("query {query}", sp_query);

                var result = await _dbContext.QuerySingleOrDefaultAsync<int>(
                    sp_query,
                    new
                    {
                        EmailId = email_id,
                        IsVerified = 0
                    }, commandType: CommandType.Text);

                _logger.LogInformation("UserId {UserId}", result);

                return result;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error retrieving user registration ID for {EmailId}", email_id);
                // Any exception is logged and yields 0 in place of an id.
                return 0;
            }
        }


        public async Task<UserRegistration?> GetUserByEmailAsync(string email_id)
        {
            try
            {
                // QuerySingleOrDefaultAsync gives null when the procedure returns no row.
                var result = await _dbContext.QuerySingleOrDefaultAsync<UserRegistration?>(
                    $"exec SP_GetUserRegistrationByEmail @EmailId",
                    new { EmailId = email_id }, commandType: CommandType.Text);

                return result;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error occurred while fetching user by email: {EmailId}", email_id);
                return null;
            }
        }


        /// <summary>
        /// Returns false only when the call throws; a registration id that matches no row still gives true.
        /// </summary>
        public async Task<bool> SetVerificationFlagAsync(int ur_id)
        {
            try
            {
                await _dbContext.ExecuteAsync(
                    $"exec SP_SetVerificationFlag @UserId",
                    new { UserId = ur_id }, commandType: CommandType.Text);

                return true;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error occurred while setting verification flag for user ID: {UserId}", ur_id);
                return false;
            }
        }


        public async Task<bool> UpdateDDPAsync(int ur_id, int ddpId)
        {
            try
            {
                // Links a registration to a DDP id. true means only that no exception was thrown.
                await _dbContext.ExecuteAsync(
                    $"exec SP_UpdateDDP @UserRegistrationId,  @DdpId",
                    new { UserRegistrationId = ur_id, DdpId = ddpId }, commandType: CommandType.Text);
                return true;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error updating DDP ID for user_registration ID: {Id}", ur_id);
                return false;
            }
        }

        public async Task<bool> UpdatePasswordAsync(int ur_id, string hashedPassword)
        {
            try
            {
                // Here the password comes first and the registration id second, the reverse of the
                // account password update above, because exec passes arguments by position.
                await _dbContext.ExecuteAsync(
                    $"exec SP_UpdateUserRegistrationPassword @Password, @UserRegistrationId",
                    new { Password = hashedPassword, UserRegistrationId = ur_id }, commandType: CommandType.Text);

                _logger.LogInformation("Password updated successfully for user_registration ID: {Id}", ur_id);
                return true;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error updating password for user_registration ID: {Id}", ur_id);
                return false;
            }
        }


        public async Task<List<UserRegistration>> GetAllUserRegistrations(int? ddpId = null)
        {
            try
            {
                // A null ddpId is sent as a database null, and the procedure decides which rows
                // that selects.
                var result = await _dbContext.QueryAsync<UserRegistration>(
                    $"exec SP_GetAllUserRegistrations @DdpId",
                        new { DdpId = ddpId });

                _logger.LogInformation("result{result}", result);

                return result.ToList();
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error fetching user registrations.");
                // A failed query returns an empty list, which looks the same as having no
                // registrations.
                return new List<UserRegistration>();
            }
        }


        public async Task<bool> ApproveUserRegistration(int urId, int adminDpId)
        {
            try
            {
                // The call uses the bare procedure name with CommandType.StoredProcedure, so UrId
                // and AdminDpId are matched to the procedure's parameters by name rather than by
                // position.
                var result = await _dbContext.QuerySingleOrDefaultAsync<SPResult>(
                "SP_ApproveUserRegistration",
                new { UrId = urId, AdminDpId = adminDpId }, commandType: CommandType.StoredProcedure);

                // Only ERROR and UNAUTHORIZED count as failure. Any other status, and a null
                // result (where both ?. checks give null), counts as approved.
                if (result?.Status == "ERROR" || result?.Status == "UNAUTHORIZED")
                {
                    _logger.LogError("❌ Approval failed. Status: {Status}, Message: {Message}, UR ID: {UrId}",
                        result.Status, result.Message, urId);
                    return false;
                }

                _logger.LogInformation("✅ User approved successfully. UR ID: {UrId}, Approved by Admin DP ID: {AdminDpId}",
                    urId, adminDpId);
                return true;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "❌ Error approving user registration for UR ID: {UrId}", urId);

                // Rollback runs on the shared context after any exception. If the rollback throws
                // too, that error is logged and swallowed, so the method still returns false.
                try
                {
                    _dbContext.RollbackTransaction();
                }
                catch (Exception rollbackEx)
                {
                    _logger.LogError(rollbackEx, "❌ Failed to rollback transaction for UR ID: {UrId}", urId);
                }

                return false;
            }
        }

        public async Task<bool> RejectUserRegistration(int urId, int adminDpId)
        {
            try
            {
                // Unlike approval, this goes through an exec text statement, so @UrId and
                // @AdminDpId are passed by position.
                var result = await _dbContext.QuerySingleOrDefaultAsync<SPResult>(
                  $"exec SP_RejectUserRegistration @UrId, @AdminDpId",
                      new { UrId = urId, AdminDpId = adminDpId }, commandType: CommandType.Text
                );

                // ERROR and UNAUTHORIZED are the failing statuses, and any other status string
                // counts as rejected.
                if (result.Status == "ERROR" || result.Status == "UNAUTHORIZED" )
                {
                    _logger.LogError(result.Message, urId);
                    return false;
                }

                _logger.LogInformation("✅ User rejected successfully. UR ID: {UrId}", urId);
                return true;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "❌ Error rejecting user registration for UR ID: {UrId}", urId);

                try
                {
                    // Rollback failures are handled as in approval: logged and not rethrown.
                    _dbContext.RollbackTransaction();
                }
                catch (Exception rollbackEx)
                {
                    _logger.LogError(rollbackEx, "❌ Failed to rollback transaction for UR ID: {UrId}", urId);
                }
                return false;
            }
        }


    }

}
