/*
 * Shapes of the annexure and declaration sections of an FVCI application. Almost every member is
 * nullable, so partly filled forms bind and round-trip with gaps. AnextureForm holds single
 * answers as nested radio-plus-text objects and repeating data as lists. Four lower-case members
 * carry System.Text.Json's JsonIgnore. Two of them forward to Managers and BeneficialOwners, so
 * either name reaches one list. The other two hold every bank-declaration and consent row. Member
 * names are the JSON keys, so renaming one changes the wire format.
 */
using System.Text.Json.Serialization;
using SELVOTEC.Models.Fvci;

namespace SELVOTEC.Models.Application
{
    public class AnextureForm
    {
        /// <summary>
        /// Nullable bools keep three states: yes, no and unanswered (null).
        /// </summary>
        public bool? IntermediateMaterial { get; set; }
        public string? EntityHolding { get; set; }
        public bool? NoEntityHolding { get; set; }
        public bool? BeneficialOwnership { get; set; }
        /// <summary>
        /// A single answer; seggPortfolio below is a separate list of the same type.
        /// </summary>
        public SeggregatedPortfolio? SeggregatedPortfolio { get; set; }
        public BankDeclaration? BankDeclaration { get; set; }
        public ConsentIntermediary? ConsentIntermediary { get; set; }
        /// <summary>
        /// Null when the client omits the list, which is distinct from an empty list sent as [].
        /// </summary>
        public List<InformationOfSaSmFvciApplicant>? InformationOfSaSmFvciApplicant { get; set; }
        public List<SignatoryRow>? SignatoryRows { get; set; }
        public List<MaterialShareholderRow>? MaterialShareholderRows { get; set; }
        public List<BeneficialOwner>? BeneficialOwners { get; set; }
        public List<Manager>? Managers { get; set; }

        /// <summary>
        /// Nullable ints, so an omitted value stays null instead of becoming 0.
        /// </summary>
        public int? investorEntityType { get; set; }
        public int? eligible23A { get; set; }
        /// <summary>
        /// Separate from SeggregatedPortfolio; nothing links the single value and this list.
        /// </summary>
        public List<SeggregatedPortfolio>? seggPortfolio { get; set; }
        /// <summary>Same list as <see cref="Managers"/>.</summary>
        [JsonIgnore]
        public List<Manager>? managerDetails { get => Managers; set => Managers = value; }
        /// <summary>Same list as <see cref="BeneficialOwners"/>.</summary>
        [JsonIgnore]
        public List<BeneficialOwner>? beneficialOwners { get => BeneficialOwners; set => BeneficialOwners = value; }
        /// <summary>All bank declaration rows read for the application (not sent as JSON).</summary>
        [JsonIgnore]
        public List<BankDeclaration>? bankDeclaration { get; set; }
        /// <summary>All consent rows read for the application (not sent as JSON).</summary>
        [JsonIgnore]
        public List<ConsentIntermediary>? consentIntermediary { get; set; }
    }

    /// <summary>
    /// Radio flag plus free text, each nullable on its own, so either may be missing.
    /// </summary>
    public class SeggregatedPortfolio
    {
        public bool? SeggregatedPortfolioRadio { get; set; }
        public string? SeggregatedPortfolioText { get; set; }
    }

    public class BankDeclaration
    {
        /// <summary>
        /// Unlike the other radio fields, this one is a string, so it holds whatever text the
        /// client sends.
        /// </summary>
        public string? BankDeclarationRadio { get; set; }
        public string? BankDeclarationText { get; set; }
    }

    public class ConsentIntermediary
    {
        /// <summary>
        /// Up to three emails, held as separate fields rather than as a list.
        /// </summary>
        public bool? ConsentIntermediaryRadio { get; set; }
        public string? ConsentIntermediaryName { get; set; }
        public string? ConsentIntermediaryEmail1 { get; set; }
        public string? ConsentIntermediaryEmail2 { get; set; }
        public string? ConsentIntermediaryEmail3 { get; set; }
        public string? ConsentIntermediaryMobile { get; set; }
    }

    public class InformationOfSaSmFvciApplicant
    {
        public string? Name { get; set; }
        public string? RelationWithApplicant { get; set; }
        public string? Pan { get; set; }
        /// <summary>
        /// Nationatlity (spelled so) is the JSON key; renaming it stops stored JSON under the old
        /// name from binding.
        /// </summary>
        public CountryMaster? Nationatlity { get; set; }
        public DateTime? DateOfBirth { get; set; }
        public string? ResidentialAddress { get; set; }
        public string? IdentityDocNumber { get; set; }
    }

    public class SignatoryRow
    {
        public List<string>? Details { get; set; }
        /// <summary>
        /// Each signatory row can carry several owner rows.
        /// </summary>
        public List<OwnerDetail>? OwnerDetails { get; set; }
    }

    public class OwnerDetail
    {
        public string? NameAddressOfBo { get; set; }
        public DateTime? DateOfBirthOfBo { get; set; }
        /// <summary>
        /// TaxResidencyJuridiction (spelled so) binds only under this exact name.
        /// </summary>
        public CountryMaster? TaxResidencyJuridiction { get; set; }
        public CountryMaster? Nationality { get; set; }
        public string? ActingAloneOrMoreNaturalPerson { get; set; }
        /// <summary>
        /// Held as text, unlike PercentageStakeHeld in the rows below, which is a decimal.
        /// </summary>
        public string? BoGroupPercentageShareHolding { get; set; }
        public string? IdentityDocument { get; set; }
    }

    public class MaterialShareholderRow
    {
        public string? NameOfBeneficialOwner { get; set; }
        public string? DirectIndirectStake { get; set; }
        public string? NameOfEntities { get; set; }
        public CountryMaster? CountryOfIncorporationOrNationality { get; set; }
        /// <summary>
        /// As a decimal, 12.5 is kept exactly; a non-numeric JSON value fails to bind.
        /// </summary>
        public decimal? PercentageStakeHeld { get; set; }
        public string? IndividualOrNonIndividual { get; set; }
    }

    public class BeneficialOwner
    {
        public string? NameOfBeneficialOwner { get; set; }
        public string? MethodOfControl { get; set; }
        public CountryMaster? CountryOfIncorporation { get; set; }
        /// <summary>
        /// Same decimal rule as in MaterialShareholderRow.
        /// </summary>
        public decimal? PercentageStakeHeld { get; set; }
        public string? IndividualOrNonIndividual { get; set; }
    }

    /// <summary>
    /// Has its own lists of the same row types as AnextureForm, and nothing here keeps the two in
    /// step.
    /// </summary>
    public class DeclarationAndUndertakingForm
    {
        public string? Name { get; set; }
        public string? Capacity { get; set; }
        public string? Place { get; set; }
        public DateTime? Date { get; set; }
        public string? NameOfSignatory { get; set; }
        public string? DesignationOfSignatory { get; set; }
        public DateTime? DateOfSignature { get; set; }
        public string? Signature { get; set; }
        public List<InformationOfSaSmFvciApplicant>? InformationOfSaSmFvciApplicant { get; set; }
        public List<MaterialShareholderRow>? MaterialShareholderRows { get; set; }
    }
}
