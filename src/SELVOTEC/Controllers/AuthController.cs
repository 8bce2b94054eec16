/*
 * Exposes the api/Auth HTTP endpoints for registration, email OTP checks, login, session checks,
 * permissions, a DDP id update, password recovery and decrypting a posted token. Registration runs
 * register, then send-otp, then verify-otp, which sets the verification flag and returns a
 * registration token. Password recovery runs forgot-password/send-otp, then
 * forgot-password/verify-otp, which asks the auth service for a reset, then set-new-password under
 * a validated session. OTP rows are stored and consumed through the OTP repository, keyed by a
 * registration id, a user id or both. Each action turns repository and service outcomes into
 * ResponseHelper envelopes, logs failures and maps exceptions to status 500.
 */
using System;
using System.IO;
using System.Net;
using System.Security.Claims;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using SELVOTEC.DTOs;
using SELVOTEC.DTOs.DecryptToken;
using SELVOTEC.DTOs.ForgotPassword;
using SELVOTEC.DTOs.Login;
using SELVOTEC.DTOs.Registration;
using SELVOTEC.Helpers;
using SELVOTEC.Interfaces;
using SELVOTEC.Models;
using SELVOTEC.Services;


namespace SELVOTEC.Controllers
{

    /// <summary>
    /// The [controller] token resolves to Auth, so every action route below is prefixed with
    /// api/Auth.
    /// </summary>
    [Route("api/[controller]")]
    [ApiController]
    public class AuthController : ControllerBase
    {
        /// <summary>
        /// Collaborators supplied through constructor injection; all are readonly and set once in
        /// the constructor.
        /// </summary>
        private readonly IEmailHelper _emailHelper;
        private readonly ISessionRepository _sessionRepository;
        private readonly IUserRegistrationRepository _userRegistrationRepository;
        private readonly IUserRepository _userRepository;
        private readonly IOtpRepository _otpRepository;
        private readonly IAuthService _authService;
        /// <summary>
        /// Read on each decrypt request for the DecryptToken:Key entry; nothing is cached here.
        /// </summary>
        private readonly IConfiguration _configuration;
        private readonly ILogger<AuthController> _logger;

        public AuthController(
            IEmailHelper emailHelper,
            ISessionRepository sessionRepository,
            IUserRegistrationRepository userRegistrationRepository,
            IOtpRepository otpRepository,
            IAuthService authService,
            IUserRepository userRepository,
            IConfiguration configuration,
            ILogger<AuthController> logger)
        {
            _configuration = configuration;
            _emailHelper = emailHelper;
            _sessionRepository = sessionRepository;
            _userRegistrationRepository = userRegistrationRepository;
            _userRepository = userRepository;
            _otpRepository = otpRepository;
            _authService = authService;
            _logger = logger;
        }

