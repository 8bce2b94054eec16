/*
 * Shapes of the registration section of an FVCI application. They cover regulator details and the
 * chosen custodian, DDP, DP and designated bank. They also hold yes/no answers with follow-up
 * text, plus repeating prior-association, managing-official and tax-residency rows. Every member
 * is nullable, so drafts bind with gaps. Names are the JSON keys, so renaming one changes the wire
 * format.
 */
using SELVOTEC.Models.Fvci;

namespace SELVOTEC.Models.Application
{
    public class RegistrationForm
    {
        public bool? ProvidedValidForm { get; set; }
        public string? RegulatoryAuthorityName { get; set; }
        public string? RegulatoryAuthorityCountry { get; set; }
        public string? RegulatoryAuthorityWebsite { get; set; }
        public string? RegulatoryAuthorityRegNumber { get; set; }
        public string? RegulatoryAuthorityCategory { get; set; }
        /// <summary>
        /// These registration numbers also appear inside CustodianInfo, DdpInfo and DpInfo, and
        /// nothing keeps the two copies in step.
        /// </summary>
        public string? DdpRegistrationNumber { get; set; }
        public string? CustodianRegistrationNumber { get; set; }
        public string? DpRegistrationNumber { get; set; }
        public string? SelectedCity { get; set; }
        public bool? HasOtherEntity { get; set; }
        public string? OtherEntityDetails { get; set; }
        /// <summary>
        /// Property names differ from their types (CustodianName holds a CustodianInfo); the
        /// property name is the JSON key.
        /// </summary>
        public CustodianInfo? CustodianName { get; set; }
        public DdpInfo? DdpName { get; set; }
        public DpInfo? DpName { get; set; }
        public DesignatedBank? DesignatedBank { get; set; }
        public DisciplinaryHistory? DisciplinaryHistory { get; set; }
        public HasPan? HasPan { get; set; }
        public PriorAssociation? PriorAssociation { get; set; }
        /// <summary>
        /// PriorAssiciationRows (spelled so) is the JSON key; renaming it stops stored data from
        /// binding.
        /// </summary>
        public List<PriorAssociationRow>? PriorAssiciationRows { get; set; }
        public ThroughGlobalCustodian? ThroughGlobalCustodian { get; set; }
        /// <summary>
        /// Same list types as Ekyc's managingOfficialRows and taxResidencyRows, but held
        /// independently.
        /// </summary>
        public List<ManagingOfficialDetails>? managingOfficialRows { get; set; }
        public List<TaxResidency>? taxResidencyRows { get; set; }
    }

    public class CustodianInfo
    {
        public string? Name { get; set; }
        /// <summary>
        /// Value is a string, not a numeric id.
        /// </summary>
        public string? Value { get; set; }
        public string? RegistrationNumber { get; set; }
    }

    public class DdpInfo
    {
        public string? Name { get; set; }
        public string? Value { get; set; }
        public string? RegistrationNumber { get; set; }
        /// <summary>
        /// Nullable, so a DDP sent without an id binds as null rather than 0.
        /// </summary>
        public int? DdpId { get; set; }
    }

    public class DpInfo
    {
        public string? Name { get; set; }
        public string? Value { get; set; }
        public string? RegistrationNumber { get; set; }
        /// <summary>
        /// DpInfo also has a member named DdpId, with the same type as DdpInfo's.
        /// </summary>
        public int? DdpId { get; set; }
    }

    public class DesignatedBank
    {
        public string? DesignatedBankAddress { get; set; }
        /// <summary>
        /// An address exists both here and in DesignatedBankName.Address, and nothing here
        /// reconciles the two.
        /// </summary>
        public DesignatedBankName? DesignatedBankName { get; set; }
    }

    public class DesignatedBankName
    {
        public string? Name { get; set; }
        public string? Value { get; set; }
        public string? Address { get; set; }
    }

    public class DisciplinaryHistory
    {
        public bool? DisciplinaryHistoryRadio { get; set; }
        public string? DisciplinaryHistoryText { get; set; }
    }

    public class HasPan
    {
        public bool? HasPanRadio { get; set; }
        public string? HasPanNumber { get; set; }
    }

    public class PriorAssociation
    {
        /// <summary>
        /// Only the radio; the matching rows are held on RegistrationForm.PriorAssiciationRows.
        /// </summary>
        public bool? PriorAssociationRadio { get; set; }
    }

    public class PriorAssociationRow
    {
        public string? SebiRegNumber { get; set; }
        public string? EntityName { get; set; }
        public string? RegistrationType { get; set; }
        /// <summary>Two entries: registered from, registered to.</summary>
        public List<string>? RegistrationPeriod { get; set; }
    }

    public class ThroughGlobalCustodian
    {
        public bool? ThroughGlobalCustodianRadio { get; set; }
        public string? ThroughGlobalCustodianName { get; set; }
        public string? ThroughGlobalCustodianAddress { get; set; }
        public string? ThroughGlobalCustodianRegistration { get; set; }
        /// <summary>
        /// A whole CountryMaster object, like the other country fields.
        /// </summary>
        public CountryMaster? ThroughGlobalCustodianCountry { get; set; }
    }
}
