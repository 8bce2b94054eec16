/*
 * Registers Dapper type handlers so that the application's section types can be read from JSON
 * columns and written as JSON columns. The static constructor runs once, before
 * ApplicationRepository is first used, and adds one handler per listed type. Dapper keeps these
 * handlers globally, so they apply to every query in the process, not only to the queries in this
 * class.
 */
using System.Data;
using Dapper;
using Newtonsoft.Json;
using SELVOTEC.Models.Application;

namespace SELVOTEC.Repositories.Fvci
{
    public partial class ApplicationRepository
    {
        /// <summary>
        /// FVCI28Web_getApplication_sp returns each section as one JSON column (nested rows and
        /// country objects included); these handlers let Dapper read such a row into its section type.
        /// </summary>
        static ApplicationRepository()
        {
            AddJsonSection<ApplicantOtherName>();
            AddJsonSection<ApplicantType>();
            AddJsonSection<ComplianceOfficerInfo>();
            AddJsonSection<ContactDetails>();
            AddJsonSection<CustodianInfo>();
            AddJsonSection<DdpInfo>();
            AddJsonSection<DesignatedBank>();
            AddJsonSection<DesignatedBankName>();
            AddJsonSection<DisciplinaryHistory>();
            AddJsonSection<DpInfo>();
            AddJsonSection<HasPan>();
            AddJsonSection<PriorAssociation>();
            AddJsonSection<RegistrationForm>();
            AddJsonSection<ManagingOfficial>();
            AddJsonSection<ManagingOfficialDetails>();
            AddJsonSection<TaxResidency>();
            AddJsonSection<Ekyc>();
            AddJsonSection<InformationOfSaSmFvciApplicant>();
            AddJsonSection<MaterialShareholderRow>();
            AddJsonSection<BeneficialOwner>();
            AddJsonSection<DeclarationAndUndertakingForm>();
            AddJsonSection<AnextureForm>();
            AddJsonSection<SeggregatedPortfolio>();
            AddJsonSection<BankDeclaration>();
            AddJsonSection<ConsentIntermediary>();
            AddJsonSection<IncomeDetails>();
            AddJsonSection<Manager>();
            AddJsonSection<SignatoryRow>();
        }

        private static void AddJsonSection<T>() => SqlMapper.AddTypeHandler(new JsonSectionHandler<T>());

        private sealed class JsonSectionHandler<T> : SqlMapper.TypeHandler<T>
        {
            /// <summary>
            /// A null or DBNull column yields default. Any other value is converted to text and
            /// deserialized, so a column holding malformed JSON makes the query throw.
            /// </summary>
            public override T Parse(object value) =>
                value is null or DBNull ? default! : JsonConvert.DeserializeObject<T>(value.ToString()!)!;

            /// <summary>
            /// Writing follows the same rule in reverse: null is sent as DBNull, and anything else
            /// is sent as its JSON text.
            /// </summary>
            public override void SetValue(IDbDataParameter parameter, T? value) =>
                parameter.Value = value is null ? DBNull.Value : JsonConvert.SerializeObject(value);
        }
    }
}