        /// <summary>
        /// Stores a new registration, and the repository's Status string picks the reply. SUCCESS
        /// gives HTTP 200 whose body carries 201 Created and the email. ERROR is reported as a
        /// duplicate email or mobile number with 409. Any other value gives 500.
        /// </summary>
        [HttpPost("register")]
        public async Task<IActionResult> Register([FromBody] UserRegistrationDto userDto)
        {
            try
            {

                // Failures from the DTO's validation attributes return 400 before the repository
                // is touched.
                if (!ModelState.IsValid)
                {
                    return BadRequest(ResponseHelper.CreateValidationErrorResponse(ModelState));
                }

                var result = await _userRegistrationRepository.RegisterUserAsync(userDto);
                if (result.Status == "SUCCESS")
                {
                    return Ok(ResponseHelper.CreateResponse(HttpStatusCode.Created, true, "User registered successfully!", new { EmailId = userDto.email_id }));
                }
                else if (result.Status == "ERROR")
                {
                    // ERROR is treated only as a duplicate; the reply echoes both the email and
                    // the mobile number the client sent.
                    return Conflict(ResponseHelper.CreateResponse(HttpStatusCode.Conflict, false, "Email or mobile number already registered", new { EmailId = userDto.email_id, mobile = userDto.number }));
                }
                else
                {
                    return StatusCode(500, ResponseHelper.CreateResponse(HttpStatusCode.InternalServerError, false, "User registration failed. Try again!"));
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error occurred while registering user.");
                return StatusCode(500, ResponseHelper.CreateResponse(
                    HttpStatusCode.InternalServerError,
                    false,
                    "An unexpected error occurred."));
            }
        }

        /// <summary>
        /// Issues a registration OTP. It looks up the registration id with false as the lookup
        /// flag, stores a newly generated code against it under the purpose User Registration, then
        /// emails it. The code is saved before the email goes out, so an email failure returns 400
        /// while the stored row remains.
        /// </summary>
        [HttpPost("send-otp")]
        public async Task<IActionResult> SendOtp([FromBody] SendOtpDto request)
        {
            // Read outside the try so the catch block can include it in the log.
            var email = request.email_id;

            try
            {
                // Fetch user by email
                var userId = await _userRegistrationRepository.GetUserRegistrationIdAsync(email, false);
                _logger.LogInformation("User if count for new {userId}", userId);
                // Zero is the repository's no-match value; the reply is 404 and no code is
                // generated or stored.
                if (userId == 0)
                {
                    _logger.LogWarning("No unverified user found with email: {Email}", email);
                    return NotFound(
                        ResponseHelper.CreateResponse(
                            HttpStatusCode.NotFound,
                            false,
                            "No unverified user found with this email.")
                    );
                }

                // Generate OTP
                string otp = OtpHelper.GenerateOtp(6);

                // Save OTP into DB with UserID
                bool otpInserted = await _otpRepository.InsertOtpAsync(userId, null, otp, "User Registration");
                // The user id argument is null because a registration code is tied only to the
                // registration id; verify-otp looks it up with the same null.
                if (!otpInserted)
                {
                    _logger.LogWarning("Failed to insert OTP for user: {Email}", email);
                    return StatusCode(
                        (int)HttpStatusCode.InternalServerError,
                        ResponseHelper.CreateResponse(
                            HttpStatusCode.InternalServerError,
                            false,
                            "Failed to save OTP.")
                    );
                }

                // Send OTP to email
                bool emailSent = await _emailHelper.SendOtpEmailAsync(email, otp,"REGISTRATION");
                // REGISTRATION selects the email variant; the forgot-password flow passes
                // FORGOT_PASSWORD instead.
                if (!emailSent)
                {
                    _logger.LogWarning("Failed to send OTP email to: {Email}", email);
                    return BadRequest(ResponseHelper.CreateResponse(HttpStatusCode.BadRequest, false, "Failed to send OTP email."));
                }

                _logger.LogInformation("OTP successfully sent to: {Email}", email);

                return Ok(
                    ResponseHelper.CreateResponse(
                        HttpStatusCode.OK,
                        true,
                        "OTP has been sent successfully.")
                );
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "An error occurred while sending OTP to: {Email}", email);
                return StatusCode(
                    (int)HttpStatusCode.InternalServerError,
                    ResponseHelper.CreateResponse(
                        HttpStatusCode.InternalServerError,
                        false,
                        "An unexpected error occurred while processing the request.")
                );
            }
        }

        /// <summary>
        /// Requires an authenticated caller. It decrypts the posted Base64 ciphertext with the
        /// DecryptToken:Key setting and returns the plaintext as data. Any exception, such as bad
        /// Base64, a missing key or a key of invalid length, becomes 400 with a fixed message; the
        /// exception itself is only logged.
        /// </summary>
        [Authorize]
        [HttpPost("decrypt-token")]
        public IActionResult DecryptUsbToken([FromBody] DecryptRequestDto request)
        {
            try
            {
                string? result = DecryptString(_configuration["DecryptToken:Key"], request.encryptedToken);
                return Ok(new { success = true, data = result });
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Failed to decrypt token.");
                return BadRequest(new { success = false, message = "Invalid token format or decryption failed." });
            }
        }

