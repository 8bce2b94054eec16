/*
 * Wraps three OTP stored procedures: insert, look up and mark used. Each is called as an exec text
 * command, with urId and userId passed as values that may be null. Every method catches any
 * exception, logs it with both ids and returns false or null instead of throwing. As a result, a
 * database error looks the same to callers as an OTP that was not found or matched no row.
 */
using System.Data;
using SELVOTEC.Data;
using SELVOTEC.DTOs.Registration;
using SELVOTEC.Interfaces;

namespace SELVOTEC.Repositories
{
    /// <summary>
    /// OTPs of registrations (urId) and of users (userId), kept by stored procedures.
    /// </summary>
    public class OtpRepository : IOtpRepository
    {
        private readonly DBContextDapper _dbContext;
        private readonly ILogger<OtpRepository> _logger;

        public OtpRepository(DBContextDapper dbContext, ILogger<OtpRepository> logger)
        {
            _dbContext = dbContext;
            _logger = logger;
        }

        public async Task<bool> InsertOtpAsync(int? urId, int? userId, string otp, string moduleName)
        {
            try
            {
                // The procedure is called with positional arguments, so the order UrId, UserId,
                // Otp, ModuleName must match the order of the procedure's own parameters.
                await _dbContext.ExecuteAsync(
                    "exec SP_InsertOtp @UrId, @UserId, @Otp, @ModuleName",
                    new { UrId = urId, UserId = userId, Otp = otp, ModuleName = moduleName }, commandType: CommandType.Text);
                return true;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error inserting OTP for UrId {UrId} / UserId {UserId}", urId, userId);
                return false;
            }
        }

        public async Task<OtpRecord?> GetOtpRecordAsync(int? urId, int? userId, string otp)
        {
            try
            {
                return await _dbContext.QuerySingleOrDefaultAsync<OtpRecord?>(
                    "exec SP_GetOtpRecord @UrId, @UserId, @Otp",
                    new { UrId = urId, UserId = userId, Otp = otp }, commandType: CommandType.Text);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error reading OTP for UrId {UrId} / UserId {UserId}", urId, userId);
                return null;
            }
        }

        public async Task<bool> MarkOtpAsUsedAsync(int? urId, int? userId, string otp)
        {
            try
            {
                var rows = await _dbContext.ExecuteAsync(
                    "exec SP_MarkOtpAsUsed @UrId, @UserId, @Otp",
                    new { UrId = urId, UserId = userId, Otp = otp }, commandType: CommandType.Text);
                // ExecuteAsync returns the affected row count. False therefore means that no row
                // matched, or that the procedure turned counting off with SET NOCOUNT ON, in which
                // case the count comes back as -1.
                return rows > 0;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error marking OTP as used for UrId {UrId} / UserId {UserId}", urId, userId);
                return false;
            }
        }
    }
}
