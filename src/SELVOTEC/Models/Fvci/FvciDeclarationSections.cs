/*
 * Declares the shapes of the declaration sections: sub classes, bank status, KRA permission
 * contacts, beneficial owners by ownership, and the signed undertaking. FvciSubClassDetails is the
 * only type that nests another section: each of its owner rows carries an FvciSubClassDetailsId
 * next to its own Id. The other types are flat, and FvciInformationOfSaSmFvciApplicant has no
 * members at all.
 */
namespace SELVOTEC.Models.Fvci
{
    /// <summary>
    /// A sub class of the applicant, read with the columns the repository's query aliases.
    /// </summary>
    public class FvciSubClassDetails
    {
        public int Id { get; set; }
        public string? FvciApplicationId { get; set; }
        public string? Name { get; set; }
        public DateTime? CreatedAt { get; set; }
        public DateTime? UpdatedAt { get; set; }
        /// <summary>
        /// This list is null rather than empty when it was not read or not sent, so code that
        /// iterates it must check for null first.
        /// </summary>
        public List<FvciSubClassBenificialOwnerDetails>? SubClassBenificialOwnerDetails { get; set; }
    }

    public class FvciSubClassBenificialOwnerDetails
    {
        public int Id { get; set; }
        public int FvciSubClassDetailsId { get; set; }
        public string? Name { get; set; }
        public string? RelationshipWithApplicant { get; set; }
        public string? Pan { get; set; }
        public string? Nationality { get; set; }
        public DateTime? DateOfBirth { get; set; }
        public string? ResidentialAddress { get; set; }
        public string? GovernmentDocIdentityNumber { get; set; }
        public int? Status { get; set; }
        public DateTime? CreatedAt { get; set; }
        public DateTime? UpdatedAt { get; set; }
    }

    public class FvciIsBank
    {
        public bool IsBank { get; set; }
        public string? NameOfBank { get; set; }
        public bool HaveOfficeInIndia { get; set; }
    }

    public class FvciKraPermission
    {
        public bool? IsKraRequired { get; set; }
        public string? NameOfFvciRepresentative { get; set; }
        public string? Email1 { get; set; }
        public string? Email2 { get; set; }
        public string? Email3 { get; set; }
        public string? PhoneNumber { get; set; }
    }

    /// <summary>
    /// This type has no properties, so it serializes to an empty JSON object and takes no values
    /// when it is deserialized.
    /// </summary>
    public class FvciInformationOfSaSmFvciApplicant
    {
    }

    public class FvciInfoBasicOfOwnershipBoDetails
    {
        public string? NameOfBo { get; set; }
        public string? Stake { get; set; }
        public string? NameOfEntity { get; set; }
        public string? Country { get; set; }
        public decimal? StakePercentage { get; set; }
        public bool? IsIndividual { get; set; }
    }

    public class FvciDeclarationUndertakingDetails
    {
        public string? Name { get; set; }
        public string? Capacity { get; set; }
        /// <summary>
        /// Date and DateOfSignature are not nullable, so an undertaking that is read or
        /// deserialized without them holds DateTime.MinValue instead of null.
        /// </summary>
        public DateTime Date { get; set; }
        public string? Place { get; set; }
        public string? NameOfSignatory { get; set; }
        public string? DesignationOfSignatory { get; set; }
        public DateTime DateOfSignature { get; set; }
        public string? Signature { get; set; }
    }
}