        /// <summary>
        /// Decrypts with the defaults of Aes.Create, which are CBC mode and PKCS7 padding, so the
        /// sender must encrypt with those settings. The key is the UTF-8 bytes of the configured
        /// string and must come to 16, 24 or 32 bytes. For example, a 32-character ASCII key gives
        /// AES-256, while a 20-character key makes the Key setter throw.
        /// </summary>
        private static string? DecryptString(string key, string cipherText)
        {
            // IV must match the one used during encryption
            byte[] iv = new byte[16];
            // Throws FormatException for input that is not valid Base64, which the caller turns
            // into 400.
            byte[] encrypted = Convert.FromBase64String(cipherText);

            using (Aes aesAlg = Aes.Create())
            {
                aesAlg.Key = Encoding.UTF8.GetBytes(key);
                // The IV is the 16-byte array allocated above, identical on every call, so the
                // encrypting side must use the same IV.
                aesAlg.IV = iv;

                ICryptoTransform decryptor = aesAlg.CreateDecryptor(aesAlg.Key, aesAlg.IV);

                // Decryption runs as the reader pulls bytes, and the padding is checked at the end
                // of the stream. A wrong key or corrupted input therefore usually throws
                // CryptographicException from ReadToEnd.
                using (var ms = new MemoryStream(encrypted))
                using (var cs = new CryptoStream(ms, decryptor, CryptoStreamMode.Read))
                using (var sr = new StreamReader(cs))
                {
                    // StreamReader decodes the plaintext as UTF-8 by default, honouring a byte
                    // order mark if one is present.
                    return sr.ReadToEnd();
                }
            }
        }

        /// <summary>
        /// Completes registration: finds the registration by email, matches the submitted code with
        /// a null user id and rejects codes older than five minutes. It then sets the verification
        /// flag, marks the code used and returns a token from the auth service. Each step stops at
        /// its first failure, and a failure after the flag is set still leaves the user verified
        /// while 500 is returned.
        /// </summary>
        [HttpPost("verify-otp")]
        public async Task<IActionResult> VerifyOtp([FromBody] VerifyOtpRequest request)
        {
            try
            {
                var user = await _userRegistrationRepository.GetUserByEmailAsync(request.email_id);
                if (user == null)
                {
                    _logger.LogWarning("No user found with email: {Email}", request.email_id);
                    return NotFound(ResponseHelper.CreateResponse(HttpStatusCode.NotFound, false, "User not found."));
                }

                // A null record means the submitted code did not match for this registration id
                // and is answered with 400.
                var otpRecord = await _otpRepository.GetOtpRecordAsync(user.ur_id, null, request.otp);
                if (otpRecord == null)
                {
                    _logger.LogWarning("Invalid OTP for user: {Email}", request.email_id);
                    return BadRequest(ResponseHelper.CreateResponse(HttpStatusCode.BadRequest, false, "Invalid OTP."));
                }

                // otp_dt.Value throws if the stored time is null, which ends in the catch as 500.
                // ToUniversalTime treats an Unspecified kind as local time, so the stored value's
                // kind decides the shift applied.
                var otpGeneratedTime = otpRecord.otp_dt.Value.ToUniversalTime();
                var currentTime = DateTime.UtcNow;
                var expirationTime = otpGeneratedTime.AddMinutes(5);

                _logger.LogInformation("OTP generated at: {OtpGeneratedTime}, Current Time: {CurrentTime}, Expiration Time: {ExpirationTime}",
                    otpGeneratedTime, currentTime, expirationTime);

                // Codes last five minutes under a strict comparison. For example, a code generated
                // at 10:00:00 UTC passes a check at 10:05:00 and fails one at 10:05:01.
                if (currentTime > expirationTime)
                {
                    // An expired code is marked used so it cannot be retried; the outcome is only
                    // logged, and the reply is 400 either way.
                    bool isUpdated = await _otpRepository.MarkOtpAsUsedAsync(user.ur_id, null, request.otp);
                    if (isUpdated)
                    {
                        _logger.LogInformation("OTP expired for user ID: {UserId} with OTP: {Otp}, marked as used.", user.ur_id, request.otp);
                    }
                    else
                    {
                        _logger.LogWarning("Failed to mark expired OTP as used for user ID: {UserId} with OTP: {Otp}", user.ur_id, request.otp);
                    }
                    return BadRequest(ResponseHelper.CreateResponse(HttpStatusCode.BadRequest, false, "OTP has expired"));
                }

                // Verification is written before the code is consumed, so the two writes are not
                // undone together if the second fails.
                bool isVerified = await _userRegistrationRepository.SetVerificationFlagAsync(user.ur_id);
                if (!isVerified)
                {
                    return StatusCode(500, ResponseHelper.CreateResponse(HttpStatusCode.InternalServerError, false, "Failed to update verification status"));
                }

                bool otpMarkedUsed = await _otpRepository.MarkOtpAsUsedAsync(user.ur_id, null, request.otp);
                if (!otpMarkedUsed)
                {
                    return StatusCode(500, ResponseHelper.CreateResponse(HttpStatusCode.InternalServerError, false, "Failed to mark OTP as used"));
                }

                // Synchronous call; the token data becomes the payload of the success envelope.
                var tokenResponse = _authService.GetUserRegistrationToken(user.ur_id);
                if (!tokenResponse.Success)
                {
                    return StatusCode(500, ResponseHelper.CreateResponse(HttpStatusCode.InternalServerError, false, "Failed to generate token."));
                }

                return Ok(ResponseHelper.CreateResponse(HttpStatusCode.OK, true, "OTP verified successfully.", tokenResponse.Data));
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error verifying OTP for user: {Email}", request.email_id);
                return StatusCode(500, ResponseHelper.CreateResponse(HttpStatusCode.InternalServerError, false, "An unexpected error occurred."));
            }
        }

