/*
 * Saves a draft FVCI application with a single stored procedure call. Each section of the DTO is
 * serialized to JSON and passed as its own parameter, next to the application id, user id and role
 * code. sp_SaveDraftFvciApplication answers with the id as one value. The serializer settings and
 * the string[] handler are static and shared by all instances.
 */
using System.Data;
using Dapper;
using Newtonsoft.Json;
using SELVOTEC.DTOs.Fvci;
using SELVOTEC.Interfaces;

namespace SELVOTEC.Repositories.Fvci
{
    public partial class FvciApplicationRepository : IFvciApplicationRepository
    {
        /// <summary>
        /// Every DateTime in every section is written in this pattern: a space instead of the ISO
        /// 'T', no offset and whole seconds. Any milliseconds are therefore dropped before the
        /// procedure sees the value.
        /// </summary>
        private static readonly JsonSerializerSettings SectionJsonSettings = new() { DateFormatString = "yyyy-MM-dd HH:mm:ss" };

        /// <summary>
        /// This runs once per process before the class is first used. Because the handler is
        /// registered through SqlMapper, it also governs string[] values that other repositories
        /// read or send.
        /// </summary>
        static FvciApplicationRepository()
        {
            SqlMapper.AddTypeHandler(new JsonStringArrayHandler());
        }

        /// <summary>
        /// Creates the caller's draft (no ApplicationId) or updates it, storing each section sent
        /// where the section readers read it; returns the application id.
        /// </summary>
        public async Task<string> SaveFvciApplicationAsync(DraftFvciApplicationDto application, string role_code)
        {
            var parameters = new DynamicParameters();
            // Empty, blank and whitespace ids all become NULL, so "" and " " are handled the same
            // as a missing id.
            parameters.Add("@ApplicationId", string.IsNullOrWhiteSpace(application.ApplicationId) ? null : application.ApplicationId);
            parameters.Add("@UserId", application.UserId);
            parameters.Add("@RoleCode", role_code);
            // A section that is null in the DTO is sent as a NULL parameter. A section that is
            // present but empty is still sent as JSON such as {} or [], so the two cases reach the
            // procedure differently.
            parameters.Add("@KycDetailsJson", ToJson(application.KycDetails));
            parameters.Add("@KycLeiDetailsJson", ToJson(application.KycLeiDetails));
            parameters.Add("@AddressDetailsJson", ToJson(application.AddressDetails));
            parameters.Add("@TelephoneNumberDetailsJson", ToJson(application.TelephoneNumberDetails));
            parameters.Add("@FaxNumberDetailsJson", ToJson(application.FaxNumberDetails));
            parameters.Add("@ContactDetailsJson", ToJson(application.ContactDetails));
            parameters.Add("@EkycBenificialOwnerDetailsJson", ToJson(application.EkycBenificialOwnerDetails));
            parameters.Add("@OwnershipDetailsJson", ToJson(application.OwnershipDetails));
            parameters.Add("@IncomeDetailsJson", ToJson(application.IncomeDetails));
            parameters.Add("@RegistrationDetailsJson", ToJson(application.RegistrationDetails));
            parameters.Add("@BenificialOwnershipByControlJson", ToJson(application.BenificialOwnershipByControl));
            parameters.Add("@BenificialOwnershipByControlBoDetailsJson", ToJson(application.BenificialOwnershipByControlBoDetails));
            parameters.Add("@InvestmentManagerDetailsJson", ToJson(application.InvestmentManagerDetails));
            parameters.Add("@ComplianceOfficerDetailsJson", ToJson(application.ComplianceOfficerDetails));
            parameters.Add("@ComplianceOfficerEmailJson", ToJson(application.ComplianceOfficerEmail));
            parameters.Add("@RegulatoryAuthorityDetailsJson", ToJson(application.RegulatoryAuthorityDetails));
            parameters.Add("@GlobalCustodianDetailsJson", ToJson(application.GlobalCustodianDetails));
            parameters.Add("@IncidentsOfLawViolationJson", ToJson(application.IncidentsOfLawViolation));
            parameters.Add("@IsBankJson", ToJson(application.IsBank));
            parameters.Add("@kraPermissionJson", ToJson(application.kraPermission));
            parameters.Add("@InformationOfSaSmFvciApplicantJson", ToJson(application.InformationOfSaSmFvciApplicant));
            parameters.Add("@InfoBasicOfOwnershipBoDetailsJson", ToJson(application.InfoBasicOfOwnershipBoDetails));
            parameters.Add("@IndianMarketAssociansJson", ToJson(application.IndianMarketAssocians));
            parameters.Add("@DeclarationUndertakingDetailsJson", ToJson(application.DeclarationUndertakingDetails));
            parameters.Add("@SubClassDetailsJson", ToJson(application.SubClassDetails));

            // QuerySingleOrDefaultAsync gives null when no row comes back and throws when more
            // than one row does. A null id is passed to the caller as it is.
            return await _dbContext.QuerySingleOrDefaultAsync<string>("sp_SaveDraftFvciApplication", parameters, commandType: CommandType.StoredProcedure);
        }

        /// <summary>
        /// Because SectionJsonSettings is used here, the date pattern applies to every section. A
        /// null section maps to null, which Dapper sends as DBNull.
        /// </summary>
        private static string? ToJson(object? section) =>
            section == null ? null : JsonConvert.SerializeObject(section, SectionJsonSettings);

        /// <summary>Reads a JSON array column (e.g. SourceOfIncome) into a string array.</summary>
        private sealed class JsonStringArrayHandler : SqlMapper.TypeHandler<string[]>
        {
            public override void SetValue(IDbDataParameter parameter, string[]? value) =>
                parameter.Value = value == null ? DBNull.Value : JsonConvert.SerializeObject(value);

            /// <summary>
            /// Only string values are parsed, so any other column value, including DBNull, yields
            /// null. A string that is not a JSON array of strings throws.
            /// </summary>
            public override string[]? Parse(object value) =>
                value is string text ? JsonConvert.DeserializeObject<string[]>(text) : null;
        }
    }
}
