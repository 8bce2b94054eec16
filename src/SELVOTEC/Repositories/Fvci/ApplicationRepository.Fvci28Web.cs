/*
 * Saves, updates and loads FVCI application records through SQL Server stored procedures called
 * with Dapper, and each method opens its own connection from the "NodeApiConnection" connection
 * string. Save and update send a few category fields, copy the returned FormId and every returned
 * row back onto the Application that was passed in, and start a log write without awaiting it.
 * Loading runs one procedure that returns many result sets, reads them strictly in the order the
 * procedure emits them, and then assembles a single Application graph from them, partly through
 * the regenerate helpers. A private helper runs any named procedure and returns its first row as a
 * dynamic object.
 */
using Dapper;
using Microsoft.Data.SqlClient;
using SELVOTEC.Interfaces;
using SELVOTEC.Models.Application;
using SELVOTEC.Models.Fvci;

namespace SELVOTEC.Repositories.Fvci
{    /// <summary>
     /// Repository for managing FVCI application data using Dapper and stored procedures.
     /// </summary>
    public partial class ApplicationRepository : IApplicationRepository
    {
        /// <summary>
        /// Saves an application using FVCI28Web_insertApplication_sp stored procedure.
        /// </summary>
        public async Task<Application?> SaveApplicationAsync(Application applicationData)
        {
            string connectionString = ConfigRepository.GetConnectionString("NodeApiConnection");

            var parameters = new DynamicParameters();
            // A null category is sent as 0 rather than as DBNull, so the procedure always receives
            // a number for both parameters.
            parameters.Add("@subAccountCategory", applicationData.SubAccountCategory ?? 0);
            parameters.Add("@investmentRoute", applicationData.InvestmentRoute ?? 0);

            using (SqlConnection dbConnection = new SqlConnection(connectionString))
            {
                try
                {
                    await dbConnection.OpenAsync();

                    // Each returned row is mapped to GenerateFormIdSP; only the first row supplies
                    // the FormId, but the whole list is kept in SavedResult.
                    var result = await dbConnection.QueryAsync<GenerateFormIdSP>(
                        "FVCI28Web_insertApplication_sp",
                        parameters,
                        commandType: System.Data.CommandType.StoredProcedure);

                    var resultList = result.ToList();
                    var values = resultList.FirstOrDefault();

                    // When the procedure returns no rows, values is null and FormId becomes null,
                    // which overwrites whatever FormId the caller passed in.
                    applicationData.FormId = values?.FormId;
                    applicationData.SavedResult = resultList;

                    // The returned task is discarded, so the method returns without waiting for
                    // the log write, and any exception from that write does not reach the caller.
                    _ = LogsRepository.SaveLog(
                        activity: "FVCI New data saved via stored procedure",
                        description: "[FVCI28Web_insertApplication_sp]",
                        userId: "system",
                        userIP: "",
                        actionName: "SaveApplication",
                        serviceName: "FVCI",
                        modelName: "ApplicationRepository",
                        log: $"[FormId : {values?.FormId}]"
                    );

                    return applicationData;
                }
                catch (Exception)
                {
                    // The bare throw rethrows with the original stack trace, and the using block
                    // still disposes the connection.
                    throw;
                }
            }
        }

