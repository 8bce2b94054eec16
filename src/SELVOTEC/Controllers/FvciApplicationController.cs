/*
 * Exposes an authenticated HTTP API for drafting, reading, listing, submitting and reviewing FVCI
 * applications, and for uploading, downloading and deleting their PDF documents. Every action runs
 * SessionService.ValidateSessionAsync before any repository call. An UnauthorizedObjectResult from
 * it is passed straight back; otherwise the user id is read from the SessionValidationResult
 * inside the OkObjectResult, and that id, plus a role code from IRoleRepository where an action
 * needs one, is what the repositories receive. Uploaded files are written under a relative
 * "doc/<applicationId>/<category>" folder and recorded as FvciKycDocument rows; deletion removes
 * the file and marks the row inactive, and downloads work the application id back out of the
 * stored path. Most failures are logged and returned as 500 responses built by ResponseHelper that
 * carry the exception message.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using SELVOTEC.DTOs.CertificateUpdate;
using SELVOTEC.DTOs.Fvci;
using SELVOTEC.DTOs.Login;
using SELVOTEC.Helpers;
using SELVOTEC.Interfaces;
using SELVOTEC.Models;
using SELVOTEC.Models.Fvci;
using SELVOTEC.Repositories;
using SELVOTEC.Services;
namespace SELVOTEC.Controllers
{
    /// <summary>
    /// The class-level [Authorize] makes the framework's authentication pass before any action
    /// runs. The session check inside each action is a second gate on top of it, and the permission
    /// policies on some actions narrow access further.
    /// </summary>
    [Authorize]
    [ApiController]
    [Route("api/[controller]")]
    public class FvciApplicationController : ControllerBase
    {
        /// <summary>
        /// Holds all application and document persistence used here, including the ownership checks
        /// ApplicationExistsForUserAsync and the list used by
        /// SessionService.IsApplicationListedForUserAsync.
        /// </summary>
        private readonly IFvciApplicationRepository _fvcirepository;
        private readonly IRoleRepository _roleRepository;
        private readonly IPdfTemplateService _pdfTemplateService;
        private readonly ISessionRepository _sessionRepository;
        private readonly ILogger<FvciApplicationController> _logger;
        /// <summary>
        /// Used only by UploadFileAsync, to reread the application with its document list after a
        /// new document is recorded.
        /// </summary>
        private readonly IApplicationRepository _applicationRepository;

        /// <summary>
        /// Shared message for the 500 responses of GetFvciApplicationByIdAsync,
        /// SubmitApplicationAsync, DownloadFileAsync and ApproveRejectApplicationAsync; the other
        /// actions supply their own text.
        /// </summary>
        private const string commonErrorMessage = "Internal Server Error";

        public FvciApplicationController(
            IFvciApplicationRepository fvcirepository,
            IPdfTemplateService pdfTemplateService, IRoleRepository roleRepository, ISessionRepository sessionRepository,
            ILogger<FvciApplicationController> logger, IApplicationRepository applicationRepository)
        {
            _fvcirepository = fvcirepository;
            _pdfTemplateService = pdfTemplateService;
            _roleRepository = roleRepository;
            _sessionRepository = sessionRepository;
            _logger = logger;
            _applicationRepository = applicationRepository;
        }

        /// <summary>
        /// Stamps the session's user id onto the draft, looks up the caller's role code, and hands
        /// both to SaveFvciApplicationAsync. The repository decides between insert and update and
        /// returns the application id, which is echoed back as ApplicationId.
        /// </summary>
        [HttpPost("SaveOrUpdateApplication")]
        public async Task<IActionResult> SaveOrUpdateApplication([FromBody] DraftFvciApplicationDto application)
        {
            try
            {
                // ValidateSessionAsync returns an IActionResult rather than throwing. An
                // UnauthorizedObjectResult is returned unchanged, so the client sees whatever that
                // service built.
                var sessionValidationResult = await SessionService.ValidateSessionAsync(HttpContext, _sessionRepository, _logger);
                if (sessionValidationResult is UnauthorizedObjectResult unauthorizedResult)
                {
                    return unauthorizedResult;
                }

                // Any other result shape, or an Ok whose Value is not a SessionValidationResult,
                // is also answered with 401. Past this point sessionData is therefore non-null.
                if (sessionValidationResult is not OkObjectResult sessionOkResult || sessionOkResult.Value is not SessionValidationResult sessionData)
                {
                    return Unauthorized(ResponseHelper.CreateResponse(System.Net.HttpStatusCode.Unauthorized, false, "Invalid session response."));
                }

                int userId = sessionData.UserId;
                // This overwrites any UserId the client put in the body, so a draft is always
                // saved under the session's user.
                application.UserId = userId;

                var userRole = await _roleRepository.GetUserRoleAsync(userId);
                // Only null is rejected here. An empty role_code would pass, unlike in
                // ApproveRejectApplicationAsync, which also rejects blank codes.
                if (userRole == null || userRole.role_code == null)
                {
                    _logger.LogError("User role not found for userId: {UserId}", userId);
                    return Unauthorized(ResponseHelper.CreateResponse(System.Net.HttpStatusCode.Unauthorized, false, "Invalid user role."));
                }

                var roleCode = userRole.role_code;

                string applicationId = await _fvcirepository.SaveFvciApplicationAsync(application, roleCode);

                return Ok(ResponseHelper.CreateResponse(System.Net.HttpStatusCode.OK, true, "Application saved or updated successfully", new { ApplicationId = applicationId }));
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error saving or updating Fvci Application");
                // The exception message goes into the response body alongside the fixed text.
                return StatusCode(StatusCodes.Status500InternalServerError, ResponseHelper.CreateResponse(System.Net.HttpStatusCode.InternalServerError, false, "Error occurred while saving or updating the application.", ex.Message));
            }
        }

        /// <summary>
        /// Passes the session user id together with the requested id, so the repository can scope
        /// the lookup to that user. Whatever comes back, including null, is wrapped in a 200
        /// response.
        /// </summary>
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

                if (sessionValidationResult is not OkObjectResult sessionOkResult || sessionOkResult.Value is not SessionValidationResult sessionData)
                {
                    return Unauthorized(ResponseHelper.CreateResponse(System.Net.HttpStatusCode.Unauthorized, false, "Invalid session response."));
                }
                _logger.LogInformation("started fetching details");

                int userId = sessionData.UserId;
                var result = await _fvcirepository.GetFvciApplicationByIdAsync(userId, applicationId);
                return Ok(ResponseHelper.CreateResponse(System.Net.HttpStatusCode.OK, true, "Retrieved successfully", result));
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error fetching prior associations");
                return StatusCode(StatusCodes.Status500InternalServerError, ResponseHelper.CreateResponse(System.Net.HttpStatusCode.InternalServerError, false, commonErrorMessage, ex.Message));
            }
        }

        /// <summary>
        /// Builds a PDF from the stored application and returns it as a download. Unlike most
        /// actions here, its not-found, session and error responses are plain strings rather than
        /// ResponseHelper envelopes.
        /// </summary>
        [HttpGet("DownloadFvciApplicationByIdAsync")]
        public async Task<IActionResult> DownloadFvciApplicationByIdAsync([FromQuery] string applicationId)
        {
            try
            {
                var sessionValidationResult = await SessionService.ValidateSessionAsync(HttpContext, _sessionRepository, _logger);
                if (sessionValidationResult is UnauthorizedObjectResult unauthorizedResult)
                {
                    return unauthorizedResult;
                }

                if (sessionValidationResult is not OkObjectResult sessionOkResult || sessionOkResult.Value is not SessionValidationResult sessionData)
                {
                    return Unauthorized("Invalid session response.");
                }

                int userId = sessionData.UserId;

                // A null application from the user-scoped lookup becomes a 404 before any PDF work
                // starts.
                var application = await _fvcirepository.GetFvciApplicationByIdAsync(userId, applicationId);
                if (application == null)
                {
                    return NotFound("Application not found.");
                }

                // PDF Generate karo
                var pdfBytes = _pdfTemplateService.GeneratePdfFromFvciApplication(application);

                // Filename define karo
                var fileName = $"{applicationId}_Generated_FVCI.pdf";

                // PDF bhej do
                return File(pdfBytes, "application/pdf", fileName);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error generating PDF for ApplicationId: {ApplicationId}", applicationId);
                // The exception is logged with the requested id, but the client gets only a fixed
                // message and no exception text.
                return StatusCode(StatusCodes.Status500InternalServerError, "An error occurred while generating the PDF.");
            }
        }

        /// <summary>
        /// The permission policy is checked by the framework before the body runs; the session and
        /// role checks follow inside.
        /// </summary>
        [Authorize(Policy = "Permission:view_applications")]
        [HttpGet("GetApplicationListAsync")]
        public async Task<IActionResult> GetApplicationListAsync()
        {
            try
            {

                var sessionValidationResult = await SessionService.ValidateSessionAsync(HttpContext, _sessionRepository, _logger);

                if (sessionValidationResult is UnauthorizedObjectResult unauthorizedResult)
                {
                    return unauthorizedResult;
                }

                if (sessionValidationResult is not OkObjectResult sessionOkResult || sessionOkResult.Value is not SessionValidationResult sessionData)
                {
                    return Unauthorized(ResponseHelper.CreateResponse(System.Net.HttpStatusCode.Unauthorized, false, "Invalid session response."));
                }

                // ✅ Extract UserId
                int userId = sessionData.UserId;

                // The role code is required here because the repository's list query takes both
                // the user id and the role code.
                var userRole = await _roleRepository.GetUserRoleAsync(userId);
                if (userRole == null || userRole.role_code == null)
                {
                    _logger.LogError("User role not found for userId: {UserId}", userId);
                    return Unauthorized(ResponseHelper.CreateResponse(System.Net.HttpStatusCode.Unauthorized, false, "Invalid user role."));
                }

                var roleCode = userRole.role_code;


                // Both values go to the repository, which decides which applications this user and
                // role may see.
                var result = await _fvcirepository.GetApplicationListAsync(userId, roleCode);
               
                return Ok(ResponseHelper.CreateResponse(System.Net.HttpStatusCode.OK, true, "Retrieved successfully", result));
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error fetching application list");
                return StatusCode(StatusCodes.Status500InternalServerError, ResponseHelper.CreateResponse(System.Net.HttpStatusCode.InternalServerError, false, "An error occurred while retrieving the application list.", ex.Message));
            }
        }

        /// <summary>
        /// Submission is exposed as a GET with the application id in the query string.
        /// </summary>
        [Authorize(Policy = "Permission:submit_application_form")]
        [HttpGet("SubmitApplicationAsync")]
        public async Task<IActionResult> SubmitApplicationAsync([FromQuery] string applicationId)
        {
            try
            {

                var sessionValidationResult = await SessionService.ValidateSessionAsync(HttpContext, _sessionRepository, _logger);

                if (sessionValidationResult is UnauthorizedObjectResult unauthorizedResult)
                {
                    return unauthorizedResult;
                }

                if (sessionValidationResult is not OkObjectResult sessionOkResult || sessionOkResult.Value is not SessionValidationResult sessionData)
                {
                    return Unauthorized(ResponseHelper.CreateResponse(System.Net.HttpStatusCode.Unauthorized, false, "Invalid session response."));
                }
                int userId = sessionData.UserId;
                // The application must belong to the caller. Otherwise the action answers 401 and
                // SubmitApplicationAsync is never called.
                if (!await _fvcirepository.ApplicationExistsForUserAsync(userId, applicationId))
                {
                    return Unauthorized(ResponseHelper.CreateResponse(System.Net.HttpStatusCode.Unauthorized, false, "User is not authorized for the specified application."));
                }

                var result = await _fvcirepository.SubmitApplicationAsync(userId,applicationId);
                return Ok(ResponseHelper.CreateResponse(System.Net.HttpStatusCode.OK, true, "Retrieved successfully",result));
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error fetching prior associations");
                return StatusCode(StatusCodes.Status500InternalServerError, ResponseHelper.CreateResponse(System.Net.HttpStatusCode.InternalServerError, false, commonErrorMessage, ex.Message));
            }
        }

        #region File Upload and Download

        /// <summary>
        /// Checks run in a fixed order: session, non-empty file, ownership, document category,
        /// identifier, extension, content type. Only after all of them pass is the file written to
        /// disk, recorded in the repository, and the refreshed document list returned.
        /// </summary>
        [HttpPost("UploadFileAsync")]
        public async Task<IActionResult> UploadFileAsync([FromForm] FileUploadRequestDto request)
        {
            try
            {
                var sessionValidationResult = await SessionService.ValidateSessionAsync(HttpContext, _sessionRepository, _logger);

                if (sessionValidationResult is UnauthorizedObjectResult unauthorizedResult)
                {
                    return unauthorizedResult;
                }

                if (sessionValidationResult is not OkObjectResult sessionOkResult || sessionOkResult.Value is not SessionValidationResult sessionData)
                {
                    return Unauthorized(ResponseHelper.CreateResponse(System.Net.HttpStatusCode.Unauthorized, false, "Invalid session response."));
                }
                // A missing file or a zero-byte upload is rejected before any repository call is
                // made.
                if (request.file == null || request.file.Length == 0)
                {
                    return BadRequest(ResponseHelper.CreateResponse(System.Net.HttpStatusCode.BadRequest, false, "No file uploaded."));
                }

                int userId = sessionData.UserId;

                // The caller must own the application. A failed check here returns 400 rather than
                // the 401 used by the other ownership checks.
                bool isValidApplication = await _fvcirepository.ApplicationExistsForUserAsync(userId, request.applicationId);
                if (!isValidApplication)
                {
                    return BadRequest(ResponseHelper.CreateResponse(System.Net.HttpStatusCode.BadRequest, false, "You are not authorized to upload files for this application."));
                }

                // The category comparisons ignore case, so "poa", "Poi" and "ADDITIONAL" are all
                // accepted; null or whitespace is rejected first so the Equals calls below never
                // see null.
                if (string.IsNullOrWhiteSpace(request.docType) ||
                    (!request.docType.Equals("POA", StringComparison.OrdinalIgnoreCase) &&
                     !request.docType.Equals("POI", StringComparison.OrdinalIgnoreCase) &&
                     !request.docType.Equals("additional", StringComparison.OrdinalIgnoreCase)))
                {
                    return BadRequest(ResponseHelper.CreateResponse(System.Net.HttpStatusCode.BadRequest, false, "Invalid document category. Allowed values: POA, POI, additional."));
                }

                // ✅ Document Identifier mandatory if docType is 'additional'
                if (request.docType.Equals("additional", StringComparison.OrdinalIgnoreCase) &&
                    string.IsNullOrWhiteSpace(request.documentIdentifier))
                {
                    // Only the additional category needs an identifier; for POA and POI,
                    // documentIdentifier may be empty and is stored as sent.
                    return BadRequest(ResponseHelper.CreateResponse(System.Net.HttpStatusCode.BadRequest, false, "Document identifier is required for additional documents."));
                }

                var allowedExtension = ".pdf";
                // GetExtension keeps the leading dot, and lowercasing lets "Report.PDF" yield
                // ".pdf" and pass. A name with no extension yields "" and fails the check.
                var fileExtension = Path.GetExtension(request.file.FileName)?.ToLowerInvariant();

                if (fileExtension != allowedExtension)
                {
                    return BadRequest(ResponseHelper.CreateResponse(System.Net.HttpStatusCode.BadRequest, false, "Invalid file type. Only PDF files are allowed."));
                }

                // The content type is whatever the client declared and is checked separately from
                // the extension, so both must say PDF.
                if (!string.Equals(request.file.ContentType, "application/pdf", StringComparison.OrdinalIgnoreCase))
                {
                    return BadRequest(ResponseHelper.CreateResponse(System.Net.HttpStatusCode.BadRequest, false, "Invalid file content type. Only PDF files are allowed."));
                }

                // GetFileName drops any directory part of the client's name, so "scans/a.pdf"
                // becomes "a.pdf" before it is used in a path.
                var originalFileName = Path.GetFileName(request.file.FileName);
                // The GUID prefix stops two uploads with the same name from colliding, so "a.pdf"
                // is stored as "<guid>_a.pdf".
                var uniqueFileName = $"{Guid.NewGuid()}_{originalFileName}";

                // Lowercasing gives one folder per category whatever case was sent, so "POA" and
                // "poa" both land in doc/<applicationId>/poa.
                var category = request.docType.ToLowerInvariant(); // poa/poi/additional
                // The path is relative, so it resolves against the process's current directory.
                // IsPathUnderFolder resolves "doc" the same way, which keeps uploads and the later
                // download and delete checks in agreement.
                string folderPath = Path.Combine("doc", request.applicationId, category);

                if (!Directory.Exists(folderPath))
                {
                    // CreateDirectory also creates the doc root and the application folder if they
                    // do not exist yet.
                    Directory.CreateDirectory(folderPath);
                }

                string filePath = Path.Combine(folderPath, uniqueFileName);

                // The using block closes the file before the database record is written.
                // FileMode.Create would overwrite an existing file, but the GUID name makes a
                // clash unlikely.
                using (var stream = new FileStream(filePath, FileMode.Create))
                {
                    await request.file.CopyToAsync(stream);
                }

                // DocumentPath stores the same relative path string that DownloadFileAsync and
                // DeleteFileAsync later receive. Status 1 marks the record active, and
                // DeleteFileAsync sets it to 0. DocumentType keeps the client's original casing,
                // while the folder name uses the lowercased form.
                var fvciKycDocument = new FvciKycDocument
                {
                    FvciApplicationId = request.applicationId,
                    DocumentType = request.docType,
                    DocumentIdentifier = request.documentIdentifier,
                    DocumentPath = filePath,
                    Status = 1, // Active status
                    UpdatedAt = DateTime.UtcNow
                };

                // DeleteFileAsync uses this same repository call to save its status change.
                await _fvcirepository.UpdateKycDocumentsAsync(request.applicationId, fvciKycDocument);

           


                // The application is reread through the other repository so the response reflects
                // the document list after this upload.
                Models.Application.Application app = await _applicationRepository.GetFvciApplicationByIdAsync(userId, request.applicationId);
                _logger.LogInformation("check kyc status {@Application}", app);

                // The document list is serialized with Newtonsoft into a JSON string, so the
                // response's data field holds a string rather than a nested object.
                return Ok(ResponseHelper.CreateResponse(System.Net.HttpStatusCode.OK, true, "File Uploaded Successfully", Newtonsoft.Json.JsonConvert.SerializeObject(app.fvciKycDocument)));
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "File upload failed.");
                return StatusCode(StatusCodes.Status500InternalServerError, ResponseHelper.CreateResponse(System.Net.HttpStatusCode.InternalServerError, false, "Something went wrong while uploading the file.", ex.Message));
            }
        }

        /// <summary>
        /// filePath has no binding attribute, so it is bound from the query string. It is expected
        /// in the stored form, for example "doc/A1/poa/&lt;guid&gt;_a.pdf".
        /// </summary>
        [HttpGet("DownloadFileAsync")]
        public async Task<IActionResult> DownloadFileAsync([FromHeader(Name = "Authorization")] string authHeader, string filePath)
        {
            try
            {
                var sessionValidationResult = await SessionService.ValidateSessionAsync(HttpContext, _sessionRepository, _logger);

                if (sessionValidationResult is UnauthorizedObjectResult unauthorizedResult)
                {
                    return unauthorizedResult;
                }

                if (sessionValidationResult is not OkObjectResult sessionOkResult || sessionOkResult.Value is not SessionValidationResult sessionData)
                {
                    return Unauthorized(ResponseHelper.CreateResponse(System.Net.HttpStatusCode.Unauthorized, false, "Invalid session response."));
                }

                int userId = sessionData.UserId;
                // An empty path, a path that resolves outside doc, and a missing file all get the
                // same 404, so the caller cannot tell which check failed. Because
                // IsPathUnderFolder resolves full paths first, "doc/../x.pdf" resolves outside doc
                // and is refused.
                if (string.IsNullOrEmpty(filePath) || !IsPathUnderFolder(filePath, "doc") || !System.IO.File.Exists(filePath))
                    return NotFound("File not found.");
                // doc/<applicationId>/...: only an application in the caller's own list
                string applicationId = Path.GetRelativePath(Path.GetFullPath("doc"), Path.GetFullPath(filePath)).Split(Path.DirectorySeparatorChar)[0];
                // The first segment below doc is taken as the application id; for example
                // "doc/A1/poa/g_a.pdf" gives "A1". That application must be in the caller's own
                // list, or the response is the same 404 as for a missing file.
                if (!await SessionService.IsApplicationListedForUserAsync(userId, applicationId, _roleRepository, _fvcirepository))
                    return NotFound("File not found.");

                // The file is copied fully into memory so the FileStream can be closed before the
                // response is sent. FileShare.Read still lets other readers open it at the same
                // time.
                var memory = new MemoryStream();
                using (var stream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    await stream.CopyToAsync(memory);
                }

                // CopyToAsync leaves the position at the end of the stream. Without this reset,
                // File() would send zero bytes.
                memory.Position = 0; // very important!

                // The content type is fixed to PDF because UploadFileAsync accepts only .pdf
                // files.
                var contentType = "application/pdf";
                // The download name is the stored name, including its GUID prefix.
                var fileName = Path.GetFileName(filePath);

                return File(memory, contentType, fileName);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error fetching prior associations");
                return StatusCode(StatusCodes.Status500InternalServerError, ResponseHelper.CreateResponse(System.Net.HttpStatusCode.InternalServerError, false, commonErrorMessage, ex.Message));
            }
        }

        /// <summary>
        /// Ownership is checked first, then the path must lie under this application's own doc
        /// folder. The file is removed and the matching record is kept but marked inactive.
        /// </summary>
        [HttpPost("DeleteFileAsync")]
        public async Task<IActionResult> DeleteFileAsync([FromBody] DeleteFileRequest request)
        {
            try
            {
                var sessionValidationResult = await SessionService.ValidateSessionAsync(HttpContext, _sessionRepository, _logger);

                if (sessionValidationResult is UnauthorizedObjectResult unauthorizedResult)
                {
                    return unauthorizedResult;
                }

                if (sessionValidationResult is not OkObjectResult sessionOkResult || sessionOkResult.Value is not SessionValidationResult sessionData)
                {
                    return Unauthorized(ResponseHelper.CreateResponse(System.Net.HttpStatusCode.Unauthorized, false, "Invalid session response."));
                }
                // A caller who does not own the application gets 401 before the path is even
                // looked at.
                bool isValidApplication = await _fvcirepository.ApplicationExistsForUserAsync(sessionData.UserId, request.ApplicationId);
                if (!isValidApplication)
                {
                    return Unauthorized(ResponseHelper.CreateResponse(System.Net.HttpStatusCode.Unauthorized, false, "User is not authorized for the specified application."));
                }

                if (string.IsNullOrEmpty(request.FilePath))
                {
                    return BadRequest(ResponseHelper.CreateResponse(System.Net.HttpStatusCode.BadRequest, false, "File path is required."));
                }

                // Limiting the path to doc/<ApplicationId> means a file belonging to another
                // application is refused even when the caller owns this one. A null ApplicationId
                // falls back to the doc root itself.
                if (!IsPathUnderFolder(request.FilePath, Path.Combine("doc", request.ApplicationId ?? string.Empty)))
                {
                    return BadRequest(ResponseHelper.CreateResponse(System.Net.HttpStatusCode.BadRequest, false, "Invalid file path."));
                }

                // ✅ Delete physical file if exists
                if (System.IO.File.Exists(request.FilePath))
                {
                    // A file that is already gone is not an error; the record below is still
                    // marked inactive.
                    System.IO.File.Delete(request.FilePath);
                }

                // ✅ Mark the document record as inactive
                var document = await _fvcirepository.GetDocumentByPathAsync(request.ApplicationId, request.FilePath);

                // When no record matches, the update is skipped and the action still reports
                // success.
                if (document != null)
                {
                    // This is a soft delete: the row stays, with status 0 and a fresh UTC
                    // timestamp, and UpdateKycDocumentsAsync saves it.
                    document.Status = 0;
                    document.UpdatedAt = DateTime.UtcNow;

                    await _fvcirepository.UpdateKycDocumentsAsync(request.ApplicationId, document);
                }

                return Ok(ResponseHelper.CreateResponse(System.Net.HttpStatusCode.OK, true, "Document deleted successfully."));
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error deleting document.");
                return StatusCode(StatusCodes.Status500InternalServerError, ResponseHelper.CreateResponse(System.Net.HttpStatusCode.InternalServerError, false, "An error occurred while deleting the document.", ex.Message));
            }
        }

        /// <summary>
        /// Resolves both paths against the current directory and compares them as prefixes,
        /// ignoring case. Trimming trailing separators and adding exactly one keeps sibling folders
        /// out: with root "/app/doc/", "/app/doc2/x.pdf" fails. The folder itself, "/app/doc", also
        /// fails because it lacks the trailing separator.
        /// </summary>
        private static bool IsPathUnderFolder(string path, string folder)
        {
            var root = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            return Path.GetFullPath(path).StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }
        #endregion

        /// <summary>
        /// Passes the status text through to the repository with the caller's user id and role
        /// code; the repository applies the approval or rejection.
        /// </summary>
        [Authorize(Policy = "Permission:approve_applications_maker,reject_applications_maker,approve_applications_checker,reject_applications_checker")]
        [HttpGet("ApproveRejectApplicationAsync")]
        public async Task<IActionResult> ApproveRejectApplicationAsync([FromQuery] string applicationId, [FromQuery] string status, [FromQuery] string remarks = "")
        {
            try
            {
                var sessionValidationResult = await SessionService.ValidateSessionAsync(HttpContext, _sessionRepository, _logger);

                if (sessionValidationResult is UnauthorizedObjectResult unauthorizedResult)
                {
                    return unauthorizedResult;
                }

                if (sessionValidationResult is not OkObjectResult sessionOkResult || sessionOkResult.Value is not SessionValidationResult sessionData)
                {
                    return Unauthorized(ResponseHelper.CreateResponse(System.Net.HttpStatusCode.Unauthorized, false, "Invalid session response."));
                }

                int userId = sessionData.UserId;


                var userRole = await _roleRepository.GetUserRoleAsync(userId);
                // Unlike the other role checks in this class, a blank role_code is rejected here
                // as well as a null one.
                if (userRole == null || string.IsNullOrWhiteSpace(userRole.role_code))
                {
                    _logger.LogError("User role not found for userId: {UserId}", userId);
                    return Unauthorized(ResponseHelper.CreateResponse(System.Net.HttpStatusCode.Unauthorized, false, "Invalid user role."));
                }

                // Any status that starts with "reject", in any case, needs remarks. For example,
                // "Rejected" with empty remarks returns 400, while "approve" with empty remarks
                // passes.
                if (status.StartsWith("reject", StringComparison.OrdinalIgnoreCase) && string.IsNullOrWhiteSpace(remarks))
                {
                    return BadRequest(ResponseHelper.CreateResponse(System.Net.HttpStatusCode.BadRequest, false, "Remarks are mandatory when rejecting an application."));
                }

                var roleCode = userRole.role_code;

                // Note the argument order: remarks comes before status.
                var result = await _fvcirepository.ApproveRejectApplicationAsync(userId, roleCode, applicationId, remarks, status);
                return Ok(ResponseHelper.CreateResponse(System.Net.HttpStatusCode.OK, true, "Submitted successfully", result));
            }
            catch (Exception ex)
            {
                // The application id from the query is included in the log entry for tracing.
                _logger.LogError(ex, "Error processing application approval/rejection for ApplicationId: {ApplicationId}", applicationId);
                return StatusCode(StatusCodes.Status500InternalServerError, ResponseHelper.CreateResponse(System.Net.HttpStatusCode.InternalServerError, false, commonErrorMessage, ex.Message));
            }
        }

        /// <summary>
        /// Records the selected user list and the sign-required flag for an application. Access is
        /// granted when the application appears in the caller's own list, rather than through the
        /// ownership check used for uploads and submission.
        /// </summary>
        [Authorize(Policy = "Permission:approve_applications_maker,reject_applications_maker,approve_applications_checker,reject_applications_checker")]
        [HttpPost("ATSSelectedUser")]
        public async Task<IActionResult> AddATSSelectedUserData([FromBody] ApproveRejectRequest request)
        {
            try
            {
                var sessionValidationResult = await SessionService.ValidateSessionAsync(HttpContext, _sessionRepository, _logger);

                if (sessionValidationResult is UnauthorizedObjectResult unauthorizedResult)
                {
                    return unauthorizedResult;
                }

                if (sessionValidationResult is not OkObjectResult sessionOkResult || sessionOkResult.Value is not SessionValidationResult sessionData)
                {
                    return Unauthorized(ResponseHelper.CreateResponse(System.Net.HttpStatusCode.Unauthorized, false, "Invalid session response."));
                }

                // ApplicationId is converted with ToString because the list check works with
                // string ids; an application missing from the list gets 401.
                if (!await SessionService.IsApplicationListedForUserAsync(sessionData.UserId, request.ApplicationId.ToString(), _roleRepository, _fvcirepository))
                {
                    return Unauthorized(ResponseHelper.CreateResponse(System.Net.HttpStatusCode.Unauthorized, false, "User is not authorized for the specified application."));
                }

                var result = await _fvcirepository.ATSSelectedUser(request.ApplicationId, request.AtsUserList,request.SignReqd);
                return Ok(ResponseHelper.CreateResponse(System.Net.HttpStatusCode.OK, true, "Submitted successfully", result));
            }
            catch (Exception ex)
            {

                _logger.LogError(ex, "Error processing request");
                return StatusCode(StatusCodes.Status500InternalServerError, ResponseHelper.CreateResponse(System.Net.HttpStatusCode.InternalServerError, false, "An error occurred while processing the request.", ex.Message));
            }
        }
        /// <summary>
        /// Saves certificate details (serial number, validity date, thumbprint and subject name)
        /// against an application and asm_id, together with the acting user id.
        /// </summary>
        [Authorize(Policy = "Permission:approve_applications_maker,reject_applications_maker,approve_applications_checker,reject_applications_checker")]
        [HttpPost("ATSUpdateCertificate")]
        public async Task<IActionResult> AddATSCertificateData([FromBody] CertificateUpdateRequest request)
        {
            try
            {
                // The whole request body is logged as JSON before the session is validated.
                _logger.LogInformation("Received request: " + System.Text.Json.JsonSerializer.Serialize(request));

                var sessionValidationResult = await SessionService.ValidateSessionAsync(HttpContext, _sessionRepository, _logger);


                if (sessionValidationResult is UnauthorizedObjectResult unauthorizedResult)
                {
                    return unauthorizedResult;
                }

                if (sessionValidationResult is not OkObjectResult sessionOkResult || sessionOkResult.Value is not SessionValidationResult sessionData)
                {
                    return Unauthorized(ResponseHelper.CreateResponse(System.Net.HttpStatusCode.Unauthorized, false, "Invalid session response."));
                }

                int userId = sessionData.UserId;

                _logger.LogInformation($"ATS UserId: {userId}");
                // As in AddATSSelectedUserData, the application must appear in the caller's list,
                // or the action answers 401.
                if (!await SessionService.IsApplicationListedForUserAsync(userId, request.application_id.ToString(), _roleRepository, _fvcirepository))
                {
                    return Unauthorized(ResponseHelper.CreateResponse(System.Net.HttpStatusCode.Unauthorized, false, "User is not authorized for the specified application."));
                }

                // The session user id is passed last so the repository receives the acting user
                // along with the certificate fields.
                var result = await _fvcirepository.ATSUpdateCertificate(
                      request.application_id,
                      request.asm_id,
                      request.cert_serial_no,
                      request.cert_validdate,
                      request.cert_thumbprint,
                      request.cert_subname,
                      userId
                  );
            
                return Ok(ResponseHelper.CreateResponse(System.Net.HttpStatusCode.OK, true, "Submitted successfully", result));
            }
            catch (Exception ex)
            {

                // Unlike the other actions, any exception here returns 400 with a fixed body and
                // without the exception message.
                _logger.LogError(ex, "Failed to decrypt token.");
                return BadRequest(new { success = false, message = "Invalid token format or decryption failed." });
            }
        }
    }
}
