/*
 * Serves three POST endpoints that turn a stored application into a downloadable PDF. Each one
 * first validates the caller's session through SessionService and takes the user id from the
 * SessionValidationResult carried in an OkObjectResult. It then loads the data, hands it to
 * IPdfGeneratorService and returns the bytes as an application/pdf file. The first two endpoints
 * load the application by user id and application id together. The certificate endpoint first
 * checks that the application is listed for the user, then loads its data by application id alone.
 * Any exception is logged and answered with a 500 and a fixed message.
 */
using Microsoft.AspNetCore.Mvc;
using SELVOTEC.DTOs.Login;
using SELVOTEC.Interfaces;
using SELVOTEC.Services;

[ApiController]
[Route("api/[controller]")]
public class PdfController : ControllerBase
{
    private readonly IPdfGeneratorService _pdfGeneratorService;
    private readonly IApplicationRepository _applicationRepository;
    private readonly ILogger<PdfController> _logger;
    private readonly ISessionRepository _sessionRepository;
    /// <summary>
    /// Used only by GenerateCertificatePdf, to load certificate data keyed by application id alone.
    /// </summary>
    private readonly IATSMasterRepository _atsmasterRepository;
    /// <summary>
    /// This and the FVCI application repository are used only by the listing check in
    /// GenerateCertificatePdf.
    /// </summary>
    private readonly IRoleRepository _roleRepository;
    private readonly IFvciApplicationRepository _fvciApplicationRepository;


    public PdfController(IPdfGeneratorService pdfGeneratorService, ILogger<PdfController> logger, IApplicationRepository applicationRepository, ISessionRepository sessionRepository, IATSMasterRepository atsmasterRepository, IRoleRepository roleRepository, IFvciApplicationRepository fvciApplicationRepository)
    {
        _roleRepository = roleRepository;
        _fvciApplicationRepository = fvciApplicationRepository;
        _pdfGeneratorService = pdfGeneratorService;
        _logger = logger;
        _applicationRepository = applicationRepository;
        _sessionRepository = sessionRepository;
        _atsmasterRepository = atsmasterRepository;
    }


    /// <summary>
    /// With [ApiController], the simple-typed applicationId binds from the query string, not from
    /// the request body.
    /// </summary>
    [HttpPost("GenerateAndDownload")]
    public async Task<IActionResult> GenerateAndDownloadPdf(string applicationId)
    {
        try
        {
            var sessionResult = await SessionService.ValidateSessionAsync(HttpContext, _sessionRepository, _logger);
            // An UnauthorizedObjectResult from validation is passed back unchanged; any other
            // result that is not an OkObjectResult carrying a SessionValidationResult gets the
            // generic 401 below.
            if (sessionResult is UnauthorizedObjectResult unauthorized)
                return unauthorized;
            if (sessionResult is not OkObjectResult okResult || okResult.Value is not SessionValidationResult sessionValidationResult)
                return Unauthorized(SELVOTEC.Helpers.ResponseHelper.CreateResponse(System.Net.HttpStatusCode.Unauthorized, false, "Invalid session response."));
            int userId = sessionValidationResult.UserId;

            // Fetch the FVCI application data using the repository
            var fvciApplication = _applicationRepository.GetFvciApplicationByIdAsync(userId, applicationId).Result;
            // The .Result above blocks until the repository task finishes; if the task faults, the
            // exception comes wrapped in an AggregateException and is caught by the catch below.
            if (fvciApplication == null)
                return NotFound("Application data not found.");

            // Generate the PDF
            var pdfBytes = _pdfGeneratorService.GeneratePdf(fvciApplication);

            // Check if PDF generation was successful
            if (pdfBytes == null || pdfBytes.Length == 0)
                return BadRequest("PDF generation failed.");

            // Return the PDF as a downloadable file
            return File(pdfBytes, "application/pdf", "Generated_FVCI.pdf");
        }
        catch (Exception ex)
        {
            // The exception detail goes only to the log; the client gets the same fixed text
            // whatever the cause.
            _logger.LogError(ex, "An error occurred during PDF generation.");
            return StatusCode(500, "An error occurred during PDF generation.");
        }
    }

