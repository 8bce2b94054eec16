/*
 * Serves the api/Application endpoints that create or update, read, and update FVCI application
 * forms. Each action validates the session through SessionService the same way, returns the
 * unauthorized result unchanged when there is one, and takes the user id from the session. On
 * writes, that user id replaces any UserId the request body carried. The save path passes the
 * caller's permission codes to the repository, the update path passes the caller's role code, and
 * the read path passes the user id with the application id. Exceptions are logged and returned as
 * 500 replies that include the exception message.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.HttpResults;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using SELVOTEC.Interfaces;
using SELVOTEC.Services;
using System.Net;

namespace SELVOTEC.Controllers
{
    [Authorize]
    [ApiController]
    [Route("api/[controller]")]
    public class ApplicationController : ControllerBase
    {
        private readonly IApplicationRepository _applicationrepository;
  
        private readonly IRoleRepository _roleRepository;
        private readonly IPdfTemplateService _pdfTemplateService;
        private readonly ISessionRepository _sessionRepository;
        private readonly ILogger<ApplicationController> _logger;
      
        /// <summary>
        /// Used only as the error text of GetFvciApplicationByIdAsync; the other actions write
        /// their own message.
        /// </summary>
        private const string commonErrorMessage = "Internal Server Error";
        private readonly IHttpContextAccessor _httpContextAccessor;

        public ApplicationController(
            IApplicationRepository applicationrepository,
            IPdfTemplateService pdfTemplateService,
            IRoleRepository roleRepository,
            ISessionRepository sessionRepository,
            ILogger<ApplicationController> logger,
            IHttpContextAccessor httpContextAccessor)
        {
            _applicationrepository = applicationrepository;
            _pdfTemplateService = pdfTemplateService;
            _roleRepository = roleRepository;
            _sessionRepository = sessionRepository;
            _logger = logger;
            _httpContextAccessor = httpContextAccessor;
        }

        /// <summary>
        /// Creates or updates an application on behalf of the session user and returns the id the
        /// repository gives back as applicationId.
        /// </summary>
        [Authorize(Policy = "Permission:create_fvci_application,create_one_fvci_application")]
        [HttpPost("SaveOrUpdateApplication")]
        public async Task<IActionResult> SaveOrUpdateApplication([FromBody] SELVOTEC.Models.Application.Application application)
        {
            try
            {
                var sessionValidationResult = await SessionService.ValidateSessionAsync(HttpContext, _sessionRepository, _logger);
                if (sessionValidationResult is UnauthorizedObjectResult unauthorizedResult)
                {
                    return unauthorizedResult;
                }

                var okResult = sessionValidationResult as OkObjectResult;
                if (okResult?.Value is not SELVOTEC.DTOs.Login.SessionValidationResult sessionValidation)
                {
                    return Unauthorized(Helpers.ResponseHelper.CreateResponse(HttpStatusCode.Unauthorized, false, "Invalid session response."));
                }

                int userId = sessionValidation.UserId;
                // Overwriting UserId means the value sent in the body is never used.
                application.UserId = userId;

                // Permissions are fetched before the role check, so this lookup runs even when the
                // role check then returns a 401.
                var userPermissions = await _roleRepository.GetUserPermissionAsync(userId);

                var role = await _roleRepository.GetUserRoleAsync(userId);
                // A missing role or a role with no role_code ends the request with a 401 before
                // anything is saved.
                if (role == null || role.role_code == null)
                {
                    _logger.LogError("User role not found for userId: {UserId}", userId);
                    return Unauthorized(Helpers.ResponseHelper.CreateResponse(HttpStatusCode.Unauthorized, false, "Invalid user role."));
                }

                // The permission entries are reduced to a list of their PermissionCode strings,
                // and the repository gets that list together with the user id.
                string savedApplicationId = await _applicationrepository.SaveFvciApplicationAsync(application, userId, userPermissions.Select(i => i.PermissionCode).ToList());

                var response = Helpers.ResponseHelper.CreateResponse(HttpStatusCode.OK, true, "Application saved or updated successfully", new { applicationId = savedApplicationId });
                return Ok(response);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error saving or updating Fvci Application");
                return StatusCode(StatusCodes.Status500InternalServerError, Helpers.ResponseHelper.CreateResponse(HttpStatusCode.InternalServerError, false, "Error occurred while saving or updating the application.", ex.Message));
            }
        }

        /// <summary>
        /// Fetches one application for the session user; the repository result is returned as is.
        /// </summary>
        [Authorize(Policy = "Permission:view_applications")]
        [HttpGet("GetFvciApplicationByIdAsync")]
        public async Task<IActionResult> GetFvciApplicationByIdAsync([FromQuery] string applicationId)
        {
            try
            {

                var sessionValidationResult = await SessionService.ValidateSessionAsync(HttpContext, _sessionRepository, _logger);
                if (sessionValidationResult is UnauthorizedObjectResult unauthorizedResult)
                {
                    return unauthorizedResult;
                }

                var okResult = sessionValidationResult as OkObjectResult;
                if (okResult?.Value is not SELVOTEC.DTOs.Login.SessionValidationResult sessionValidation)
                {
                    return Unauthorized(Helpers.ResponseHelper.CreateResponse(HttpStatusCode.Unauthorized, false, "Invalid session response."));
                }

                _logger.LogInformation("started fetching details");
                int userId = sessionValidation.UserId;
                // Whatever the repository returns, null included, is sent with a 200, because this
                // action does no not-found check.
                var application = await _applicationrepository.GetFvciApplicationByIdAsync(userId, applicationId);
                return Ok(Helpers.ResponseHelper.CreateResponse(HttpStatusCode.OK, true, "Retrieved successfully", application));
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error fetching prior associations");
                return StatusCode(StatusCodes.Status500InternalServerError, Helpers.ResponseHelper.CreateResponse(HttpStatusCode.InternalServerError, false, commonErrorMessage, ex.Message));
            }
        }

        /// <summary>
        /// Updates an application, passing the caller's role code to the repository instead of a
        /// permission list.
        /// </summary>
        [Authorize(Policy = "Permission:edit_application_form")]
        [HttpPost("UpdateApplication")]
        public async Task<IActionResult> UpdateApplication([FromBody] SELVOTEC.Models.Application.Application application)
        {
            try
            {
                var sessionValidationResult = await SessionService.ValidateSessionAsync(HttpContext, _sessionRepository, _logger);
                if (sessionValidationResult is UnauthorizedObjectResult unauthorizedResult)
                {
                    return unauthorizedResult;
                }

                var okResult = sessionValidationResult as OkObjectResult;
                if (okResult?.Value is not SELVOTEC.DTOs.Login.SessionValidationResult sessionValidation)
                {
                    return Unauthorized(Helpers.ResponseHelper.CreateResponse(HttpStatusCode.Unauthorized, false, "Invalid session response."));
                }

                int userId = sessionValidation.UserId;
                // As in the save path, the session user id replaces the one in the body before the
                // repository sees the application.
                application.UserId = userId;
                var role = await _roleRepository.GetUserRoleAsync(userId);
                if (role == null || role.role_code == null)
                {
                    _logger.LogError("User role not found for userId: {UserId}", userId);
                    return Unauthorized(Helpers.ResponseHelper.CreateResponse(HttpStatusCode.Unauthorized, false, "Invalid user role."));
                }
                string roleCode = role.role_code;

                // The role code is checked for null just above, so the repository always gets a
                // non-null string.
                string savedApplicationId = await _applicationrepository.UpdateApplicationAsync(application, roleCode);

                var response = Helpers.ResponseHelper.CreateResponse(HttpStatusCode.OK, true, "Application saved or updated successfully", new { applicationId = savedApplicationId });
                return Ok(response);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error saving or updating Fvci Application");
                return StatusCode(StatusCodes.Status500InternalServerError, Helpers.ResponseHelper.CreateResponse(HttpStatusCode.InternalServerError, false, "Error occurred while saving or updating the application.", ex.Message));
            }
        }
    }
}
