/*
 * Describes one KYC document tied to an application by FvciApplicationId: its type, identifier,
 * stored file path, integer status and timestamps.
 */
namespace SELVOTEC.Models.Fvci
{
    public class FvciKycDocument
    {
        public string? FvciApplicationId { get; set; }
        public string? DocumentType { get; set; }
        public string? DocumentIdentifier { get; set; }
        public string? DocumentPath { get; set; }
        public int Status { get; set; }
        public DateTime? CreatedAt { get; set; }
        public DateTime? UpdatedAt { get; set; }
    }
}
