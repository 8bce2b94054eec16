/*
 * Wraps the session stored procedures that check, replace and record user sessions, each run
 * through helper methods on the shared Dapper context. Every method returns a bool and catches
 * exceptions itself, logging them and returning false. As a result, a database failure looks to
 * callers the same as a negative answer.
 */
using Microsoft.Extensions.Logging;
using SELVOTEC.Data;
using SELVOTEC.Interfaces;

namespace SELVOTEC.Repositories
{
    public class SessionRepository : ISessionRepository
    {
        private readonly DBContextDapper _dbContext;
        private readonly ILogger<SessionRepository> _logger;

        public SessionRepository(DBContextDapper dbContext, ILogger<SessionRepository> logger)
        {
            _dbContext = dbContext;
            _logger = logger;
        }

        public async Task<bool> IsSessionValidAsync(int userId, string jwtToken)
        {

            try
            {
                // The procedure's scalar is treated as a count: any value above zero means the
                // user id and token pair is valid.
                var result = await _dbContext.QuerySingleOrDefaultAsync<int>(
                    "exec SP_IsSessionValid @UserId, @JwtToken",
                    new { UserId = userId, JwtToken = jwtToken }
                );

                return result > 0;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error checking session validity for UserId: {UserId}", userId);
                // Returning false on error means a database outage rejects the session rather than
                // accepting it.
                return false;
            }
        }

        public async Task<bool> InvalidatePreviousSession(int userId)
        {
            try
            {
                // Success depends on the value ExecuteAsync returns. Zero means nothing was
                // invalidated and is logged as a warning, not an error.
                var result = await _dbContext.ExecuteAsync(
                    "exec SP_InvalidatePreviousSession @UserId",
                    new { UserId = userId }
                );

                if (result > 0)
                {
                    _logger.LogInformation("⚠️ Previous session invalidated for User ID: {UserId}", userId);
                    return true;
                }

                _logger.LogWarning("⚠️ No active session found for User ID: {UserId}", userId);
                return false;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "❌ Error invalidating previous session for User ID: {UserId}", userId);
                return false;
            }
        }

        public async Task<bool> StoreSession(Guid sessionId, int userId, string token, DateTime expiresAt)
        {
            try
            {
                // The Guid is passed in its string form, 36 characters with hyphens. The returned
                // value is ignored, so true only means no exception was thrown.
                await _dbContext.ExecuteAsync(
                    @"EXEC SP_StoreSession @SessionId, @UserId, @Token, @ExpiresAt",
                    new { SessionId = sessionId.ToString(), UserId = userId, Token = token, ExpiresAt = expiresAt }
                );

                _logger.LogInformation("✅ New session created for User ID: {UserId}, Session ID: {SessionId}", userId, sessionId);
                return true;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "❌ Failed to store session for User ID: {UserId}", userId);
                return false;
            }
        }

        public async Task<bool> HasActiveSessionAsync(int userId)
        {

            try
            {
                var result = await _dbContext.QuerySingleOrDefaultAsync<int>(
                   "exec SP_HasActiveSession @UserId",
                   new { UserId = userId }
               );

                // Uses the same count rule as the validity check, but the query is keyed only by
                // user id, with no token.
                return result > 0;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error checking active session for UserId: {UserId}", userId);
                return false;
            }
        }
    }
}
