/*
 * Shapes of the eKYC section of an FVCI application: the applicant's identity and incorporation
 * details, offices, contacts, officers, income and signatories. Ekyc is the root; nested classes
 * group related fields, and repeating data sits in lists. Countries are held as whole
 * CountryMaster objects rather than as codes. Every member is nullable, so partly filled drafts
 * bind and are saved with gaps. Member names mix PascalCase and camelCase and are the JSON keys,
 * so renaming one changes the wire format.
 */
using SELVOTEC.Models.Fvci;

namespace SELVOTEC.Models.Application
{
    public class Ekyc
    {
        public string? Name { get; set; }
        public DateTime? DateOfIncorporation { get; set; }
        public DateTime? DateOfCommencement { get; set; }
        public string? PlaceOfIncorporation { get; set; }
        /// <summary>
        /// Both country fields take a whole CountryMaster, and nothing here ties the country to its
        /// code entry.
        /// </summary>
        public CountryMaster? CountryOfIncorporation { get; set; }
        public CountryMaster? CountryCodeOfIncorporation { get; set; }
        public string? LegalForm { get; set; }
        public string? LEI { get; set; }
        /// <summary>
        /// Nothing clears CommunicationAddress when SameAsAbove is true, so readers must decide
        /// which of the two wins.
        /// </summary>
        public bool? SameAsAbove { get; set; }
        public string? CommunicationAddress { get; set; }
        /// <summary>
        /// ASP.NET Core's default web JSON settings match names without regard to case, so
        /// ultimateBeneficialOwner and UltimateBeneficialOwner bind to the same member.
        /// </summary>
        public bool? ultimateBeneficialOwner { get; set; }
        /// <summary>
        /// Held as text, so a value such as "25%" is kept as typed.
        /// </summary>
        public string? ultimateBeneficialOwnerHolding { get; set; }
        public bool? beneficialOwnership { get; set; }
        public string? proofOfIdentity { get; set; }
        public string? proofOfAddress { get; set; }
        public DateTime? Date { get; set; }
        public string? TypeOfEntity { get; set; }
        public string? SelectedCity { get; set; }
        /// <summary>
        /// These two are strings rather than bools, so they hold whatever text the client sends.
        /// </summary>
        public string? PoliticallyExposed { get; set; }
        public string? RelatedToPoliticallyExposed { get; set; }
        /// <summary>
        /// One row per tax residency; null means the list was not sent, and [] means it was sent
        /// empty.
        /// </summary>
        public List<TaxResidency>? taxResidencyRows { get; set; }
        public ApplicantOtherName? applicantOtherName { get; set; }
        public RegisteredOffice? registeredOffice { get; set; }
        public ForeignOffice? foreignOffice { get; set; }
        public OfficeInIndia? officeInIndia { get; set; }
        public ContactDetails? contactDetails { get; set; }
        /// <summary>
        /// A single investment manager, using the same Manager shape as the annexure's manager
        /// rows.
        /// </summary>
        public Manager? investmentManager { get; set; }
        public ComplianceOfficerInfo? complianceOfficerInfo { get; set; }
        public ApplicantType? applicantType { get; set; }
        public IncomeDetails? incomeDetails { get; set; }
        /// <summary>
        /// Same list type as RegistrationForm.managingOfficialRows, but held separately.
        /// </summary>
        public List<ManagingOfficialDetails>? managingOfficialRows { get; set; }
        /// <summary>
        /// Reuses the annexure's SignatoryRow, so each signatory can carry owner details.
        /// </summary>
        public List<SignatoryRow>? authSignatories { get; set; }
    }

    public class TaxResidency
    {
        public string? TRCNo { get; set; }
        public CountryMaster? Country { get; set; }
    }

    public class ApplicantOtherName
    {
        /// <summary>
        /// Radio plus text pair; nothing here requires the text when the radio is true.
        /// </summary>
        public bool? OtherNameRadio { get; set; }
        public string? OtherNameField { get; set; }
    }

    /// <summary>
    /// The registered, foreign and Indian offices share a layout but are separate classes with
    /// prefixed names, so each binds its own JSON keys.
    /// </summary>
    public class RegisteredOffice
    {
        public string? RegisteredFlatNum { get; set; }
        public string? RegisteredBuildingName { get; set; }
        public CountryMaster? RegisteredCountryName { get; set; }
        public string? RegisteredRoadName { get; set; }
        public string? RegisteredAreaName { get; set; }
        public string? RegisteredTownName { get; set; }
        public string? RegisteredZipName { get; set; }
        public string? RegisteredStateName { get; set; }
        /// <summary>
        /// The flag does not clear the address fields above it, so both may arrive filled.
        /// </summary>
        public bool? NotApplicableResidence { get; set; }
    }