        /// <summary>
        /// Stores a DDP id on the caller's registration record. The registration id comes from the
        /// token's claims, not from the body. The Authorization header parameter is bound only to
        /// log whether it was present.
        /// </summary>
        [Authorize]
        [HttpPut("update-ddp")]
        public async Task<IActionResult> UpdateDDP([FromHeader(Name = "Authorization")] string authorizationHeader, [FromBody] UpdateDdpDto request)
        {
            _logger.LogInformation("Received Token: {HasToken}", !string.IsNullOrEmpty(authorizationHeader));
            

            try
            {
                // NameIdentifier is tried before the raw sub claim, since inbound claim mapping
                // can rename sub to NameIdentifier. A missing value or a non-integer value such as
                // abc yields 401.
                var urIdClaim = User.FindFirst(ClaimTypes.NameIdentifier) ?? User.FindFirst("sub");
                if (urIdClaim == null || !int.TryParse(urIdClaim.Value, out int urId))
                {
                    _logger.LogWarning("Invalid or missing token: No 'sub' or 'nameid' claim found.");
                    return Unauthorized(ResponseHelper.CreateResponse(HttpStatusCode.Unauthorized, false, "Invalid or missing token."));
                }

                _logger.LogInformation("Extracted ur_id: {UrId} from token", urId);
                // A false result from the repository is reported as 400 with no further detail.
                bool updated = await _userRegistrationRepository.UpdateDDPAsync(urId, request.DdpId);
                if (!updated)
                {
                    return BadRequest(ResponseHelper.CreateResponse(HttpStatusCode.BadRequest, false, "Failed to update DDP ID."));
                }

                return Ok(ResponseHelper.CreateResponse(HttpStatusCode.OK, true, "DDP ID updated successfully."));
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error updating DDP ID for user.");
                return StatusCode(500, ResponseHelper.CreateResponse(HttpStatusCode.InternalServerError, false, "An error occurred while updating DDP ID.", ex.Message));
            }
        }
        /// <summary>
        /// Checks credentials and reports whether the validated user already has an active session,
        /// without creating or ending any session.
        /// </summary>
        [HttpPost("check-active-session")]
        public async Task<IActionResult> CheckActiveSession([FromBody] LoginRequestDto loginRequest)
        {
            try
            {
                // Checked by hand instead of through ModelState, so a null body also returns 400
                // rather than throwing.
                if (loginRequest == null || string.IsNullOrWhiteSpace(loginRequest.EmailID) || string.IsNullOrWhiteSpace(loginRequest.Password))
                {
                    return BadRequest(ResponseHelper.CreateResponse(HttpStatusCode.BadRequest, false, "Email and password are required."));
                }

                var user = await _authService.ValidateUserAsync(loginRequest.EmailID, loginRequest.Password);
                if (user == null)
                {
                    return Unauthorized(ResponseHelper.CreateResponse(HttpStatusCode.Unauthorized, false, "Invalid email or password."));
                }

                // Session lookups are keyed by user_id from the validated user record, not by a
                // registration id.
                int userId = user.user_id;
                var hasActiveSession = await _sessionRepository.HasActiveSessionAsync(userId);

                return Ok(ResponseHelper.CreateResponse(HttpStatusCode.OK, true, "Session status retrieved.", new { hasActiveSession = hasActiveSession }));
            }
            catch (Exception ex)
            {
                // The null-conditional keeps the log call from throwing when the body was null.
                _logger.LogError(ex, "Error checking the active session for {Email}", loginRequest?.EmailID);
                return StatusCode(StatusCodes.Status500InternalServerError,
                    ResponseHelper.CreateResponse(HttpStatusCode.InternalServerError, false, "Internal Server Error"));
            }
        }


