/*
 * Loads a complete FVCI application from the database and writes single KYC document rows.
 * GetFvciApplicationByIdAsync first reads the application header for a user and application id.
 * Only when that read finds a record does it run the section reads, which take the application id
 * alone. The section reads run in two batches; each batch is started together and awaited with
 * Task.WhenAll, and the results are then copied onto the application object. Most reads call
 * stored procedures through _dbContext with the id as a named parameter. The sub-class read uses
 * inline SQL and issues one extra query per sub class.
 */
using Dapper;
using Microsoft.Extensions.Logging;
using SELVOTEC.Data;
using SELVOTEC.Interfaces;
using SELVOTEC.Models.Fvci;
using System.Data;

namespace SELVOTEC.Repositories.Fvci
{
    public partial class FvciApplicationRepository : IFvciApplicationRepository
    {

        /// <summary>
        /// Writes one KYC document through the UpsertFvciKycDocuments stored procedure. A null
        /// document is skipped with no error and no database call.
        /// </summary>
        public async Task UpdateKycDocumentsAsync(string applicationId, FvciKycDocument kycDocuments)
        {
            if (kycDocuments != null)
            {
                // Stamps the caller's object with applicationId and replaces any id it carried, so
                // the passed-in instance changes as a side effect and the parameter below always
                // equals the method argument.
                kycDocuments.FvciApplicationId = applicationId;
                var parameters = new DynamicParameters();
                parameters.Add("@FvciApplicationId", kycDocuments.FvciApplicationId);
                parameters.Add("@DocumentType", kycDocuments.DocumentType);
                parameters.Add("@DocumentIdentifier", kycDocuments.DocumentIdentifier);
                parameters.Add("@DocumentPath", kycDocuments.DocumentPath);
                parameters.Add("@Status", kycDocuments.Status);
                parameters.Add("@CreatedAt", kycDocuments.CreatedAt);
                parameters.Add("@UpdatedAt", kycDocuments.UpdatedAt);

                // The procedure name has no schema prefix, unlike the fax read that uses
                // _schemaName. All seven values are passed exactly as the caller set them,
                // including CreatedAt and UpdatedAt, which this method never fills in.
                await _dbContext.ExecuteAsync($"UpsertFvciKycDocuments", parameters, commandType: CommandType.StoredProcedure);
            }
        }

