using SELVOTEC.Models;

namespace SELVOTEC.Interfaces
{
    /// <summary>
    /// Repository interface for role operations
    /// </summary>
    public interface IRoleRepository
    {
        Task<Role> GetUserRoleAsync(int userId);             // Get user's role
        /// <summary>
        /// Permissions come from the user's role.
        /// </summary>
        Task<List<Permission>> GetUserPermissionAsync(int userId);
    }
}
