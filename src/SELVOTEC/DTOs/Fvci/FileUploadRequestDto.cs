/*
 * Carries one uploaded form file with its application id, document type and identifier; only
 * applicationId is non-nullable.
 */
using Microsoft.AspNetCore.Http;

namespace SELVOTEC.DTOs.Fvci
{
    public class FileUploadRequestDto
    {
        public IFormFile? file { get; set; }
        public string applicationId { get; set; }
        public string? docType { get; set; }
        public string? documentIdentifier { get; set; }
    }
}