        /// <summary>
        /// Returns null with a warning log when the header lookup finds nothing for this user and
        /// application. A failure in any query is rethrown instead of becoming null.
        /// </summary>
        public async Task<FvciApplication?> GetFvciApplicationByIdAsync(int userId, string applicationId)
        {
            try
            {
                // This is the only call that uses userId, so it alone ties the application to the
                // user. Every later read filters by applicationId only.
                var application = await GetApplicationDetailsAsync(userId, applicationId);
                if (application == null)
                {
                    _logger.LogWarning("No application found for ApplicationId: {ApplicationId} and UserId: {UserId}", applicationId, userId);
                    return null;
                }

                // All thirteen reads are started here before any of them is awaited, so they are
                // in flight together on the same _dbContext.
                var kycTask = GetKycDetailsAsync(applicationId);
                var kycLeiTask = GetKycLeiDetailsAsync(applicationId);
                var addressTask = GetAddressDetailsAsync(applicationId);
                var telephoneTask = GetTelephoneNumberDetailsAsync(applicationId);
                var faxDetailsTask = GetFaxNumberDetailsAsync(applicationId);
                var contactTask = GetContactDetailsAsync(applicationId);
                var beneficialOwnerTask = GetBeneficialOwnerDetailsAsync(applicationId);
                var ownershipTask = GetOwnershipDetailsAsync(applicationId);
                var incomeDetailsTask = GetIncomeDetailsAsync(applicationId);
                var registrationDetailsTask = GetRegistrationDetailsAsync(applicationId);
                var kycDocumentDetailsTask = GetKycDocumentsAsync(applicationId);
                var beneficialOwnershipTask = GetBeneficialOwnershipByControlDetailsAsync(applicationId);
                var beneficialOwnersListTask = GetBeneficialOwnershipByControlDetailsListAsync(applicationId);

                // Waiting for the whole batch before reading any result means the first query that
                // faults throws here and the rest are not read. The outer catch logs that failure
                // and passes it on, so callers can tell a failed load from a missing application.
                await Task.WhenAll(kycTask, kycLeiTask, addressTask, telephoneTask, faxDetailsTask, contactTask, beneficialOwnerTask,
                    ownershipTask, incomeDetailsTask, registrationDetailsTask, kycDocumentDetailsTask, beneficialOwnershipTask,
                    beneficialOwnersListTask);

                // After Task.WhenAll every task is complete, so these awaits only take results.
                // List sections go through ToList with an empty-list fallback, so a null result
                // becomes an empty list. Single sections are assigned as returned and stay null
                // when no row exists.
                application.KycDetails = await kycTask;
                application.KycLeiDetails = (await kycLeiTask)?.ToList() ?? new List<FvciKycLeiDetails>();

                application.AddressDetails = (await addressTask)?.ToList() ?? new List<FvciAddressDetails>();
                application.TelephoneNumberDetails = (await telephoneTask)?.ToList() ?? new List<FvciTelephoneNumberDetails>();
                application.FaxNumberDetails = (await faxDetailsTask)?.ToList() ?? new List<FvciFaxNumberDetails>();
                application.ContactDetails = await contactTask;
                application.EkycBenificialOwnerDetails = (await beneficialOwnerTask)?.ToList() ?? new List<FvciEkycBenificialOwnerDetails>();

                application.OwnershipDetails = await ownershipTask;
                application.IncomeDetails = await incomeDetailsTask;
                application.RegistrationDetails = await registrationDetailsTask;
                application.KycDocuments = (await kycDocumentDetailsTask)?.ToList() ?? new List<FvciKycDocument>();
                application.BenificialOwnershipByControl = await beneficialOwnershipTask;
                application.BenificialOwnershipByControlBoDetails = (await beneficialOwnersListTask)?.ToList() ?? new List<FvciBenificialOwnershipByControlBoDetails>();

                // The second batch starts only after the first has been read and assigned, so a
                // load takes at least the slowest read of each batch added together.
                var investmentTask = GetInvestmentManagerDetailsAsync(applicationId);
                var complianceOfficerTask = GetComplianceOfficerDetailsAsync(applicationId);
                var complianceOfficerEmailTask = GetComplianceOfficerEmailAsync(applicationId);
                var regulatoryAuthorityTask = GetRegulatoryAuthorityAsync(applicationId);
                var subClassDetailsTask = GetSubClassDetailsAsync(applicationId);
                var getGlobalCustodianTask = GetGlobalCustodianDetailsAsync(applicationId);
                var getViolationDetails = GetViolationDetailsAsync(applicationId);
                var getBankDetails = GetBankDetailsAsync(applicationId);
                var getKraDetails = GetKraPermissionAsync(applicationId);
                var getSasmDetails = GetSasmDetailsAsync(applicationId);
                var getBasisOfOwnershipDetails = GetBasisOfOwnershipDetailsListAsync(applicationId);
                var getIndianMarketAssocians = GetFvciIndianMarketAssociansAsync(applicationId);
                var getDeclarationUndertakingDetails = GetDeclarationUndertakingDetailsAsync(applicationId);

                await Task.WhenAll(investmentTask, complianceOfficerTask, complianceOfficerEmailTask, regulatoryAuthorityTask, subClassDetailsTask,
                    getGlobalCustodianTask, getViolationDetails, getBankDetails, getKraDetails, getSasmDetails, getBasisOfOwnershipDetails, getIndianMarketAssocians,
                    getDeclarationUndertakingDetails);

                application.InvestmentManagerDetails = await investmentTask;
                application.ComplianceOfficerDetails = await complianceOfficerTask;
                application.ComplianceOfficerEmail = await complianceOfficerEmailTask;
                application.RegulatoryAuthorityDetails = await regulatoryAuthorityTask;
                application.GlobalCustodianDetails = await getGlobalCustodianTask;
                application.IncidentsOfLawViolation = await getViolationDetails;
                // No null fallback here, because GetFvciIndianMarketAssociansAsync already returns
                // the result of ToList.
                application.IndianMarketAssocians = await getIndianMarketAssocians;
                // Each sub class arrives with its beneficial owners already attached by
                // GetSubClassDetailsAsync.
                application.SubClassDetails = (await subClassDetailsTask)?.ToList() ?? new List<FvciSubClassDetails>();
                application.IsBank = await getBankDetails;
                application.kraPermission = await getKraDetails;

                application.InformationOfSaSmFvciApplicant = (await getSasmDetails)?.ToList() ?? new List<FvciInformationOfSaSmFvciApplicant>();
                application.InfoBasicOfOwnershipBoDetails = (await getBasisOfOwnershipDetails)?.ToList() ?? new List<FvciInfoBasicOfOwnershipBoDetails>();
                application.DeclarationUndertakingDetails = await getDeclarationUndertakingDetails;
 
                
                return application;
            }
            catch (Exception ex)
            {
                // The exception is logged with the application id only, then rethrown.
                _logger.LogError(ex, "Error fetching FvciApplication for ApplicationId: {ApplicationId}", applicationId);
                // A bare throw keeps the original exception and its stack trace for the caller.
                throw;
            }
        }