        /// <summary>
        /// Retrieves an application by ID using FVCI28Web_getApplication_sp stored procedure.
        /// </summary>
        public async Task<Application> GetApplicationByIdAsync(string applicationId)
        {
            string connectionString = ConfigRepository.GetConnectionString("NodeApiConnection");

            // This instance is replaced by the main application row read later, so only the other
            // collections built here survive to the result.
            var application = new Application();
            var applicantOtherNames = new List<ApplicantOtherName>();
            var applicantTypes = new List<ApplicantType>();
            var complianceOfficers = new List<ComplianceOfficerInfo>();
            var contacts = new List<ContactDetails>();
            var custodians = new List<CustodianInfo>();
            var ddps = new List<DdpInfo>();
            var designatedBank = new DesignatedBank();
            var designatedBankNames = new List<DesignatedBankName>();
            var disciplinary = new List<DisciplinaryHistory>();
            var dps = new List<DpInfo>();
            var hasPans = new List<HasPan>();
            var priorAssociations = new List<PriorAssociation>();
            var regForm = new RegistrationForm();
            var appData = new Application();
            var declarationForm = new DeclarationAndUndertakingForm();
            var anextureForm = new AnextureForm();
            var seggPortfolios = new List<SeggregatedPortfolio>();
            var bankDeclarations = new List<BankDeclaration>();
            var consentIntermediaries = new List<ConsentIntermediary>();
            var incomeDetails = new List<IncomeDetails>();
            var kycDocuments = new List<FvciKycDocument>();

            var parameters = new DynamicParameters();
            parameters.Add("@applicationId", applicationId);

            // await using disposes the connection when the method returns. The reader declared
            // after it is disposed first.
            await using var connection = new SqlConnection(connectionString);
            await connection.OpenAsync();

            // The result sets must be read in exactly the order the procedure returns them.
            // Adding, removing or reordering a ReadAsync call shifts every later set onto the
            // wrong type and maps it silently or with missing columns.
            using var multi = await connection.QueryMultipleAsync(
                "FVCI28Web_getApplication_sp",
                parameters,
                commandType: System.Data.CommandType.StoredProcedure
            );

            applicantOtherNames.AddRange(await multi.ReadAsync<ApplicantOtherName>());
            applicantTypes.AddRange(await multi.ReadAsync<ApplicantType>());
            complianceOfficers.AddRange(await multi.ReadAsync<ComplianceOfficerInfo>());
            contacts.AddRange(await multi.ReadAsync<ContactDetails>());
            custodians.AddRange(await multi.ReadAsync<CustodianInfo>());
            ddps.AddRange(await multi.ReadAsync<DdpInfo>());
            // Single-row sets take their first row, or an empty object when the set has no rows,
            // so the assignments below never store null for these.
            designatedBank = (await multi.ReadAsync<DesignatedBank>()).FirstOrDefault() ?? new DesignatedBank();
            designatedBankNames.AddRange(await multi.ReadAsync<DesignatedBankName>());
            disciplinary.AddRange(await multi.ReadAsync<DisciplinaryHistory>());
            dps.AddRange(await multi.ReadAsync<DpInfo>());
            hasPans.AddRange(await multi.ReadAsync<HasPan>());
            priorAssociations.AddRange(await multi.ReadAsync<PriorAssociation>());
            // This is the main application row. If the procedure finds nothing, the method returns
            // an empty Application without reading the remaining sets.
            application = (await multi.ReadAsync<Application>()).FirstOrDefault();

            if (application == null)
            {
                return new Application();
            }
            regForm = (await multi.ReadAsync<RegistrationForm>()).FirstOrDefault() ?? new RegistrationForm();
            // A second Application-typed set is kept separately as appData and attached as a child
            // instead of being merged into the main row.
            appData = (await multi.ReadAsync<Application>()).FirstOrDefault() ?? new Application();

            // These sets are not attached directly. They are passed to the regenerate calls below,
            // which reshape them into the forms.
            var managingOfficials = (await multi.ReadAsync<ManagingOfficial>()).ToList();
            var manOffDetails = (await multi.ReadAsync<ManagingOfficialDetails>()).ToList();
            var taxResidencies = (await multi.ReadAsync<TaxResidency>()).ToList();
            var ekyc = (await multi.ReadAsync<Ekyc>()).FirstOrDefault();
            var informationOfSaSmFvciApplicants = (await multi.ReadAsync<InformationOfSaSmFvciApplicant>()).ToList();
            var materialShareholders = (await multi.ReadAsync<MaterialShareholderRow>()).ToList();
            var beneficialOwners = (await multi.ReadAsync<BeneficialOwner>()).ToList();

            declarationForm = (await multi.ReadAsync<DeclarationAndUndertakingForm>()).FirstOrDefault() ?? new DeclarationAndUndertakingForm();
            anextureForm = (await multi.ReadAsync<AnextureForm>()).FirstOrDefault() ?? new AnextureForm();

            seggPortfolios.AddRange(await multi.ReadAsync<SeggregatedPortfolio>());
            bankDeclarations.AddRange(await multi.ReadAsync<BankDeclaration>());
            consentIntermediaries.AddRange(await multi.ReadAsync<ConsentIntermediary>());
            incomeDetails.AddRange(await multi.ReadAsync<IncomeDetails>());
            kycDocuments.AddRange(await multi.ReadAsync<FvciKycDocument>());

            var managers = (await multi.ReadAsync<Manager>()).ToList();
            var signatories = (await multi.ReadAsync<SignatoryRow>()).ToList();

            // regForm and application are passed by ref, so the helpers may replace those
            // instances. declarationForm is a reference passed by value, so only its contents can
            // change.
            regenerateMgmtOffLst(managingOfficials, manOffDetails, ref regForm);
            regenerateTaxResLst(taxResidencies, ref regForm);
            regenerateSaSmApplicantLst(informationOfSaSmFvciApplicants, ref application);
            // The same SA/SM applicant rows are applied both to the application and to the
            // declaration form.
            regenerateSaSmApplicantLst(informationOfSaSmFvciApplicants, declarationForm);
            regenerateMaterialShareholdersLst(materialShareholders, declarationForm);

            // ekyc is null when its set is empty. The signatory rows are then dropped and
            // application.eKyc keeps the value from the main row.
            if (ekyc != null)
            {
                ekyc.authSignatories = signatories;
                application.eKyc = ekyc;
            }

            // ToList never returns null, so only the count matters here. An empty set leaves
            // beneficialOwners as it was mapped from the annexure row.
            if (beneficialOwners != null && beneficialOwners.Count > 0)
            {
                anextureForm.beneficialOwners = regenerateBeneficialOwnerLst(beneficialOwners, false);
            }
            if (managers != null && managers.Count > 0)
            {
                anextureForm.managerDetails = managers;
            }

            // The returned object always carries the id that was requested, whatever the row held.
            application.applicationId = applicationId;
            application.regForm = regForm;
            application.declarationForm = declarationForm;
            // When investorEntityType is 13, eligible23A is forced to 1 regardless of the stored
            // value.
            if (anextureForm.investorEntityType == 13)
            {
                anextureForm.eligible23A = 1;
            }
            // anextureForm was defaulted to a new instance when its set was empty, so this block
            // runs for every application that was found.
            if (anextureForm != null)
            {
                anextureForm.seggPortfolio = seggPortfolios;
                // For investorEntityType 15, the bank declaration rows are not attached, and the
                // form keeps whatever bankDeclaration its own row mapped.
                if (anextureForm.investorEntityType != 15)
                {
                    anextureForm.bankDeclaration = bankDeclarations;
                }
                anextureForm.consentIntermediary = consentIntermediaries;

                application.anextureForm = anextureForm;
            }
            // An empty result set gives an empty list here, not null, because each list was
            // created up front.
            application.applicantOtherName = applicantOtherNames;
            application.applicantType = applicantTypes;
            application.complianceOfficerInfo = complianceOfficers;
            application.contacts = contacts;
            application.custodians = custodians;
            application.ddpInfo = ddps;
            application.designatedBank = designatedBank;
            application.designatedBankName = designatedBankNames;
            application.disciplinaryHistory = disciplinary;
            application.dpInfo = dps;
            application.hasPan = hasPans;
            application.incomeDetails = incomeDetails;
            application.priorAssociations = priorAssociations;
            application.appData = appData;
            application.kycDocuments = kycDocuments;

            return application;
        }