        /// <summary>
        /// Delegates credential and session handling to the auth service. Its result object is
        /// returned as the body, and its own StatusCode becomes the HTTP status, so the service
        /// decides the outcome.
        /// </summary>
        [HttpPost("login")]
        public async Task<IActionResult> Login([FromBody] LoginRequestDto request)
        {
            try
            {
                if (!ModelState.IsValid)
                {
                    return BadRequest(ResponseHelper.CreateValidationErrorResponse(ModelState));
                }

                var result = await _authService.AuthenticateUserAsync(request.EmailID, request.Password);

                return StatusCode(result.StatusCode, result);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "❌ An error occurred during login for {Email}", request.EmailID);
                return StatusCode(StatusCodes.Status500InternalServerError, ResponseHelper.CreateResponse(HttpStatusCode.InternalServerError, false, "An error occurred while processing your request."));
            }
        }
        /// <summary>
        /// Requires a bearer token and then a server-side session check. ValidateSessionAsync
        /// returns an IActionResult: an Unauthorized result is passed straight back, an Ok result
        /// wrapping a SessionValidationResult supplies the user id, and any other shape falls
        /// through to 401.
        /// </summary>
        [HttpGet("user-permissions")]
        [Authorize]
        public async Task<IActionResult> GetUserPermissions()
        {
            try
            {
                var sessionResult = await SessionService.ValidateSessionAsync(HttpContext, _sessionRepository, _logger);
                if (sessionResult is UnauthorizedObjectResult unauthorizedResult)
                {
                    return unauthorizedResult;
                }

                if (sessionResult is OkObjectResult okResult && okResult.Value is SessionValidationResult session)
                {
                    var userId = session.UserId;
                    var response = await _authService.GetUserPermissionsAsync(userId);
                    // As in login, the service's StatusCode becomes the HTTP status and the
                    // response object becomes the body.
                    return StatusCode(response.StatusCode, response);
                }

                return Unauthorized(ResponseHelper.CreateResponse(HttpStatusCode.Unauthorized, false, "Invalid session response."));

            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "❌ Error fetching user permissions");
                return StatusCode(StatusCodes.Status500InternalServerError, ResponseHelper.CreateResponse(HttpStatusCode.InternalServerError, false, "An error occurred while fetching permissions."));
            }
        }

        /// <summary>
        /// Emails a password-reset code to an address known as a registration, as a user, or both.
        /// The registration id is looked up with true first, and again with false when that finds
        /// nothing; the user id comes from the user repository. Only when both are 0 is 404
        /// returned, so an address found in one place proceeds with 0 for the other id.
        /// </summary>
        [HttpPost("forgot-password/send-otp")]
        public async Task<IActionResult> ForgotPasswordSendOtp([FromBody] ForgotPasswordRequestDto request)
        {
            var email = request.email_id; 

            try
            {
                int verifiedRegistrationId = await _userRegistrationRepository.GetUserRegistrationIdAsync(email, true);
                // A result of 0 or less from the first lookup triggers the false lookup; otherwise
                // the true lookup is repeated. For example, if only an unverified registration 12
                // exists, the true lookup returns 0 and the false lookup supplies 12.
                int userRegistrationId = verifiedRegistrationId < 1 ? await _userRegistrationRepository.GetUserRegistrationIdAsync(email, false): await _userRegistrationRepository.GetUserRegistrationIdAsync(email, true);
                int userId = await _userRepository.GetUserIdAsync(email);
                if (userRegistrationId == 0 && userId == 0)
                {
                    _logger.LogWarning("No user found with email: {Email}", email);
                    return NotFound(ResponseHelper.CreateResponse(HttpStatusCode.NotFound, false, "No user found with this email."));
                }

                string otp = OtpHelper.GenerateOtp(6);

                // Here the email is sent before the code is stored, the reverse of the
                // registration flow. If storing fails after a successful send, 500 is returned.
                bool emailSent = await _emailHelper.SendOtpEmailAsync(email, otp, "FORGOT_PASSWORD");
                if (!emailSent)
                {
                    _logger.LogWarning("Failed to send OTP email to: {Email}", email);
                    return BadRequest(ResponseHelper.CreateResponse(HttpStatusCode.BadRequest, false, "Failed to send OTP email."));
                }

                // Both ids are stored with the row, and forgot-password/verify-otp recomputes them
                // the same way to find it, so the two lookups must stay in step.
                bool otpInserted = await _otpRepository.InsertOtpAsync(userRegistrationId, userId, otp, "Forgot Password");
                if (!otpInserted)
                {
                    _logger.LogWarning("Failed to insert OTP for user: {Email}", email);
                    return StatusCode((int)HttpStatusCode.InternalServerError,
                        ResponseHelper.CreateResponse(HttpStatusCode.InternalServerError, false, "Failed to save OTP."));
                }

                _logger.LogInformation("OTP successfully sent to: {Email}", email);

                return Ok(
                    ResponseHelper.CreateResponse(
                        HttpStatusCode.OK,
                        true,
                        "OTP has been sent successfully.")
                );
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "An error occurred while sending OTP to: {Email}", email);
                return StatusCode(
                    (int)HttpStatusCode.InternalServerError,
                    ResponseHelper.CreateResponse(
                        HttpStatusCode.InternalServerError,
                        false,
                        "An unexpected error occurred while processing the request.")
                );
            }
        }

        /// <summary>
        /// Checks a password-reset code and, on success, asks the auth service to reset the
        /// password for the email. The success message reports that an encrypted password was sent.
        /// </summary>
        [HttpPost("forgot-password/verify-otp")]
        public async Task<IActionResult> VerifyOtpForPasswordReset([FromBody] VerifyOtpRequest request)
        {
            try
            {
                // Recomputes the registration id and user id exactly as forgot-password/send-otp
                // does, so GetOtpRecordAsync matches the pair stored with the code.
                int verifiedRegistrationId = await _userRegistrationRepository.GetUserRegistrationIdAsync(request.email_id, true);
                int userRegistrationId = verifiedRegistrationId < 1 ? await _userRegistrationRepository.GetUserRegistrationIdAsync(request.email_id, false) : await _userRegistrationRepository.GetUserRegistrationIdAsync(request.email_id, true);
                int userId = await _userRepository.GetUserIdAsync(request.email_id);
                if (userRegistrationId == 0 && userId == 0)
                {
                    return NotFound(ResponseHelper.CreateResponse(HttpStatusCode.NotFound, false, "User not found."));
                }

                var otpRecord = await _otpRepository.GetOtpRecordAsync(userRegistrationId, userId, request.otp);
                // An unknown code and a code older than five minutes share one 400 reply. The
                // comparison is strict, so a code from 09:00:00 UTC still passes at 09:05:00. A
                // null otp_dt throws and ends as 500.
                if (otpRecord == null || DateTime.UtcNow > otpRecord.otp_dt.Value.ToUniversalTime().AddMinutes(5))
                {
                    return BadRequest(ResponseHelper.CreateResponse(HttpStatusCode.BadRequest, false, "Invalid or expired OTP."));
                }

                // The code is consumed before the reset runs, so a reset failure returned below
                // leaves it already used.
                await _otpRepository.MarkOtpAsUsedAsync(userRegistrationId, userId, request.otp);
                var resetResponse = await _authService.ResetPasswordAsync(request.email_id);

                if (!resetResponse.Success)
                {
                    // The service's failure status and response object are passed through
                    // unchanged.
                    return StatusCode(resetResponse.StatusCode, resetResponse);
                }

                return Ok(ResponseHelper.CreateResponse(HttpStatusCode.OK, true, "OTP verified. Encrypted password sent."));
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error verifying OTP for email: {Email}", request.email_id);
                return StatusCode(500, ResponseHelper.CreateResponse(HttpStatusCode.InternalServerError, false, "An unexpected error occurred."));
            }
        }

        /// <summary>
        /// Sets the password for the user named by the current session rather than by the body,
        /// then ends that user's sessions. The route has no Authorize attribute, so the manual
        /// session check above the update is the only gate. authHeader is bound but not read in the
        /// method.
        /// </summary>
        [HttpPost("forgot-password/set-new-password")]
        public async Task<IActionResult> SetNewPassword(
    [FromHeader(Name = "Authorization")] string authHeader,
    [FromBody] SetNewPasswordDto request)
        {
            try
            {
                // ✅ VALIDATE SESSION
                var sessionResult = await SessionService.ValidateSessionAsync(HttpContext, _sessionRepository, _logger);
                if (sessionResult is UnauthorizedObjectResult unauthorizedResult)
                {
                    return unauthorizedResult;    
                }

                // ✅ Extract userId and email from session
                var session = (OkObjectResult)sessionResult;
                // The cast above throws InvalidCastException for any result that is neither
                // Unauthorized nor Ok. Value is read through dynamic, so a missing UserId or Email
                // member throws at runtime. Both cases end in the catch as 500.
                dynamic sessionData = session.Value;
                int userId = sessionData.UserId;
                string email = sessionData.Email;

                // An empty email in the session data is treated as an invalid token and answered
                // with 401.
                if (string.IsNullOrEmpty(email))
                {
                    return Unauthorized(ResponseHelper.CreateResponse(HttpStatusCode.Unauthorized, false, "Invalid token"));
                }

                // ✅ Proceed with password reset
                var setPasswordResponse = await _authService.SetNewPasswordAsync(userId, request.NewPassword);
                if (!setPasswordResponse.Success)
                {
                    return StatusCode(setPasswordResponse.StatusCode, setPasswordResponse);
                }

                // Runs only after a successful change; its return value is not inspected, and the
                // reply is the service response itself.
                await _sessionRepository.InvalidatePreviousSession(userId);
                return Ok(setPasswordResponse);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error resetting password.");
                return StatusCode(500, ResponseHelper.CreateResponse(HttpStatusCode.InternalServerError, false, "An error occurred."));
            }
        }

    }

}