        /// <summary>
        /// Reads every fax number row for the application; the caller turns a null result into an
        /// empty list.
        /// </summary>
        private async Task<IEnumerable<FvciFaxNumberDetails>?> GetFaxNumberDetailsAsync(string applicationId)
        {
          // _schemaName is interpolated into the SQL text itself, while applicationId travels as a
          // parameter.
          var sql = $@"exec {_schemaName}.sp_GetFaxNumberDetails @ApplicationId";
           
            var parameters = new {ApplicationId = applicationId};
            var details = await _dbContext.QueryAsync<FvciFaxNumberDetails>(sql, parameters);
            return details;
        }

        private async Task<FvciDeclarationUndertakingDetails?> GetDeclarationUndertakingDetailsAsync(string applicationId)
        {
            var sql = @"exec sp_GetDeclarationUndertakingDetails @ApplicationId";
            var parameters = new { ApplicationId = applicationId };
            // DBContextDapper.QuerySingleOrDefaultAsync gives null when the procedure returns no row, so an
            // application with no declaration row loads with this section null.
            var details = await _dbContext.QuerySingleOrDefaultAsync<FvciDeclarationUndertakingDetails>(sql, parameters);
            return details;
        }

        /// <summary>
        /// Returns the basis-of-ownership beneficial owner rows; the caller converts them with
        /// ToList.
        /// </summary>
        private async Task<IEnumerable<FvciInfoBasicOfOwnershipBoDetails>?> GetBasisOfOwnershipDetailsListAsync(string applicationId)
        {
            var sql = @"exec sp_GetBasisOfOwnershipDetailsList @ApplicationId";
            var parameters = new { ApplicationId = applicationId };
            var details = await _dbContext.QueryAsync<FvciInfoBasicOfOwnershipBoDetails>(sql, parameters);
            return details;
        }

        private async Task<List<FvciIndianMarketAssocians>?> GetFvciIndianMarketAssociansAsync(string applicationId)
        {
            // Unlike the other list reads, this one builds the List itself, so the caller can
            // assign it directly.
            var sql = @"EXEC sp_GetFvciIndianMarketAssocians @ApplicationId";
            IEnumerable<FvciIndianMarketAssocians> details = await _dbContext.QueryAsync<FvciIndianMarketAssocians>(sql, new { ApplicationId = applicationId });
            return details.ToList();
        }

        /// <summary>
        /// Returns every beneficial owner row under ownership by control; the single control record
        /// comes from the next method.
        /// </summary>
        private async Task<IEnumerable<FvciBenificialOwnershipByControlBoDetails>?> GetBeneficialOwnershipByControlDetailsListAsync(string applicationId)
        {
            var sql = @"exec sp_GetBeneficialOwnershipByControlDetailsList @ApplicationId";
            var parameters = new { ApplicationId = applicationId };
            var details = await _dbContext.QueryAsync<FvciBenificialOwnershipByControlBoDetails>(sql, parameters);
            return details;
        }

        private async Task<FvciBenificialOwnershipByControl?> GetBeneficialOwnershipByControlDetailsAsync(string applicationId)
        {
            var sql = @"exec selvotec.sp_GetBeneficialOwnershipByControlDetails @ApplicationId";
            var parameters = new { ApplicationId = applicationId };
            // Unlike the other procedures here, this one is called with a fixed schema prefix and
            // not with _schemaName. No row leaves the section null.
            var details = await _dbContext.QuerySingleOrDefaultAsync<FvciBenificialOwnershipByControl>(sql, parameters);
            return details;
        }

