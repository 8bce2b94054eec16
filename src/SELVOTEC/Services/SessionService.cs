/*
 * Checks an authenticated request against the stored session and checks whether an application
 * appears in a user's own list. ValidateSessionAsync takes the numeric user id from the
 * NameIdentifier claim and the raw bearer token from the Authorization header. It logs the token's
 * expiry for diagnostics only, then asks the session repository whether that user and token pair
 * is still valid. It returns either a 401 result or an OkObjectResult carrying the user id and
 * email, so callers must inspect the result type. IsApplicationListedForUserAsync looks up the
 * user's role and searches the role-specific application list for the id.
 */
using System;
using System.IdentityModel.Tokens.Jwt;
using System.Linq;
using System.Net;
using System.Security.Claims;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using SELVOTEC.DTOs.Login;
using SELVOTEC.Helpers;
using SELVOTEC.Interfaces;

namespace SELVOTEC.Services
{
public static class SessionService
{
    public static async Task<IActionResult> ValidateSessionAsync(
        HttpContext httpContext,
        ISessionRepository sessionRepository,
        ILogger logger)
    {
        // Extract user ID from claims.
        var userIdClaim = httpContext.User.FindFirst(ClaimTypes.NameIdentifier);
        var emailClaim = httpContext.User.FindFirst(c =>
            c.Type.Equals("email", StringComparison.OrdinalIgnoreCase) ||
            c.Type.Equals(ClaimTypes.Email, StringComparison.OrdinalIgnoreCase));
        
        if (userIdClaim == null)
        {
            logger.LogWarning("User ID claim (NameIdentifier) is missing.");
            return new UnauthorizedObjectResult(
                ResponseHelper.CreateResponse(HttpStatusCode.Unauthorized, false, "Invalid token"));
        }
        // int.Parse throws FormatException for a non-numeric id and OverflowException for one
        // outside the int range; neither is caught here.
        int userId = int.Parse(userIdClaim.Value);

        // Email is null when neither an "email" claim (matched case-insensitively) nor a
        // ClaimTypes.Email claim exists; a token without email still passes validation.
        string email = emailClaim?.Value;

        // Extract the raw JWT token from the Authorization header.
        string authHeader = httpContext.Request.Headers["Authorization"].FirstOrDefault() ?? string.Empty;
        // StartsWith here is case-sensitive, so a header that begins with "bearer " is rejected.
        if (string.IsNullOrEmpty(authHeader) || !authHeader.StartsWith("Bearer "))
        {
            logger.LogWarning("Missing or improperly formatted Authorization header.");
            return new UnauthorizedObjectResult(
                ResponseHelper.CreateResponse(HttpStatusCode.Unauthorized, false, "Token is missing or invalid."));
        }
        string token = authHeader.Substring("Bearer ".Length).Trim();
        
        try
        {
            // Decode the JWT to extract expiration claim ("exp")
            var handler = new JwtSecurityTokenHandler();
            // ReadJwtToken only parses the token and does not check its signature or lifetime. A
            // malformed token throws, the catch below logs the error, and processing continues to
            // the repository check.
            var jwtToken = handler.ReadJwtToken(token);
            
            // Look for the standard "exp" claim (in Unix Time seconds)
            string expClaimValue = jwtToken.Claims.FirstOrDefault(c => c.Type == "exp")?.Value;
            // The expiry is logged but never enforced here: a missing or unparseable "exp" only
            // adds a warning.
            if (!string.IsNullOrEmpty(expClaimValue) && long.TryParse(expClaimValue, out long expUnix))
            {
                var tokenExpiration = System.DateTimeOffset.FromUnixTimeSeconds(expUnix).UtcDateTime;
                logger.LogInformation("Token expiration (from token): {TokenExpTime}, Current UTC time: {CurrentUtc}", 
                    tokenExpiration, System.DateTime.UtcNow);
            }
            else
            {
                logger.LogWarning("Token does not contain a valid 'exp' claim.");
            }
        }
        catch (System.Exception ex)
        {
            logger.LogError(ex, "Error decoding JWT token.");
        }

        // Validate the session.
        bool isValid = await sessionRepository.IsSessionValidAsync(userId, token);
        // Only the repository's answer for this user and exact token string decides validity.
        if (!isValid)
        {
            logger.LogWarning("Session expired or invalid for User ID: {UserId}", userId);
            return new UnauthorizedObjectResult(
                ResponseHelper.CreateResponse(HttpStatusCode.Unauthorized, false, "Session expired or invalid."));
        }
        
        // Session is valid
      return new OkObjectResult(new SessionValidationResult {
          UserId = userId,
          Email = email
      });
    }

    /// <summary>
    /// True when the application is in the user's own list for their role (sp_getapplications): an
    /// applicant's own drafts, the submitted applications of a DDP user's DDP, or all of them.
    /// </summary>
    public static async Task<bool> IsApplicationListedForUserAsync(int userId, string applicationId,
        IRoleRepository roleRepository, IFvciApplicationRepository fvciApplicationRepository)
    {
        // A null role or null role_code returns false without fetching any list.
        var userRole = await roleRepository.GetUserRoleAsync(userId);
        var applications = userRole?.role_code == null ? null : await fvciApplicationRepository.GetApplicationListAsync(userId, userRole.role_code);
        // Matching uses ordinal string equality on ApplicationId, and a null list counts as not
        // listed.
        return applications?.Any(application => application.ApplicationId == applicationId) == true;
    }
}
}
