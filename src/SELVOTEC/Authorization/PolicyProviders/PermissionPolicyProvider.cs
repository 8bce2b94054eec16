/*
 * Builds policies on demand from names such as "Permission:VIEW,EDIT", turning the comma list into
 * one PermissionRequirement that PermissionHandler evaluates. Names without the prefix get null.
 * The default policy only requires an authenticated user, and no fallback policy is given.
 */
using Microsoft.AspNetCore.Authorization;
using SELVOTEC.Authorization.Requirements;

namespace SELVOTEC.Authorization.PolicyProviders
{
    public class PermissionPolicyProvider : IAuthorizationPolicyProvider
    {
        private const string POLICY_PREFIX = "Permission:";

        public Task<AuthorizationPolicy> GetDefaultPolicyAsync()
        {
            var policy = new AuthorizationPolicyBuilder()
                .RequireAuthenticatedUser()
                .Build();

            return Task.FromResult(policy);
        }

        public Task<AuthorizationPolicy?> GetFallbackPolicyAsync()
        {
            // Null means this provider adds no policy for endpoints that have no authorization
            // metadata.
            return Task.FromResult<AuthorizationPolicy?>(null);
        }

        public Task<AuthorizationPolicy?> GetPolicyAsync(string policyName)
        {
            // The prefix is matched ignoring case, so "permission:VIEW" is accepted too.
            if (policyName.StartsWith(POLICY_PREFIX, StringComparison.OrdinalIgnoreCase))
            {
                var permissionsString = policyName.Substring(POLICY_PREFIX.Length);
                // "Permission:VIEW, EDIT" yields "VIEW" and "EDIT" after trimming. "Permission:"
                // yields an empty list, which PermissionHandler never satisfies.
                var permissions = permissionsString.Split(',', StringSplitOptions.RemoveEmptyEntries)
                    .Select(p => p.Trim())
                    .ToList();

                var policy = new AuthorizationPolicyBuilder()
                    .AddRequirements(new PermissionRequirement(permissions))
                    .Build();

                return Task.FromResult<AuthorizationPolicy?>(policy);
            }

            // Any other name is reported as having no policy from this provider.
            return Task.FromResult<AuthorizationPolicy?>(null);
        }
    }
}