        /// <summary>
        /// Returns all SA/SM rows for the application as a sequence; the caller converts it to a
        /// list.
        /// </summary>
        private async Task<IEnumerable<FvciInformationOfSaSmFvciApplicant>?> GetSasmDetailsAsync(string applicationId)
        {
            var sql = @"exec sp_GetSasmDetails @ApplicationId";
            var parameters = new { ApplicationId = applicationId };
            var details = await _dbContext.QueryAsync<FvciInformationOfSaSmFvciApplicant>(sql, parameters);
            return details;
        }

        private async Task<FvciKraPermission?> GetKraPermissionAsync(string applicationId)
        {
            var sql = @"exec sp_GetKraPermission @ApplicationId";
            var parameters = new { ApplicationId = applicationId };
            // This read and the other QuerySingleOrDefaultAsync reads give null with no row, and throw with
            // duplicates, which fails the whole load.
            var details = await _dbContext.QuerySingleOrDefaultAsync<FvciKraPermission>(sql, parameters);
            return details;
        }

        /// <summary>
        /// Reads the single IsBank section. No row leaves IsBank null on the loaded application.
        /// </summary>
        private async Task<FvciIsBank?> GetBankDetailsAsync(string applicationId)
        {
           
            var sql = @"exec sp_GetBankDetails @ApplicationId";
            var parameters = new { ApplicationId = applicationId };
            var details = await _dbContext.QuerySingleOrDefaultAsync<FvciIsBank>(sql, parameters);
            return details;
        }

       
        /// <summary>
        /// Reads the application's sub classes, then fills each one's beneficial owners with a
        /// separate query, awaited one after another. For example, three sub classes cost four
        /// round trips: one for the list and one per sub class.
        /// </summary>
        private async Task<IEnumerable<FvciSubClassDetails>?> GetSubClassDetailsAsync(string applicationId)
        {
            // Inline SQL against the fixed nsdlcaf.dbo tables, not a stored procedure. The AS
            // aliases map the snake_case columns onto the model's property names.
            var subclassDetailsSql = @"
                SELECT 
                    id,
                    fvci_application_id AS fvciApplicationId,
                    name,
                    created_at AS createdAt,
                    updated_at AS updatedAt
                FROM nsdlcaf.dbo.draft_fvci_sub_class_details
                WHERE fvci_application_id = @ApplicationId";

            var subClassDetails = await _dbContext.QueryAsync<FvciSubClassDetails>(subclassDetailsSql, new { ApplicationId = applicationId });

            foreach (var detail in subClassDetails)
            {
                var sql = @"
                        SELECT 
                            id,
                            fvci_sub_class_details_id AS fvciSubClassDetailsId,
                            name,
                            relationship_with_applicant AS relationshipWithApplicant,
                            pan,
                            nationality,
                            date_of_birth AS dateOfBirth,
                            residential_address AS residentialAddress,
                            government_doc_identity_number AS governmentDocIdentityNumber,
                            status,
                            created_at AS createdAt,
                            updated_at AS updatedAt
                        FROM nsdlcaf.dbo.draft_fvci_sub_class_benificial_owner_details
                        WHERE fvci_sub_class_details_id = @SubClassId";

                // detail.Id from the first query is matched against fvci_sub_class_details_id. A
                // sub class with no owners gets an empty list.
                var details = await _dbContext.QueryAsync<FvciSubClassBenificialOwnerDetails>(sql, new { SubClassId = detail.Id });
                detail.SubClassBenificialOwnerDetails = details.ToList();
            }

            return subClassDetails;
        }
        
            /// <summary>
            /// Reads the law-violation section. No row gives null, and IncidentsOfLawViolation then
            /// stays null on the application.
            /// </summary>
            private async Task<FvciIncidentsOfLawViolation?> GetViolationDetailsAsync(string applicationId)
        {
            var sql = @"exec sp_GetViolationDetails @ApplicationId";
            var parameters = new { ApplicationId = applicationId };
            FvciIncidentsOfLawViolation? details = await _dbContext.QuerySingleOrDefaultAsync<FvciIncidentsOfLawViolation>(sql, parameters);
            return details;
        }
    }
}
