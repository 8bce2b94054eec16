/*
 * Data shapes for an FVCI application and its drafts. Application holds the core record and the
 * nested form sections. Many sections come as a parsed list or object together with a JSON-string
 * copy of the same section and a status string. The [JsonIgnore] properties are second names that
 * read and write the same backing property, so System.Text.Json writes each such section once.
 * ApplicationDraft keeps a whole draft as one string per user, and the two Draft classes hold
 * contact and KRA-permission rows whose timestamps default to the UTC time at construction.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;
using SELVOTEC.Models.Fvci;

namespace SELVOTEC.Models.Application
{
    public class Application
    {
        /// <summary>
        /// The application id is a string, while UserId is a non-nullable int that defaults to 0
        /// when it is not set.
        /// </summary>
        public string? ApplicationId { get; set; }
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
        public string? FvciRegistrationNumber { get; set; }
        public DateTime? CreatedAt { get; set; }
        public DateTime? UpdatedAt { get; set; }
        public string? Status { get; set; }

        public Ekyc? ekycForm { get; set; }
        public RegistrationForm? registrationForm { get; set; }
        public DeclarationAndUndertakingForm? declarationAndUndertakingForm { get; set; }
        public AnextureForm? anextureForm { get; set; }

        /// <summary>
        /// Each section here comes as a parsed value, a Jsonfile string and a status string; these
        /// are plain auto-properties, so nothing in the class keeps the three in step.
        /// </summary>
        public List<PersonalDetail>? PersonalDetail { get; set; }
        public string? PersonalDetailJsonfile { get; set; }
        public string? PersonalInformationStatus { get; set; }
        public FvciAddressDetails? AddressDetails { get; set; }
        public string? AddressDetailJsonfile { get; set; }
        public string? AddressInformationStatus { get; set; }
        public List<FvciIdentityAndProofDetails>? IdentityAndProofDetails { get; set; }
        public string? IdentityAndProofDetailsJsonfile { get; set; }
        public string? IdentityAndProofDetailsInformationStatus { get; set; }
        public FvciDematDebitAccountDetails? DebitAccountDetails { get; set; }
        public string? DebitAccountDetailsJsonfile { get; set; }
        public string? DebitAccountDetailsInformationStatus { get; set; }
        public List<FvciNomineeDetails>? NomineeDetails { get; set; }
        public string? NomineeDetailsJsonfile { get; set; }
        public string? NomineeDetailsInformationStatus { get; set; }
        public List<FvciFinalSubmitDeclaration>? Document { get; set; }
        public string? DocumentJsonfile { get; set; }
        public string? DocumentInformationStatus { get; set; }
        public List<FvciKycDocument>? fvciKycDocument { get; set; }

        public int? SubAccountCategory { get; set; }
        public int? InvestmentRoute { get; set; }
        public int? RoleCategory { get; set; }
        public string? FormId { get; set; }
        public List<GenerateFormIdSP>? SavedResult { get; set; }
        /// <summary>Same value as <see cref="ApplicationId"/>, under the name the form-A procedures use.</summary>
        [JsonIgnore]
        public string? applicationId { get => ApplicationId; set => ApplicationId = value; }
        /// <summary>Same section as <see cref="ekycForm"/>, under the name the form-A reader uses.</summary>
        [JsonIgnore]
        public Ekyc? eKyc { get => ekycForm; set => ekycForm = value; }
        /// <summary>Same section as <see cref="registrationForm"/>.</summary>
        [JsonIgnore]
        public RegistrationForm? regForm { get => registrationForm; set => registrationForm = value; }
        /// <summary>Same section as <see cref="declarationAndUndertakingForm"/>.</summary>
        [JsonIgnore]
        public DeclarationAndUndertakingForm? declarationForm { get => declarationAndUndertakingForm; set => declarationAndUndertakingForm = value; }
        /// <summary>
        /// These collections are separate from the section lists above; kycDocuments and
        /// fvciKycDocument share an element type but are distinct properties.
        /// </summary>
        public List<InformationOfSaSmFvciApplicant>? InformationOfSaSmFvciApplicant { get; set; }
        public List<ApplicantOtherName>? applicantOtherName { get; set; }
        public List<ApplicantType>? applicantType { get; set; }
        public List<ComplianceOfficerInfo>? complianceOfficerInfo { get; set; }
        public List<ContactDetails>? contacts { get; set; }
        public List<CustodianInfo>? custodians { get; set; }
        public List<DdpInfo>? ddpInfo { get; set; }
        public DesignatedBank? designatedBank { get; set; }
        public List<DesignatedBankName>? designatedBankName { get; set; }
        public List<DisciplinaryHistory>? disciplinaryHistory { get; set; }
        public List<DpInfo>? dpInfo { get; set; }
        public List<HasPan>? hasPan { get; set; }
        public List<IncomeDetails>? incomeDetails { get; set; }
        public List<PriorAssociation>? priorAssociations { get; set; }
        /// <summary>
        /// This property holds another Application, which serializes as a nested object with all
        /// the same members.
        /// </summary>
        public Application? appData { get; set; }
        public List<FvciKycDocument>? kycDocuments { get; set; }
    }

    /// <summary>
    /// DraftData keeps the draft as a single string, and DraftId stays null until a value is
    /// assigned.
    /// </summary>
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

        /// <summary>
        /// These defaults are taken when the object is constructed, so they keep that moment unless
        /// they are overwritten.
        /// </summary>
        public DateTime CreatedAt { get; set; } = DateTime.UtcNow;

        public DateTime UpdatedAt { get; set; } = DateTime.UtcNow;
    }

    public class DraftFvciKraPermissionDto
    {
        public int? Id { get; set; }
        public string? FvciApplicationId { get; set; }

        /// <summary>
        /// Nullable, so it has three states: true, false, or not given.
        /// </summary>
        public bool? IsKraRequired { get; set; }

        public string? NameOfFvciRepresentative { get; set; }

        /// <summary>
        /// The representative's email is kept in three separate fixed slots, not in a list.
        /// </summary>
        public string? Email1 { get; set; }

        public string? Email2 { get; set; }

        public string? Email3 { get; set; }

        public string? PhoneNumber { get; set; }

        public DateTime CreatedAt { get; set; } = DateTime.UtcNow;
        public DateTime UpdatedAt { get; set; } = DateTime.UtcNow;
    }

}
