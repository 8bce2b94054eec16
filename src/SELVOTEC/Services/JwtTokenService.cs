/*
 * Builds HMAC-SHA256-signed JWTs from the configured secret, issuer and audience, and reads the
 * email claim back out of a raw header value. Login tokens get a fresh GUID as jti. The same GUID
 * is the key of the session stored with the token string, after the user's earlier session has
 * been invalidated. Registration tokens use the same signing steps but skip the session repository
 * and have a fixed lifetime. Failures in token generation are caught and returned as 500 responses
 * rather than thrown.
 */
using System.IdentityModel.Tokens.Jwt;
using System.Net;
using System.Security.Claims;
using System.Text;
using Microsoft.Extensions.Options;
using Microsoft.IdentityModel.Tokens;
using SELVOTEC.Config;
using SELVOTEC.Helpers;
using SELVOTEC.Interfaces;
using SELVOTEC.Models;

namespace SELVOTEC.Services
{
    public class JwtTokenService
    {
        /// <summary>
        /// Read once from IOptions.Value in the constructor, so this instance keeps the settings it
        /// started with.
        /// </summary>
        private readonly JwtSettings _jwtSettings;
        private readonly ISessionRepository _sessionRepository;
        private readonly ILogger<JwtTokenService> _logger;

        public JwtTokenService(
            IOptions<JwtSettings> jwtSettings,
            ISessionRepository sessionRepository,
            ILogger<JwtTokenService> logger)
        {
            _jwtSettings = jwtSettings.Value;
            _sessionRepository = sessionRepository;
            _logger = logger;
        }

        /// <summary>
        /// ReadJwtToken only decodes the token and checks neither signature, issuer nor expiry, so
        /// the result is whatever the token claims. Empty input, or any token that cannot be
        /// parsed, yields null.
        /// </summary>
        public static string? GetEmailFromToken(string? token)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(token))
                    return null;