        /// <summary>
        /// Updates an existing application using FVCI28Web_editApplicationForm_sp stored procedure.
        /// </summary>
        public async Task<Application?> UpdateApplicationAsync(Application applicationData)
        {
            string connectionString = ConfigRepository.GetConnectionString("NodeApiConnection");

            var parameters = new DynamicParameters();
            // The update finds the record by FormId. It does not send investmentRoute, and a null
            // role or sub-account category is sent as 0.
            parameters.Add("@form_Id", applicationData.FormId);
            parameters.Add("@roleCategory", applicationData.RoleCategory ?? 0);
            parameters.Add("@subAccountCategory", applicationData.SubAccountCategory ?? 0);

            using (SqlConnection dbConnection = new SqlConnection(connectionString))
            {
                try
                {
                    await dbConnection.OpenAsync();

                    var result = await dbConnection.QueryAsync<GenerateFormIdSP>(
                        "FVCI28Web_editApplicationForm_sp",
                        parameters,
                        commandType: System.Data.CommandType.StoredProcedure);

                    var resultList = result.ToList();
                    var values = resultList.FirstOrDefault();

                    // FormId is replaced by the value the procedure returns, and it becomes null
                    // when the procedure returns no rows.
                    applicationData.FormId = values?.FormId;
                    applicationData.SavedResult = resultList;

                    // As with the insert, the log write is started but not awaited. Here the user
                    // id comes from the application data instead of "system".
                    _ = LogsRepository.SaveLog(
                        activity: "FVCI application updated via stored procedure",
                        description: "[FVCI28Web_editApplicationForm_sp]",
                        userId: applicationData.UserId.ToString(),
                        userIP: "",
                        actionName: "UpdateApplication",
                        serviceName: "FVCI",
                        modelName: "ApplicationRepository",
                        log: $"[FormId : {values?.FormId}]"
                    );

                    return applicationData;
                }
                catch (Exception)
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Runs any stored procedure by name and returns its first row as a dynamic Dapper row, or
        /// null when there are no rows. The connection is not opened here, because Dapper opens a
        /// closed connection for the call and closes it again afterwards.
        /// </summary>
        private async Task<object?> CallStoredProcedureAsync(string storedProcedureName, object? parameters = null)
        {
            string connectionString = ConfigRepository.GetConnectionString("NodeApiConnection");

            using (var dbConnection = new SqlConnection(connectionString))
            {
                var result = await dbConnection.QueryAsync(
                    storedProcedureName,
                    parameters ?? new { },
                    commandType: System.Data.CommandType.StoredProcedure);

                var values = result.FirstOrDefault();

                // The log entry is started without being awaited, and it records only the
                // procedure name, not the parameters or the result.
                _ = LogsRepository.SaveLog(
                    activity: $"Calling SP :: {storedProcedureName}",
                    description: $"[{storedProcedureName}]",
                    userId: "system",
                    userIP: "::1",
                    actionName: "CallStoredProcedureAsync",
                    serviceName: "FVCI",
                    modelName: "ApplicationRepository",
                    log: $"[{storedProcedureName}]"
                );

                return values;
            }
        }
    }
}
