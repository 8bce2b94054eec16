namespace SELVOTEC.Models.Application
{
    /// <summary>A row of [Fvci].[PersonalDetail].</summary>
    public class PersonalDetail
    {
        public int UserId { get; set; }
        public string? ApplicationId { get; set; }
    }

    /// <summary>A row of [Fvci].[IdentityAndProofDetails].</summary>
    public class FvciIdentityAndProofDetails
    {
        public int UserId { get; set; }
        public string? ApplicationId { get; set; }
        public bool IsActive { get; set; }
    }

    /// <summary>A row of [Fvci].[DematDebitAccountDetail].</summary>
    public class FvciDematDebitAccountDetails
    {
        public int UserId { get; set; }
        public string? ApplicationId { get; set; }
    }

    /// <summary>A row of [Fvci].[NomineeDetails].</summary>
    public class FvciNomineeDetails
    {
        public int UserId { get; set; }
        public string? ApplicationId { get; set; }
        public bool IsActive { get; set; }
    }

    /// <summary>A row of [Fvci].[FinalSubmitDocuments].</summary>
    public class FvciFinalSubmitDeclaration
    {
        public int UserId { get; set; }
        public string? ApplicationId { get; set; }
        public bool IsActive { get; set; }
    }

    /// <summary>Row returned by the form-id procedures.</summary>
    public class GenerateFormIdSP
    {
        public string? FormId { get; set; }
    }

    /// <summary>Status of one section of an application.</summary>
    public class SectionMasterStatus
    {
        public string? SectionName { get; set; }
        public string? SectionStatus { get; set; }
    }
}
