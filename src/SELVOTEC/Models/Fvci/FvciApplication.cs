/*
 * Holds one FVCI application as a single object graph: a few header fields, then one property per
 * form section, each either a single record or a list of records.
 * FvciApplicationRepository.GetFvciApplicationByIdAsync fills every section after it finds the
 * header row. List sections then come back as empty lists when the store has no rows. Single
 * sections stay null.
 */
namespace SELVOTEC.Models.Fvci
{
    /// <summary>
    /// A stored FVCI application with all its sections.
    /// </summary>
    public class FvciApplication
    {
        public string? ApplicationId { get; set; }
        public string? FvciRegistrationNumber { get; set; }
        /// <summary>
        /// A non-nullable DateTime, so it holds DateTime.MinValue unless a loaded or assigned value
        /// replaces it.
        /// </summary>
        public DateTime CreatedAt { get; set; }
        public DateTime UpdatedAt { get; set; }
        /// <summary>
        /// Nullable, so a missing status stays null instead of reading as 0.
        /// </summary>
        public int? Status { get; set; }

        /// <summary>
        /// The sections from here through BenificialOwnershipByControlBoDetails are read in the
        /// repository's first batch of concurrent queries.
        /// </summary>
        public FvciKycDetails? KycDetails { get; set; }
        public List<FvciKycLeiDetails>? KycLeiDetails { get; set; }
        public List<FvciAddressDetails>? AddressDetails { get; set; }
        public List<FvciTelephoneNumberDetails>? TelephoneNumberDetails { get; set; }
        public List<FvciFaxNumberDetails>? FaxNumberDetails { get; set; }
        public FvciEkycContactDetails? ContactDetails { get; set; }
        public List<FvciEkycBenificialOwnerDetails>? EkycBenificialOwnerDetails { get; set; }
        public FvciOwnershipDetails? OwnershipDetails { get; set; }
        public FvciIncomeDetails? IncomeDetails { get; set; }
        public FvciRegistrationDetails? RegistrationDetails { get; set; }
        public List<FvciKycDocument>? KycDocuments { get; set; }
        public FvciBenificialOwnershipByControl? BenificialOwnershipByControl { get; set; }
        public List<FvciBenificialOwnershipByControlBoDetails>? BenificialOwnershipByControlBoDetails { get; set; }

        /// <summary>
        /// The sections from here down are read in the second batch, which starts only after every
        /// section above has been assigned.
        /// </summary>
        public FvciInvestmentManagerDetails? InvestmentManagerDetails { get; set; }
        public FvciComplianceOfficerDetails? ComplianceOfficerDetails { get; set; }
        public FvciComplianceOfficerEmail? ComplianceOfficerEmail { get; set; }
        public FvciRegulatoryAuthorityDetails? RegulatoryAuthorityDetails { get; set; }
        public FvciGlobalCustodianDetails? GlobalCustodianDetails { get; set; }
        public FvciIncidentsOfLawViolation? IncidentsOfLawViolation { get; set; }
        public List<FvciIndianMarketAssocians>? IndianMarketAssocians { get; set; }
        public List<FvciSubClassDetails>? SubClassDetails { get; set; }
        public FvciIsBank? IsBank { get; set; }
        public FvciKraPermission? kraPermission { get; set; }
        public List<FvciInformationOfSaSmFvciApplicant>? InformationOfSaSmFvciApplicant { get; set; }
        public List<FvciInfoBasicOfOwnershipBoDetails>? InfoBasicOfOwnershipBoDetails { get; set; }
        public FvciDeclarationUndertakingDetails? DeclarationUndertakingDetails { get; set; }
    }
}
