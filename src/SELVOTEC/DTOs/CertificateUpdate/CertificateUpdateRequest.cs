/*
 * Carries certificate serial number, validity date as text, thumbprint and subject name for an
 * application and asm_id.
 */
namespace SELVOTEC.DTOs.CertificateUpdate
{
    public class CertificateUpdateRequest
    {
        public int application_id { get; set; }
        public int asm_id { get; set; }
        public string? cert_serial_no { get; set; }
        public string? cert_validdate { get; set; }
        public string? cert_thumbprint { get; set; }
        public string? cert_subname { get; set; }
    }
}
