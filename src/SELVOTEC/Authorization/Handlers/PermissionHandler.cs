/*
 * Meets a PermissionRequirement when the caller's role holds at least one of the required
 * permission codes. It reads a numeric user id from the NameIdentifier claim, loads that user's
 * profile to get role_id, then loads the role's permissions and compares their codes. On a missing
 * claim, an id that is not a number, or an unknown user, it returns without calling Succeed, so
 * this handler leaves the requirement unmet.
 */
using Microsoft.AspNetCore.Authorization;
using SELVOTEC.Authorization.Requirements;
using SELVOTEC.Interfaces;
using System.Security.Claims;

namespace SELVOTEC.Authorization.Handlers
{
    public class PermissionHandler : AuthorizationHandler<PermissionRequirement>
    {
        private readonly IUserRepository _userRepository;
        private readonly IPermissionRepository _permissionRepository; 

        public PermissionHandler(
            IUserRepository userRepository,
            IPermissionRepository permissionRepository)
        {
            _userRepository = userRepository;
            _permissionRepository = permissionRepository;
        }

        protected override async Task HandleRequirementAsync(
            AuthorizationHandlerContext context,
            PermissionRequirement requirement)
        {
            // Get userId from JWT token
            var userIdClaim = context.User.FindFirst(ClaimTypes.NameIdentifier);
            if (userIdClaim == null) return;

            // A claim such as "abc" fails TryParse and ends the check without success.
            if (!int.TryParse(userIdClaim.Value, out int userId)) return;

            // Get user
            var user = await _userRepository.GetUserProfileByIdAsync(userId);
            if (user == null) return;

            // Get permissions
            var userPermissions = await _permissionRepository.GetPermissionsByRoleIdAsync(user.role_id);
            // Contains on a List<string> uses default string equality, so codes must match
            // exactly, including case.
            var userPermissionCodes = userPermissions
                .Select(p => p.PermissionCode)
                .ToList();

            // Use the Permissions property (from constructor)
            if (requirement.Permissions.Any(permission =>
                userPermissionCodes.Contains(permission)))
            {
                context.Succeed(requirement);
            }
        }
    }
}
