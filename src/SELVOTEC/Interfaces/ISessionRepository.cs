namespace SELVOTEC.Interfaces
{
    public interface ISessionRepository
    {
        /// <summary>
        /// Compares the presented token with the stored session, so an older token stops working
        /// once replaced.
        /// </summary>
        Task<bool> IsSessionValidAsync(int userId, string jwtToken); // Check if current session is valid
        /// <summary>
        /// Invalidating the previous session keeps each user to a single active session.
        /// </summary>
        Task<bool> InvalidatePreviousSession(int userId); // Invalidate a previous user session
        Task<bool> StoreSession(Guid sessionId, int userId, string token, DateTime expiresAt); // Create new session
        Task<bool> HasActiveSessionAsync(int userId); // Check if user has an active session
    }
}
