/*
 * Declares the shapes of the KYC sections: entity name and incorporation date, tax residence,
 * telephone parts, contact channels, ownership and income. FvciFaxNumberDetails and
 * FvciEkycBenificialOwnerDetails have no members, while the fax number itself is a string on
 * FvciEkycContactDetails.
 */
namespace SELVOTEC.Models.Fvci
{
    public class FvciKycDetails
    {
        public string? Name { get; set; }
        public bool HasOtherName { get; set; }
        public string? OtherName { get; set; }
        public DateTime? DateOfIncorporation { get; set; }
    }

    public class FvciKycLeiDetails
    {
        public string? TrcNumber { get; set; }
        public string? CountryOfTaxResidence { get; set; }
    }

    public class FvciTelephoneNumberDetails
    {
        public string? CountryCode { get; set; }
        public string? StdCode { get; set; }
        public string? PhoneNumber { get; set; }
    }

    public class FvciFaxNumberDetails
    {
    }

    public class FvciEkycContactDetails
    {
        public string? FaxNumber { get; set; }
        public string? Website { get; set; }
        public string? MobileNumber { get; set; }
        public string? EmailId { get; set; }
    }

    public class FvciEkycBenificialOwnerDetails
    {
    }

    public class FvciOwnershipDetails
    {
        public bool IsNoEntityHoldingGt { get; set; }
        /// <summary>
        /// EntityHolding is a plain int, so it reads as 0 when no value is given.
        /// </summary>
        public int EntityHolding { get; set; }
    }

    public class FvciIncomeDetails
    {
        /// <summary>
        /// Dapper reads a string[] value through the handler that FvciApplicationRepository
        /// registers globally, and that handler expects a JSON array column.
        /// </summary>
        public string[]? SourceOfIncome { get; set; }
        public string? CodeOfBusiness { get; set; }
        public decimal? GrossAnnualIncome { get; set; }
        public decimal? NetWorth { get; set; }
        public DateTime? AsOnDate { get; set; }
    }
}
