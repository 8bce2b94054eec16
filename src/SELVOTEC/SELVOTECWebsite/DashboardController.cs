/*
 * Exposes one GET endpoint that returns the repository's dashboard data with status 200. On any
 * exception it returns 500 with a ResponseObject that holds a fixed message and the exception's
 * own message.
 */
using Microsoft.AspNetCore.Mvc;
using SELVOTEC.DTOs.Login;
using SELVOTEC.Helpers;
using SELVOTEC.Interfaces;
using SELVOTEC.Models;
using SELVOTEC.Services;

namespace SELVOTEC.SELVOTECWebsite
{
    [ApiController]
    [Route("api/[controller]")]
    public class DashboardController : ControllerBase
    {
        private readonly IDashboardRepository _dashboardRepository;
        private const string commonErrorMessage = "Internal Server Error";
        public DashboardController(IDashboardRepository dashboardRepository)
        {
            _dashboardRepository = dashboardRepository;
        }

        [HttpGet("GetDashboardData")]
        public async Task<IActionResult> GetDashboardData()
        {
            try
            {
                var response = await _dashboardRepository.GetDashboardDataAsync();
                return Ok(response);
            }
            catch (Exception ex)
            {
                // Nothing is logged here; the exception text reaches the client inside the
                // response object.
                return StatusCode(500, new ResponseObject<string>(500, false, commonErrorMessage, ex.Message));
            }
        }
    }
}