    /// <summary>
    /// Same flow as GenerateAndDownloadPdf, but it calls the annexure generator and names the file
    /// Annexure_FVCI.pdf.
    /// </summary>
    [HttpPost("GenerateAnnexurePdf")]
    public async Task<IActionResult> GenerateAnnexurePdf(string applicationId)
    {
        try
        {
            var sessionResult = await SessionService.ValidateSessionAsync(HttpContext, _sessionRepository, _logger);
            if (sessionResult is UnauthorizedObjectResult unauthorized)
                return unauthorized;
            if (sessionResult is not OkObjectResult okResult || okResult.Value is not SessionValidationResult sessionValidationResult)
                return Unauthorized(SELVOTEC.Helpers.ResponseHelper.CreateResponse(System.Net.HttpStatusCode.Unauthorized, false, "Invalid session response."));
            int userId = sessionValidationResult.UserId;

            // Fetch the FVCI application data using the repository
            var fvciApplication = _applicationRepository.GetFvciApplicationByIdAsync(userId, applicationId).Result;


            if (fvciApplication == null)
                return NotFound("Application data not found.");

            // Generate the PDF
            var pdfBytes = _pdfGeneratorService.GenerateAnnexurePdf(fvciApplication);

            // Check if PDF generation was successful
            if (pdfBytes == null || pdfBytes.Length == 0)
                return BadRequest("PDF generation failed.");

            // Return the PDF as a downloadable file
            return File(pdfBytes, "application/pdf", "Annexure_FVCI.pdf");
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "An error occurred during PDF generation.");
            return StatusCode(500, "An error occurred during PDF generation.");
        }
    }


    /// <summary>
    /// Unlike the other two endpoints, ownership is checked by a separate listing call, and the PDF
    /// data comes from the ATS master repository rather than the application repository.
    /// </summary>
    [HttpPost("GenerateCertificatePdf")]
    public async Task<IActionResult> GenerateCertificatePdf(string applicationId)
    {
        try
        {
            // This log line runs before session validation, so the id is logged even for requests
            // that are later refused.
            _logger.LogInformation("----------------Received application Id: {@applicationId}", applicationId);
            var sessionResult = await SessionService.ValidateSessionAsync(HttpContext, _sessionRepository, _logger);
            if (sessionResult is UnauthorizedObjectResult unauthorized)
                return unauthorized;
            if (sessionResult is not OkObjectResult okResult || okResult.Value is not SessionValidationResult sessionValidationResult)
                return Unauthorized(SELVOTEC.Helpers.ResponseHelper.CreateResponse(System.Net.HttpStatusCode.Unauthorized, false, "Invalid session response."));
            int userId = sessionValidationResult.UserId;

            // A false result gives 404, the same response as a missing application, so the caller
            // cannot tell the two cases apart.
            if (!await SessionService.IsApplicationListedForUserAsync(userId, applicationId, _roleRepository, _fvciApplicationRepository))
                return NotFound("Application data not found.");

            var pdfData = await _atsmasterRepository.GetPdfDataByApplicationIdAsync(applicationId);
            // pdfData goes to the generator without a null check here; a null or empty byte result
            // becomes the 400 below, and a throw becomes the 500.
            var pdfBytes = _pdfGeneratorService.GenerateCertificatePdf(pdfData);

            // Check if PDF generation was successful
            if (pdfBytes == null || pdfBytes.Length == 0)
                return BadRequest("PDF generation failed.");

            // Return the PDF as a downloadable file
            return File(pdfBytes, "application/pdf", "Certificate.pdf");
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "An error occurred during PDF generation.");
            return StatusCode(500, "An error occurred during PDF generation.");
        }
    }
}
