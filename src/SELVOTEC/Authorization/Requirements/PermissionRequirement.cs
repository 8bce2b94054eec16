/*
 * Carries the permission codes a policy requires, and any one of them is enough for
 * PermissionHandler.
 */
using Microsoft.AspNetCore.Authorization;

namespace SELVOTEC.Authorization.Requirements
{
    public class PermissionRequirement : IAuthorizationRequirement
    {
        public PermissionRequirement(List<string> permissions)
        {
            // A null list becomes an empty one, so Permissions is never null.
            Permissions = permissions ?? new List<string>();
        }

        public List<string> Permissions { get; }
    }
}
