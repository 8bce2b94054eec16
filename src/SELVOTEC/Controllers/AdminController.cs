/*
 * Serves the admin endpoints under api/Admin: listing user registrations, approving or rejecting
 * one, and reading eToken (ATS) rows for a DDP. Each action runs
 * SessionService.ValidateSessionAsync first, returns an UnauthorizedObjectResult from it
 * unchanged, and otherwise takes the caller's user id from the SessionValidationResult inside the
 * OkObjectResult. The caller's profile is then loaded through the user repository, and its role_id
 * and dp_id decide how far the data reaches. Every reply, including errors, is built with
 * ResponseHelper.CreateResponse, and any exception is logged and turned into a 500.
 */
using System.Net;
using System.Security.Claims;
using SELVOTEC.DTOs.Admin;
using SELVOTEC.DTOs.Common;
using SELVOTEC.DTOs.Login;
using SELVOTEC.Helpers;
using SELVOTEC.Interfaces;
using SELVOTEC.Models;
using SELVOTEC.Services;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;

namespace SELVOTEC.Controllers
{
    /// <summary>
    /// The class-level attribute only requires an authenticated caller; the permission policy on
    /// each action adds its own check before the action body runs.
    /// </summary>
    [Authorize]
    [Route("api/[controller]")]
    [ApiController]
    public class AdminController : ControllerBase
    {
        /// <summary>
        /// Repositories and logger come from dependency injection and are assigned once in the
        /// constructor.
        /// </summary>
        private readonly IUserRegistrationRepository _userRegistrationRepository;
        private readonly ISessionRepository _sessionRepository;
        private readonly IUserRepository _userRepository;
        private readonly IPermissionRepository _permissionRepository;
        private readonly IATSMasterRepository _atsMasterRepository;
        private readonly ILogger<AdminController> _logger;

        public AdminController(
            IUserRegistrationRepository userRegistrationRepository,
            ISessionRepository sessionRepository,
            IUserRepository userRepository,
            IPermissionRepository permissionRepository,
            IATSMasterRepository atsMasterRepository,
            ILogger<AdminController> logger)
        {
            _userRegistrationRepository = userRegistrationRepository;
            _sessionRepository = sessionRepository;
            _userRepository = userRepository;
            _permissionRepository = permissionRepository;
            _atsMasterRepository = atsMasterRepository;
            _logger = logger;
        }

        /// <summary>
        /// Returns registrations scoped to the caller: a role 1 caller with one fixed email address
        /// gets the list for a null argument, any other caller gets the list for their dp_id, and a
        /// caller with neither gets a 400.
        /// </summary>
        [Authorize(Policy = "Permission:view_users")]
        [HttpGet("user-registrations")]
        public async Task<IActionResult> GetAllUserRegistrations()
        {
            try
            {
                var sessionValidationResult = await SessionService.ValidateSessionAsync(HttpContext, _sessionRepository, _logger);
                if (sessionValidationResult is UnauthorizedObjectResult unauthorizedResult)
                {
                    return unauthorizedResult;
                }
                // A result that is not an UnauthorizedObjectResult still has to be an
                // OkObjectResult carrying a SessionValidationResult; any other result type, or a
                // null Value, falls to the 401 below.
                var okResult = sessionValidationResult as OkObjectResult;
                if (okResult?.Value is not SessionValidationResult sessionValidation)
                {
                    return Unauthorized(ResponseHelper.CreateResponse(HttpStatusCode.Unauthorized, false, "Invalid session response."));
                }
                int userId = sessionValidation.UserId;
                var userProfileDto = await _userRepository.GetUserProfileByIdAsync(userId);
                if (userProfileDto == null)
                {
                    return NotFound(ResponseHelper.CreateResponse(HttpStatusCode.NotFound, false, "User not found."));
                }
                List<UserRegistration> userRegistrations;
                // Both conditions must hold, and the address is compared after ToLower, so letter
                // case does not matter; a role 1 user with another address falls through to the
                // dp_id branch.
                if (userProfileDto.role_id == 1 && userProfileDto.email_id.ToLower() == "admin@portal.example")
                {
                    // Null is passed here in place of a DP id.
                    userRegistrations = await _userRegistrationRepository.GetAllUserRegistrations(null);
                }
                else if (userProfileDto.dp_id.HasValue)
                {
                    userRegistrations = await _userRegistrationRepository.GetAllUserRegistrations(userProfileDto.dp_id.Value);
                }
                else
                {
                    // Reached by a caller who is neither the fixed admin account nor linked to a
                    // DP.
                    return BadRequest(ResponseHelper.CreateResponse(HttpStatusCode.BadRequest, false, "DP ID not found for this user."));
                }
                var response = ResponseHelper.CreateResponse(HttpStatusCode.OK, true, "User registrations retrieved successfully.", userRegistrations);
                return Ok(response);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error fetching user registrations.");
                // Unlike the approval endpoint, this error reply carries ex.Message as its data.
                return StatusCode(StatusCodes.Status500InternalServerError,
                    ResponseHelper.CreateResponse(HttpStatusCode.InternalServerError, false, "An error occurred while retrieving user registrations.", ex.Message));
            }
        }