    public class ForeignOffice
    {
        public string? ForeignFlatNum { get; set; }
        public string? ForeignBuildingName { get; set; }
        public CountryMaster? ForeignCountryName { get; set; }
        public string? ForeignRoadName { get; set; }
        public string? ForeignAreaName { get; set; }
        public string? ForeignTownName { get; set; }
        public string? ForeignZipName { get; set; }
        public string? ForeignStateName { get; set; }
        public bool? NotApplicableForeignOffice { get; set; }
    }

    public class OfficeInIndia
    {
        /// <summary>
        /// Both OfficeInIndiaRadio and NotApplicableIndOffice exist, and nothing here keeps them
        /// consistent.
        /// </summary>
        public bool? OfficeInIndiaRadio { get; set; }
        public string? IndianFlatNum { get; set; }
        public string? IndianBuildingName { get; set; }
        public CountryMaster? IndianCountryName { get; set; }
        public string? IndianRoadName { get; set; }
        public string? IndianAreaName { get; set; }
        public string? IndianTownName { get; set; }
        public string? IndianZipName { get; set; }
        public string? IndianStateName { get; set; }
        public bool? NotApplicableIndOffice { get; set; }
    }

    /// <summary>
    /// Phone and fax numbers for each office use the shared ContactInfo shape, split across
    /// properties.
    /// </summary>
    public class ContactDetails
    {
        public ContactInfo? registered { get; set; }
        public ContactInfo? office { get; set; }
        public ContactInfo? indianOffice { get; set; }
        public ContactInfo? registeredFax { get; set; }
        public ContactInfo? officeFax { get; set; }
        public ContactInfo? indianOfficeFax { get; set; }
        /// <summary>
        /// Plain strings, with no format checks in this model.
        /// </summary>
        public string? MobileNumber { get; set; }
        public string? EmailId { get; set; }
        public string? Website { get; set; }
    }

    /// <summary>A telephone or fax number: country, area code and number.</summary>
    public class ContactInfo
    {
        public CountryMaster? CountryCode { get; set; }
        public string? AreaCode { get; set; }
        public string? Number { get; set; }
    }

    /// <summary>An investment manager entity (eKYC section and annexure manager rows).</summary>
    public class Manager
    {
        public string? NameOfEntity { get; set; }
        public string? TypeOfEntity { get; set; }
        public CountryMaster? Country { get; set; }
        /// <summary>
        /// Flat strings here, unlike ContactDetails, which splits numbers into country, area code
        /// and number.
        /// </summary>
        public string? TelephoneNumber { get; set; }
        public string? FaxNumber { get; set; }
        public string? EmailId { get; set; }
    }

    public class ComplianceOfficerInfo
    {
        public string? ComplianceOfficerInfoName { get; set; }
        public string? ComplianceOfficerInfoJob { get; set; }
        public string? ComplianceOfficerInfoMobile { get; set; }
        public string? ComplianceOfficerInfoFax { get; set; }
        public string? ComplianceOfficerInfoEmail { get; set; }
    }

    public class ApplicantType
    {
        /// <summary>
        /// Both optional; nothing here requires the other-entity text for any particular name.
        /// </summary>
        public string? ApplicantTypeName { get; set; }
        public string? ApplicantTypeOtherEntity { get; set; }
    }

    public class IncomeDetails
    {
        /// <summary>
        /// Held as strings, so ranges or formatted amounts pass through unchanged.
        /// </summary>
        public string? BusinessCode { get; set; }
        public string? AnnualIncome { get; set; }
        public string? AssetLess { get; set; }
        public DateTime? AsOnDate { get; set; }
        /// <summary>
        /// Several income sources may be chosen, each as plain text.
        /// </summary>
        public List<string>? IncomeSource { get; set; }
    }

    /// <summary>One managing official row; the person is held in <see cref="details"/>.</summary>
    public class ManagingOfficialDetails
    {
        /// <summary>
        /// The wrapper makes JSON nest each person under a details key, as in [{"details":{...}}].
        /// </summary>
        public ManagingOfficial? details { get; set; }
    }

    public class ManagingOfficial
    {
        public string? GovernmentIdNumber { get; set; }
        public string? NameAndAddress { get; set; }
        public DateTime? DateOfBirth { get; set; }
        public CountryMaster? TaxResidencyJurisdiction { get; set; }
        public CountryMaster? Nationality { get; set; }
        public string? ActingAsGroupDetails { get; set; }
        /// <summary>
        /// Held as text, like BoGroupPercentageShareHolding in OwnerDetail.
        /// </summary>
        public string? BoGroupShareholding { get; set; }
    }
}
