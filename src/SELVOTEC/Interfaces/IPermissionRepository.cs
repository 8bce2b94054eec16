using SELVOTEC.Models;

namespace SELVOTEC.Interfaces
{
    /// <summary>
    /// Repository interface for permission operations
    /// </summary>
    public interface IPermissionRepository
    {
        /// <summary>
        /// Get all permissions for a role
        /// </summary>
        /// <param name="roleId">Role ID</param>
        /// <returns>List of permissions</returns>
        Task<List<Permission>> GetPermissionsByRoleIdAsync(int roleId);
    }
}