                // 🔹 Remove "Bearer " prefix if exists
                if (token.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase))
                {
                    // The prefix match ignores case, so "bearer abc" becomes "abc", and Trim drops
                    // any extra spaces left after the prefix.
                    token = token.Substring("Bearer ".Length).Trim();
                }

                var handler = new JwtSecurityTokenHandler();
                var jwt = handler.ReadJwtToken(token);

                // 🔹 Get email claim
                var emailClaim = jwt.Claims
                    .FirstOrDefault(c =>
                        c.Type.Equals("email", StringComparison.OrdinalIgnoreCase) ||
                        c.Type.Equals("http://schemas.xmlsoap.org/ws/2005/05/identity/claims/emailaddress",
                            StringComparison.OrdinalIgnoreCase)
                    );

                return emailClaim?.Value;
            }
            catch
            {
                // Invalid token fallback
                return null;
            }
        }


        /// <summary>
        /// The previous session is invalidated before the new one is stored. A false result from
        /// invalidation is only logged, since the user may have no earlier session.
        /// </summary>
        public async Task<ResponseObject<string>> GenerateJwtToken(int userId, string? email = null, bool isTempPassword = false)
        {
            try
            {
                _logger.LogInformation("Temporary password flag: {IsForgotPassword}", isTempPassword);

                // The secret is used as raw UTF-8 bytes, so whatever validates these tokens needs
                // the same bytes.
                var secretKey = Encoding.UTF8.GetBytes(_jwtSettings.Secret);
                var issuer = _jwtSettings.Issuer;
                var audience = _jwtSettings.Audience;
                int expirationMinutes = _jwtSettings.AccessTokenExpirationMinutes;

                var previousSessionInvalidated = await _sessionRepository.InvalidatePreviousSession(userId);
                if (!previousSessionInvalidated)
                {
                    _logger.LogWarning("⚠️ No previous session found to invalidate for User ID: {UserId}", userId);
                }

                // sessionId becomes both the jti claim and the stored session key, so a token and
                // its session can be matched.
                var sessionId = Guid.NewGuid();
                // Example: with AccessTokenExpirationMinutes 60 and a token made at 10:00 UTC, exp
                // and the stored expiresAt are both 11:00 UTC.
                var expiresAt = DateTime.UtcNow.AddMinutes(expirationMinutes);

                var claims = new List<Claim>
        {
            new Claim("sub", userId.ToString()),
            new Claim("jti", sessionId.ToString()),
            new Claim("iat", DateTimeOffset.UtcNow.ToUnixTimeSeconds().ToString(), ClaimValueTypes.Integer64)
        };

                // ✅ Add email claim only if email is provided
                if (!string.IsNullOrEmpty(email))
                {
                    claims.Add(new Claim("email", email));
                }

                // ✅ Add tempPassword claim only if the user is using a temporary password
                if (isTempPassword)
                {
                    claims.Add(new Claim("tempPassword", "true"));
                }

                var signingCredentials = new SigningCredentials(
                    new SymmetricSecurityKey(secretKey), SecurityAlgorithms.HmacSha256);

                var token = new JwtSecurityToken(
                    issuer: issuer,
                    audience: audience,
                    claims: claims,
                    expires: expiresAt,
                    signingCredentials: signingCredentials
                );

                // WriteToken produces the compact header.payload.signature string, which is what
                // gets stored and returned.
                string tokenString = new JwtSecurityTokenHandler().WriteToken(token);

                // Store the session in the database
                var storeSessionSuccess = await _sessionRepository.StoreSession(sessionId, userId, tokenString, expiresAt);
                // If storing fails, the signed string is discarded, even though the previous
                // session has already been invalidated.
                if (!storeSessionSuccess)
                {
                    _logger.LogError("❌ Failed to store session for User ID: {UserId}", userId);
                    return ResponseHelper.CreateResponse<string>(
                        HttpStatusCode.InternalServerError, false, "Failed to store session.", null);
                }

                _logger.LogInformation("✅ JWT generated and session stored for User ID: {UserId}", userId);
                return ResponseHelper.CreateResponse(
                    HttpStatusCode.OK, true, "Token generated successfully.", tokenString);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "❌ An error occurred while generating JWT for User ID: {UserId}", userId);
                return ResponseHelper.CreateResponse<string>(
                    HttpStatusCode.InternalServerError, false, "An error occurred while generating JWT.", null);
            }
        }


        /// <summary>
        /// Unlike GenerateJwtToken, this neither invalidates nor stores sessions and omits jti and
        /// tempPassword. Nothing on the server records the token, and it lapses only through its
        /// exp.
        /// </summary>
        public ResponseObject<string> GenerateJwtTokenForUserRegistration(int urId, string? email = null)
        {
            try
            {
                var secretKey = Encoding.UTF8.GetBytes(_jwtSettings.Secret);
                var issuer = _jwtSettings.Issuer;
                var audience = _jwtSettings.Audience;
                int registrationTokenLifetimeMinutes = 30;  // the registration token lives 30 minutes


                //no sessions stored for onboarding flow so not including jti 
                var expiresAt = DateTime.UtcNow.AddMinutes(registrationTokenLifetimeMinutes);



                // Here sub holds the registration id, not a user id.
                var claims = new List<Claim>
        {
            new Claim("sub", urId.ToString()),
            new Claim("iat", DateTimeOffset.UtcNow.ToUnixTimeSeconds().ToString(), ClaimValueTypes.Integer64)
        };

                // Conditionally add email if provided
                if (!string.IsNullOrEmpty(email))
                {
                    claims.Add(new Claim("email", email));
                }

                var signingCredentials = new SigningCredentials(
                    new SymmetricSecurityKey(secretKey), SecurityAlgorithms.HmacSha256);

                var token = new JwtSecurityToken(
                    issuer: issuer,
                    audience: audience,
                    claims: claims,
                    expires: expiresAt,
                    signingCredentials: signingCredentials
                );

                string tokenString = new JwtSecurityTokenHandler().WriteToken(token);

                
                _logger.LogInformation("✅ JWT generated for User Registration ID: {UrId}", urId);
                return ResponseHelper.CreateResponse(
                    HttpStatusCode.OK, true, "Token generated successfully.", tokenString);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "❌ An error occurred while generating JWT for User Registration ID: {UrId}", urId);
                return ResponseHelper.CreateResponse<string>(
                    HttpStatusCode.InternalServerError, false, "An error occurred while generating JWT.", null);
            }
        }

       

    }
}
