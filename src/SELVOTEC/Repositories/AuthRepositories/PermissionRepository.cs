/*
 * Reads the permissions tied to a role by running a stored procedure with the role id and returns
 * them as a list. Any exception is logged and turned into an empty list, so callers get no
 * permissions instead of an error.
 */
using SELVOTEC.Models;
using SELVOTEC.Data;
using SELVOTEC.Interfaces;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Configuration;
using Dapper;

namespace SELVOTEC.Repositories.AuthRepositories
{
    public class PermissionRepository : IPermissionRepository
    {
        private readonly DBContextDapper _dbContext;
        private readonly string _schemaName;
        private readonly ILogger<PermissionRepository> _logger;

        public PermissionRepository(DBContextDapper dbContext, IConfiguration configuration, ILogger<PermissionRepository> logger)
        {
            _dbContext = dbContext;
            _schemaName = configuration["Database:SchemaName"] ?? "selvotec";
            _logger = logger;
        }

        public async Task<List<Permission>> GetPermissionsByRoleIdAsync(int roleId)
        {
            try
            {
                // The string is an exec statement, and RoleId is bound by name from the anonymous
                // object.
                var permissions = await _dbContext.QueryAsync<Permission>(
                    $"exec SP_GetPermissionsByRoleId @RoleId",
                    new { RoleId = roleId });

                return permissions.AsList();
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "❌ Error fetching permissions for RoleId: {RoleId}", roleId);
                // A failed query returns the same empty list as a role that has no permissions.
                return new List<Permission>();
            }
        }
    }
}
