/*
 * Holds a draft record of a global custodian's details, linked to an application by
 * FvciApplicationId. Strings default to empty, and both timestamps default to UTC at construction.
 */
namespace Selvotec.Models
{
    public class DraftFvciGlobalCustodianDetailsDto
    {
        public int Id { get; set; }
        public string? FvciApplicationId { get; set; }
        public string Name { get; set; } = string.Empty;
        public string Country { get; set; } = string.Empty;
        public string RegistrationNumber { get; set; } = string.Empty;
        public string Address { get; set; } = string.Empty;
        public DateTime CreatedAt { get; set; } = DateTime.UtcNow;
        public DateTime UpdatedAt { get; set; } = DateTime.UtcNow;
    }
}