        /// <summary>
        /// Approves or rejects one registration, chosen by approvalDto.Approve, within the caller's
        /// DP; a false result from the repository becomes a 404.
        /// </summary>
        [Authorize(Policy = "Permission:approve_users")]
        [HttpPost("approve-user")]
        public async Task<IActionResult> ApproveUserRegistration([FromBody] AdminApprovalDto approvalDto)
        {
            // These two checks sit before the try block and the session check, so a bad body gets
            // a 400 without any session lookup.
            if (approvalDto == null)
            {
                return BadRequest(ResponseHelper.CreateResponse(HttpStatusCode.BadRequest, false, "Approval data is required."));
            }
            // With [ApiController], an invalid model state is normally answered with an automatic
            // 400 before the action runs, so this branch only applies if that behaviour is turned
            // off.
            if (!ModelState.IsValid)
            {
                return BadRequest(ResponseHelper.CreateResponse(HttpStatusCode.BadRequest, false, "Invalid data provided."));
            }
            try
            {
                var sessionValidationResult = await SessionService.ValidateSessionAsync(HttpContext, _sessionRepository, _logger);
                if (sessionValidationResult is UnauthorizedObjectResult unauthorizedResult)
                {
                    return unauthorizedResult;
                }
                var okResult = sessionValidationResult as OkObjectResult;
                if (okResult?.Value is not SessionValidationResult sessionValidation)
                {
                    return Unauthorized(ResponseHelper.CreateResponse(HttpStatusCode.Unauthorized, false, "Invalid session response."));
                }
                int userId = sessionValidation.UserId;
                var userProfileDto = await _userRepository.GetUserProfileByIdAsync(userId);
                if (userProfileDto == null)
                {
                    return NotFound(ResponseHelper.CreateResponse(HttpStatusCode.NotFound, false, "User not found."));
                }
                bool isSuccess;
                if (approvalDto.Approve)
                {
                    _logger.LogInformation("Approving user registration for UR_ID {UrId} by admin user {UserId}", approvalDto.UrId, userId);
                    // GetValueOrDefault passes 0 when the caller has no dp_id, so the repository
                    // receives 0 in place of a missing DP.
                    isSuccess = await _userRegistrationRepository.ApproveUserRegistration(approvalDto.UrId, userProfileDto.dp_id.GetValueOrDefault());
                }
                else
                {
                    _logger.LogInformation("Rejecting user registration for UR_ID {UrId} by admin user {UserId}", approvalDto.UrId, userId);
                    isSuccess = await _userRegistrationRepository.RejectUserRegistration(approvalDto.UrId, userProfileDto.dp_id.GetValueOrDefault());
                }
                if (!isSuccess)
                {
                    // The same 404 answers both cases the repository reports as false, whether the
                    // registration was not found or the caller was not allowed to act on it.
                    return NotFound(ResponseHelper.CreateResponse(HttpStatusCode.NotFound, false, "User not found or unauthorized."));
                }
                string action = approvalDto.Approve ? "approved" : "rejected";
                var response = ResponseHelper.CreateResponse(HttpStatusCode.OK, true, $"User registration {action} successfully.");
                return Ok(response);
            }
            catch (Exception ex)
            {
                // approvalDto cannot be null here because the null check above returns first.
                _logger.LogError(ex, "Error processing user registration for UR_ID {UrId}", approvalDto.UrId);
                // This error reply leaves out the exception message.
                var errorResponse = ResponseHelper.CreateResponse(HttpStatusCode.InternalServerError, false,
                    "An error occurred while processing the user registration.");
                return StatusCode(StatusCodes.Status500InternalServerError, errorResponse);
            }
        }

