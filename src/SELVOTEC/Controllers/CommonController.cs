/*
 * An ASP.NET Core API controller under api/common that serves the signed-in user's profile and
 * several lookup lists of master data. The profile action validates the session through
 * SessionService, takes the user id from the validated result, loads the profile from the user
 * repository and returns a ResponseObject with a matching status for each outcome it builds
 * itself. The fixed lookup actions each pass a set type key to the master repository and convert
 * the result with ToActionResult. The masters action takes the type from the query string and
 * returns the repository result inside a 200.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using SELVOTEC.DTOs.Common;
using SELVOTEC.DTOs.Login;
using SELVOTEC.Extensions;
using SELVOTEC.Interfaces;
using SELVOTEC.Models;
using SELVOTEC.Services;

namespace SELVOTEC.Controllers
{
    /// <summary>
    /// Every action below carries AllowAnonymous, which overrides this Authorize, so the profile is
    /// guarded only by the session check inside its action.
    /// </summary>
    [Authorize]
    [ApiController]
    [Route("api/common")]
    public class CommonController : ControllerBase
    {
        private readonly IUserRepository _userRepository;
        private readonly ISessionRepository _sessionRepository;
        private readonly IMasterRepository _masterRepository;
        private readonly ILogger<CommonController> _logger;

        /// <summary>
        /// Sent to clients for any caught exception, so exception details reach only the log.
        /// </summary>
        private const string commonErrorMessage = "Internal Server Error";
        public CommonController(IUserRepository userRepository, ISessionRepository sessionRepository, IMasterRepository masterRepository, ILogger<CommonController> logger)
        {
            _userRepository = userRepository;
            _sessionRepository = sessionRepository;
            _masterRepository = masterRepository;
            _logger = logger;
        }

        [AllowAnonymous]
        [HttpGet("me")]
        public async Task<IActionResult> GetLoggedInUserProfile()
        {
            try
            {
                // Validate session and get user id
                var sessionResult = await SessionService.ValidateSessionAsync(HttpContext, _sessionRepository, _logger);

                // ValidateSessionAsync returns an IActionResult; an UnauthorizedObjectResult from
                // it is passed back unchanged, keeping whatever body it already built.
                if (sessionResult is UnauthorizedObjectResult unauthorized)
                {
                    _logger.LogInformation("Session validation failed.");
                    return unauthorized; // 401 returned
                }

                // Any other result that is not an OkObjectResult carrying a
                // SessionValidationResult is also answered with 401, for example an OkObjectResult
                // whose Value is of some other type.
                if (sessionResult is not OkObjectResult ok || ok.Value is not SessionValidationResult sessionData)
                {
                    _logger.LogInformation("Session validation failed.");
                    return Unauthorized(new ResponseObject<string>(
                        status: 401,
                        success: false,
                        message: "Invalid session response.",
                        data: null
                    ));
                }

                int userId = sessionData.UserId;

                // Fetch user profile
                var user = await _userRepository.GetUserProfileByIdAsync(userId);

                // A valid session whose user id has no profile gets 404 rather than 401.
                if (user is null)
                {
                    return NotFound(new ResponseObject<string>(
                        status: 404,
                        success: false,
                        message: "User not found.",
                        data: null
                    ));
                }

                return Ok(new ResponseObject<object>(
                    status: 200,
                    success: true,
                    message: "User profile retrieved successfully.",
                    data: user
                ));
            }
            catch (Exception ex)
            {
                // The exception is logged here; the client gets the common message alone.
                _logger.LogError(ex, "Error reading the signed-in user's profile.");
                return StatusCode(500,
                    new ResponseObject<string>(
                        status: 500,
                        success: false,
                        message: commonErrorMessage,
                        data: null
                    ));
            }
        }

        [AllowAnonymous]
        [HttpGet("countries")]
        public async Task<IActionResult> GetCountryCodes()
        {
            // The fixed lookup actions leave status mapping to ToActionResult and have no
            // try/catch, so an exception from the repository is not turned into the common 500
            // body here.
            var response = await _masterRepository.GetMasterDataAsync("country");
            return response.ToActionResult();
        }

        [AllowAnonymous]
        [HttpGet("ddps")]
        public async Task<IActionResult> GetDDPs()
        {
            var response = await _masterRepository.GetMasterDataAsync("ddp");
            return response.ToActionResult();
        }

        [AllowAnonymous]
        [HttpGet("custodians")]
        public async Task<IActionResult> GetCustodians()
        {
            var response = await _masterRepository.GetMasterDataAsync("custodian");
            return response.ToActionResult();
        }

        [AllowAnonymous]
        [HttpGet("banks")]
        public async Task<IActionResult> GetBanks()
        {
            var response = await _masterRepository.GetMasterDataAsync("bank");
            return response.ToActionResult();
        }

        [AllowAnonymous]
        [HttpGet("prior-associations")]
        public async Task<IActionResult> GetPriorAssociations()
        {
            var response = await _masterRepository.GetMasterDataAsync("prior_association");
            return response.ToActionResult();
        }

        [AllowAnonymous]
        [HttpGet("masters")]
        public async Task<IActionResult> GetMasterDetails([FromQuery] string? type = null)
        {
            try
            {
                // A missing, empty or whitespace-only type is passed on as an empty string, so
                // null never reaches the repository.
                if (string.IsNullOrWhiteSpace(type))
                {
                    var response = await _masterRepository.GetMasterDataAsync("");
                    // Unlike the fixed lookup actions, this wraps the repository response in Ok,
                    // so the HTTP status is 200 whatever the response itself reports.
                    return Ok(response);
                }

                var responseDefault = await _masterRepository.GetMasterDataAsync(type);
                return Ok(responseDefault);
            }
            catch (Exception ex)
            {
                // The requested type is logged as a structured property next to the exception.
                _logger.LogError(ex, "Error reading master data of type {Type}", type);
                return StatusCode(500,
                    new ResponseObject<string>(
                        status: 500,
                        success: false,
                        message: commonErrorMessage,
                        data: null
                    ));
            }
        }
    }
}
