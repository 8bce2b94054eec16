/*
 * Looks up a user's role and the user's permissions by running stored procedures with the user id.
 * Both lookups log any exception and return null instead of throwing. The role lookup yields at
 * most one record, and the permission lookup yields a list.
 */
using SELVOTEC.Models;
using SELVOTEC.Data;
using SELVOTEC.Interfaces;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Configuration;
using System.Data;

namespace SELVOTEC.Repositories.AuthRepositories
{
    public class RoleRepository : IRoleRepository
    {
        private readonly DBContextDapper _dbContext;
        private readonly string _schemaName;
        private readonly ILogger<RoleRepository> _logger;

        public RoleRepository(DBContextDapper dbContext, IConfiguration configuration, ILogger<RoleRepository> logger)
        {
            _dbContext = dbContext;
            _schemaName = configuration["Database:SchemaName"] ?? "selvotec";
            _logger = logger;
        }

        // Get Role by UserId 
        public async Task<Role?> GetUserRoleAsync(int userId)
        {
            try
            {
                // CommandType.Text is needed because the string is a full exec statement, not a
                // bare procedure name.
                var role = await _dbContext.QuerySingleOrDefaultAsync<Role?>(
                   $"exec SP_GetUserRole @UserId",
                new { UserId = userId },
                commandType: CommandType.Text);

                return role;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "❌ Error fetching role for UserId: {UserId}", userId);
                // Null here means the query threw, but a user with no role row can also come back
                // as null from the call above.
                return null;
            }
        }
        public async Task<List<Permission>?> GetUserPermissionAsync(int userId)
        {
            try
            {
                var permissions = await _dbContext.QueryAsync<Permission>(
                   $"exec SP_GetUserPermission @UserId",
                new { UserId = userId });

                // ToList copies the rows into a new list. When the query throws, the catch returns
                // null instead of a list.
                return permissions.ToList();
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "❌ Error fetching role for UserId: {UserId}", userId);
                return null;
            }
        }
    }
}