        /// <summary>
        /// Returns the ATS rows for the DDP given in the query string, wrapped as ats_data.
        /// </summary>
        [Authorize(Policy = "Permission:approve_applications_maker,reject_applications_maker,approve_applications_checker,reject_applications_checker")]
        [HttpGet("etoken")]
        public async Task<IActionResult> GetETokenData([FromQuery] int ddp_id)
        {
            try
            {
                var sessionValidationResult = await SessionService.ValidateSessionAsync(HttpContext, _sessionRepository, _logger);
                if (sessionValidationResult is UnauthorizedObjectResult unauthorizedResult)
                {
                    return unauthorizedResult;
                }

                var okResult = sessionValidationResult as OkObjectResult;
                if (okResult?.Value is not SessionValidationResult sessionValidation)
                {
                    return Unauthorized(ResponseHelper.CreateResponse(HttpStatusCode.Unauthorized, false, "Invalid session response."));
                }

                int userId = sessionValidation.UserId;
                var userProfileDto = await _userRepository.GetUserProfileByIdAsync(userId);
                if (userProfileDto == null)
                {
                    return NotFound(ResponseHelper.CreateResponse(HttpStatusCode.NotFound, false, "User not found."));
                }
                // An admin reads any DDP's signatories; a DDP user only those of their own DDP.
                if (userProfileDto.role_id != 1 && userProfileDto.dp_id != ddp_id)
                {
                    // A 403 is built with StatusCode because Forbid() would hand the request to
                    // the authentication handler instead of returning this body. For example, a
                    // role 2 caller with dp_id 5 who asks for ddp_id=7 gets a 403, and so does a
                    // caller whose dp_id is null, since null never equals 7.
                    return StatusCode(StatusCodes.Status403Forbidden, ResponseHelper.CreateResponse(HttpStatusCode.Forbidden, false, "No access to this DDP's eToken data."));
                }

                var atsData = await _atsMasterRepository.GetATSDataByDDPCodeAsync(ddp_id);
                // A null result and an empty one both give a 404 that names the requested id.
                if (atsData == null || !atsData.Any())
                {
                    return NotFound(ResponseHelper.CreateResponse(HttpStatusCode.NotFound, false, $"No eToken data found for DDP ID {ddp_id}."));
                }

                // The rows are wrapped in an anonymous object, so the response data has a single
                // ats_data property.
                var response = ResponseHelper.CreateResponse(HttpStatusCode.OK, true, "Master Data retrieved successfully", new { ats_data = atsData });
                return Ok(response);
            }
            catch (Exception ex)
            {
                // The requested DDP id is logged with the exception, and ex.Message goes back in
                // the reply.
                _logger.LogError(ex, "Error fetching eToken data for DDP ID {DdpId}", ddp_id);
                return StatusCode(StatusCodes.Status500InternalServerError,
                    ResponseHelper.CreateResponse(HttpStatusCode.InternalServerError, false, "An error occurred while retrieving eToken data.", ex.Message));
            }
        }
    }
}
