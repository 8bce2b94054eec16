/*
 * Declares the shapes of the registration sections: applicant and entity types as integer codes,
 * intermediary names and numbers, PAN and law-violation flags, beneficial owners by control,
 * compliance officer and emails, regulator, global custodian, law-violation incidents and Indian
 * market associations. FvciBenificialOwnershipByControl and FvciInvestmentManagerDetails have no
 * members.
 */
namespace SELVOTEC.Models.Fvci
{
    public class FvciRegistrationDetails
    {
        /// <summary>
        /// TypeOfApplicant and TypeOfEntity are non-nullable ints, so a missing value reads as 0;
        /// OtherTypeOfApplicant holds free text beside the code.
        /// </summary>
        public int TypeOfApplicant { get; set; }
        public string? OtherTypeOfApplicant { get; set; }
        public int TypeOfEntity { get; set; }
        public bool IsProvidedFactaCrsProvided { get; set; }
        public bool IsComingFromGlobalCustodian { get; set; }
        public string? DdpName { get; set; }
        public string? DdpRegistrationNumber { get; set; }
        public string? CustodianName { get; set; }
        public string? CustodianRegistrationNumber { get; set; }
        public string? DpName { get; set; }
        public string? DpRegistrationNumber { get; set; }
        public string? BankName { get; set; }
        public string? BankAddress { get; set; }
        public bool IsAssociatedWithSecuritiesMarket { get; set; }
        /// <summary>
        /// DoesHoldPan and PanNumber are set independently, and nothing here clears PanNumber when
        /// the flag is false.
        /// </summary>
        public bool DoesHoldPan { get; set; }
        public string? PanNumber { get; set; }
        public bool IsViolatedLaw { get; set; }
    }

    public class FvciBenificialOwnershipByControl
    {
    }

    public class FvciBenificialOwnershipByControlBoDetails
    {
        public string? NameOfBo { get; set; }
        public string? MethodOfControl { get; set; }
        public string? Country { get; set; }
        /// <summary>
        /// ControlPercentage is a nullable decimal, so a share that is not stated stays null rather
        /// than becoming 0.
        /// </summary>
        public decimal? ControlPercentage { get; set; }
        public bool? IsIndividual { get; set; }
    }

    public class FvciInvestmentManagerDetails
    {
    }

    public class FvciComplianceOfficerDetails
    {
        public string? Name { get; set; }
        public string? JobTitle { get; set; }
        public string? PhoneNumber { get; set; }
        /// <summary>
        /// Status is nullable here and on the email rows, so a row without a status keeps null.
        /// </summary>
        public int? Status { get; set; }
    }

    public class FvciComplianceOfficerEmail
    {
        public string? Email { get; set; }
        public int? Status { get; set; }
    }

    public class FvciRegulatoryAuthorityDetails
    {
        public string? RegulatoryAuthorityName { get; set; }
        public string? RegulatoryAuthorityCountry { get; set; }
        public string? RegulatoryAuthorityWebsite { get; set; }
        public string? RegulatoryAuthorityRegNumber { get; set; }
        public string? RegulatoryAuthorityCategory { get; set; }
    }

    public class FvciGlobalCustodianDetails
    {
        public string? Name { get; set; }
        public string? Country { get; set; }
        public string? RegistrationNumber { get; set; }
        public string? Address { get; set; }
    }

    public class FvciIncidentsOfLawViolation
    {
        public string? Description { get; set; }
    }

    public class FvciIndianMarketAssocians
    {
        public string? Name { get; set; }
        public string? AssociatedAs { get; set; }
        public string? RegistrationNumber { get; set; }
        public string? PeriodOfRegistration { get; set; }
    }
}
