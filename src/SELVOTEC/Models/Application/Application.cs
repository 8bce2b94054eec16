using System;
using System.ComponentModel.DataAnnotations;

namespace SELVOTEC.Models.Application
{
    public class Application
    {
        public int ApplicationId { get; set; }
        public int UserId { get; set; }
        public int? JobId { get; set; }
        public string? ApplicationStatus { get; set; }
        public DateTime? AppliedDate { get; set; }
        public DateTime? CreatedDate { get; set; }
        public DateTime? UpdatedDate { get; set; }
        public string? Name { get; set; }
        public string? Email { get; set; }
        public string? Mobile { get; set; }
        public string? Address { get; set; }
    }

    public class ApplicationDraft
    {
        public int? DraftId { get; set; }
        public int UserId { get; set; }
        public string? DraftData { get; set; }
        public DateTime? CreatedDate { get; set; }
        public DateTime? UpdatedDate { get; set; }
    }


    public class DraftFvciAdditionalContact
    {
        public int? Id { get; set; }

        public string? FvciApplicationId { get; set; } // Nullable - may be null if a draft record
        public string? SalutationCode { get; set; }

        public string? Name { get; set; }

        public string? Email { get; set; }

        public string? PhoneNumber { get; set; }

        public string? MobileNumber { get; set; }

        public DateTime CreatedAt { get; set; } = DateTime.UtcNow;

        public DateTime UpdatedAt { get; set; } = DateTime.UtcNow;
    }

    public class DraftFvciKraPermissionDto
    {
        public int? Id { get; set; }
        public string? FvciApplicationId { get; set; }

        public bool? IsKraRequired { get; set; }

        public string? NameOfFvciRepresentative { get; set; }

        public string? Email1 { get; set; }

        public string? Email2 { get; set; }

        public string? Email3 { get; set; }

        public string? PhoneNumber { get; set; }

        public DateTime CreatedAt { get; set; } = DateTime.UtcNow;
        public DateTime UpdatedAt { get; set; } = DateTime.UtcNow;
    }

}
