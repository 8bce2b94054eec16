/*
 * Reads an FVCI application's sections through stored procedures and drives its workflow: listing
 * applications, submitting a draft, approving or rejecting, choosing ATS users and recording
 * certificate details. Each private reader runs one procedure keyed by the application id and
 * returns either one row or a sequence of rows. The public workflow methods call procedures or SQL
 * directly; ApproveRejectApplicationAsync first calls GetApplicationListAsync to learn the
 * application's current stage before it writes. ATSUpdateCertificate runs two procedures in a
 * fixed order on one connection, and runs the second only when the first reports success. Failures
 * are handled per method: rethrown, wrapped in InvalidOperationException, or turned into null,
 * false or a message string.
 */
using Dapper;
using Microsoft.Data.SqlClient;
using Microsoft.Extensions.Logging;
using SELVOTEC.Data;
using SELVOTEC.Interfaces;
using SELVOTEC.Models;
using SELVOTEC.Models.Fvci;
using System.Data;

namespace SELVOTEC.Repositories.Fvci
{
    public partial class FvciApplicationRepository : IFvciApplicationRepository
    {

        #region PrivateMethods


        private async Task<FvciGlobalCustodianDetails> GetGlobalCustodianDetailsAsync(string applicationId)
        {
            // The single-row section readers here give null when the procedure returns no row, and
            // throw when it returns more than one.
            return await _dbContext.QuerySingleOrDefaultAsync<FvciGlobalCustodianDetails>("exec sp_GetGlobalCustodianDetails @ApplicationId", new { @ApplicationId = applicationId });
        }

        private async Task<FvciRegulatoryAuthorityDetails> GetRegulatoryAuthorityAsync(string applicationId)
        {
            // The @ in the anonymous member name is only C#'s verbatim-identifier prefix, so the
            // property is still named ApplicationId and binds to @ApplicationId like the other
            // readers.
            return await _dbContext.QuerySingleOrDefaultAsync<FvciRegulatoryAuthorityDetails>("exec sp_GetRegulatoryAuthority @ApplicationId", new { @ApplicationId = applicationId });
        }
        /// <summary>
        /// Sequence readers such as this one return every row the procedure yields, so an
        /// application may have several KYC documents. The anonymous object's property names must
        /// match the @ placeholders in the exec text for binding.
        /// </summary>
        public async Task<IEnumerable<FvciKycDocument>> GetKycDocumentsAsync(string applicationId)
        {
            return await _dbContext.QueryAsync<FvciKycDocument>("exec sp_GetKycDocuments @ApplicationId", new { ApplicationId = applicationId });
        }

        public async Task<FvciKycDocument> GetDocumentByPathAsync(string applicationId, string filePath)
        {
            // Null when no document matches this application and path; throws when several do.
            return await _dbContext.QuerySingleOrDefaultAsync<FvciKycDocument>(
                "exec sp_GetKycDocumentByPath @ApplicationId, @FilePath",
                new { ApplicationId = applicationId, FilePath = filePath }
            );
        }
        private async Task<FvciRegistrationDetails> GetRegistrationDetailsAsync(string applicationId)
        {
            string sql = @"EXEC sp_getfvicregistrationdetails @ApplicationId";


            return await _dbContext.QuerySingleOrDefaultAsync<FvciRegistrationDetails>(sql, new { ApplicationId = applicationId });
        }
        private async Task<FvciIncomeDetails> GetIncomeDetailsAsync(string applicationId)
        {
            string sql = "EXEC sp_getfvciincomedetails @ApplicationId";

            return await _dbContext.QuerySingleOrDefaultAsync<FvciIncomeDetails>(sql, new { ApplicationId = applicationId });
        }

        /// <summary>
        /// Beneficial owners come back as a sequence, since an application can list more than one
        /// owner, unlike the single-row ownership summary below.
        /// </summary>
        private async Task<IEnumerable<FvciEkycBenificialOwnerDetails>> GetBeneficialOwnerDetailsAsync(string applicationId)
        {
            string sql = "EXEC sp_getfvciekycbeneficialownerdetails @ApplicationId";
            return await _dbContext.QueryAsync<FvciEkycBenificialOwnerDetails>(sql, new { ApplicationId = applicationId });
        }

        private async Task<FvciOwnershipDetails> GetOwnershipDetailsAsync(string applicationId)
        {
            string sql = "EXEC sp_getfvciownershipdetails @ApplicationId";


            return await _dbContext.QuerySingleOrDefaultAsync<FvciOwnershipDetails>(sql, new { ApplicationId = applicationId });
        }

        /// <summary>
        /// Counts draft rows that match both the application id and the user id, so it answers
        /// whether this user owns this draft. For example, a count of 0 gives false and a count of
        /// 1 or 2 gives true.
        /// </summary>
        public async Task<bool> ApplicationExistsForUserAsync(int userId, string applicationId)
        {
            try
            {
                // Only the schema name is interpolated into the SQL text; both ids are sent as
                // parameters.
                string sql = $@"
            SELECT COUNT(1)
            FROM {_schemaName}.draft_fvci_applications 
            WHERE application_id = @ApplicationId AND user_id = @UserId";

                int count = await _dbContext.QuerySingleOrDefaultAsync<int>(sql, new { ApplicationId = applicationId, UserId = userId });

                return count > 0;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error checking application existence for ApplicationId: {ApplicationId} and UserId: {UserId}", applicationId, userId);
                // The bare throw keeps the original exception and stack trace after logging, so
                // callers still see the database error.
                throw;
            }
        }
        private async Task<FvciApplication> GetApplicationDetailsAsync(int userId, string applicationId)
        {
            string sql = @"EXEC sp_getfvciapplicationdetails @ApplicationId, @UserId";


            // Both ids go to the procedure, so the row is looked up for that user as well as the
            // application. A non-matching pair gives null.
            return await _dbContext.QuerySingleOrDefaultAsync<FvciApplication>(sql, new { ApplicationId = applicationId, UserId = userId });
        }

        private async Task<FvciKycDetails> GetKycDetailsAsync(string applicationId)
        {
            string sql = @"EXEC sp_getfvickycdetails @ApplicationId";
            return await _dbContext.QuerySingleOrDefaultAsync<FvciKycDetails>(sql, new { ApplicationId = applicationId });
        }
        private async Task<IEnumerable<FvciKycLeiDetails>> GetKycLeiDetailsAsync(string applicationId)
        {
            string sql = @"EXEC sp_GetKycLeiDetails @ApplicationId";
            return await _dbContext.QueryAsync<FvciKycLeiDetails>(sql, new { ApplicationId = applicationId });
        }
        /// <summary>
        /// Addresses and telephone numbers are read as sequences, so several of each may exist. The
        /// contact, investment manager and compliance officer readers below expect at most one row.
        /// </summary>
        private async Task<IEnumerable<FvciAddressDetails>> GetAddressDetailsAsync(string applicationId)
        {
            string sql = @"EXEC sp_GetAddressDetails @ApplicationId";
            return await _dbContext.QueryAsync<FvciAddressDetails>(sql, new { ApplicationId = applicationId });
        }
        private async Task<IEnumerable<FvciTelephoneNumberDetails>> GetTelephoneNumberDetailsAsync(string applicationId)
        {
            string sql = @"EXEC sp_GetTelephoneNumberDetails @ApplicationId";
            return await _dbContext.QueryAsync<FvciTelephoneNumberDetails>(sql, new { ApplicationId = applicationId });
        }
        private async Task<FvciEkycContactDetails> GetContactDetailsAsync(string applicationId)
        {
            string sql = @"EXEC sp_GetContactDetails @ApplicationId";
            return await _dbContext.QuerySingleOrDefaultAsync<FvciEkycContactDetails>(sql, new { ApplicationId = applicationId });
        }

        private async Task<FvciInvestmentManagerDetails> GetInvestmentManagerDetailsAsync(string applicationId)
        {
            string sql = @"EXEC sp_GetInvestmentManagerDetails @ApplicationId";
            return await _dbContext.QuerySingleOrDefaultAsync<FvciInvestmentManagerDetails>(sql, new { ApplicationId = applicationId });
        }

        private async Task<FvciComplianceOfficerDetails> GetComplianceOfficerDetailsAsync(string applicationId)
        {
            string sql = @"EXEC sp_GetComplianceOfficerDetails @ApplicationId";
            return await _dbContext.QuerySingleOrDefaultAsync<FvciComplianceOfficerDetails>(sql, new { ApplicationId = applicationId });
        }

        private async Task<FvciComplianceOfficerEmail> GetComplianceOfficerEmailAsync(string applicationId)
        {
            string sql = @"EXEC sp_GetComplianceOfficerEmail @ApplicationId";
            return await _dbContext.QuerySingleOrDefaultAsync<FvciComplianceOfficerEmail>(sql, new { ApplicationId = applicationId });
        }

        #endregion


        #region PublicMethods
        /// <summary>
        /// Lists the applications that the procedure returns for a role code and user id,
        /// materialised into a List. On any exception it logs and returns null instead of throwing,
        /// so callers must check for null. ApproveRejectApplicationAsync does this with ?. before
        /// searching the list.
        /// </summary>
        public async Task<List<FvciApplicationMaster>> GetApplicationListAsync(int userId, string role_code)
        {
            try
            {
                

                string sql = $@"EXEC sp_getapplications @RoleCode, @UserId";
                var result = await _dbContext.QueryAsync<FvciApplicationMaster>(sql, new { RoleCode = role_code, UserId = userId });

                _logger.LogInformation("role code: {result}", result);
                return result.ToList();
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error fetching GetApplicationListAsync for UserId: {userId}", userId);

                return null;
            }
        }
        /// <summary>
        /// Moves a draft into the submitted data through sp_InsertFromDraft. The return value is
        /// the caller's own applicationId echoed back, not a value read from the database.
        /// </summary>
        public async Task<string> SubmitApplicationAsync(int userId, string applicationId)
        {
            try
            {
                string sql = "sp_InsertFromDraft";

                var parameters = new DynamicParameters();
                // A null, empty or whitespace-only id is sent as a database null instead of a
                // blank string.
                parameters.Add("@ApplicationID", string.IsNullOrWhiteSpace(applicationId) ? null : applicationId);

                await _dbContext.ExecuteAsync(sql, parameters, commandType: CommandType.StoredProcedure);

                return applicationId;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error saving or updating FVCI Application");
                // The logged exception keeps the full details, while the thrown one carries only
                // the original message text.
                throw new InvalidOperationException("Error saving or updating FVCI Application: " + ex.Message);
            }
        }

        /// <summary>
        /// Records an approval decision and, for a DDP rejection, first steps the application back
        /// one stage. Only applications that appear in that user's list from
        /// GetApplicationListAsync are stepped back. The recorded decision is then written for any
        /// role or status. The returned text reports whether the approval write affected any rows.
        /// </summary>
        public async Task<string> ApproveRejectApplicationAsync(int userId, string role_code, string applicationId, string remarks, string status)
        {
            try
            {
                // If user is DDP and status is rejected, revert to the previous stage and set status to pending (3)
                if (role_code == "DDP" && status.ToLower().StartsWith("reject"))
                {
                    var appList = await GetApplicationListAsync(userId, role_code);
                    // The list can be null when the listing call failed. In that case, or when the
                    // id is not in this user's list, the stage update is skipped and only the
                    // approval is written.
                    var app = appList?.FirstOrDefault(app => app?.ApplicationId == applicationId);
                    if (app != null)
                    {
                        int newStatus = 3;
                        // Worked case: an application at stage 4 is set back to stage 3 with
                        // status 3. Nothing here guards against a stage of 1 or lower.
                        int previousStage = app.CurrentStageId - 1;
                        
                        var updateParams = new DynamicParameters();
                        // The string applicationId is bound as Int32 here and in the approval
                        // call, so it is expected to hold an integer value.
                        updateParams.Add("@application_id", applicationId, DbType.Int32);
                        updateParams.Add("@current_stage_id", previousStage, DbType.Int32);
                        updateParams.Add("@status", newStatus, DbType.Int32);

                        string updateSql = $@"
                                 UPDATE {_schemaName}.temp_fvci_application SET current_stage_id = @current_stage_id, current_status = @status WHERE application_id = @application_id";

                        // This update is sent as its own command before the approval insert.
                        await _dbContext.ExecuteAsync(updateSql, updateParams, null, CommandType.Text);
                    }
                }

                string sql = $@"EXEC sp_insertapproval 
                        @application_id, @user_id, @status, @remarks";

                var parameters = new DynamicParameters();
                parameters.Add("@application_id", applicationId, DbType.Int32);
                parameters.Add("@user_id", userId, DbType.Int32);
                parameters.Add("@status", status, DbType.String);
                parameters.Add("@remarks", remarks, DbType.String);

                var response = await _dbContext.ExecuteAsync(sql, parameters, commandType: CommandType.Text);

                // The result is the affected-row count reported for the EXEC, and the message is
                // chosen from whether that count is positive.
                if (response > 0)
                {
                    return "Data saved successfully.";
                }
                else
                {
                    return "No data saved";
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error saving or updating FVCI Application");
                throw new InvalidOperationException("Error saving or updating FVCI Application: " + ex.Message);
            }
        }

        /// <summary>
        /// Stores the ATS users chosen for an application, together with the sign-required flag,
        /// through one procedure call. The whole user list travels as a single JSON string
        /// parameter. Any exception is logged and reported as false, so true only means the call
        /// finished without an exception.
        /// </summary>
        public async Task<bool> ATSSelectedUser(int applicationId, List<AtsUserModel> atsUserList, int signReqd)
        {
            try
            {
                // The @ in {@AtsUser} asks the logger to capture the list's structure instead of
                // its ToString text.
                _logger.LogInformation("Received atsUser data: {@AtsUser}", atsUserList); // Log atsUser data

                // Convert the list of users to JSON
                string jsonAtsUser = Newtonsoft.Json.JsonConvert.SerializeObject(atsUserList);

                string sql = "sp_InsertSelectedAtsByDdp";
                var parameters = new DynamicParameters();
                parameters.Add("@ApplicationId", applicationId);
                parameters.Add("@SignRequired", signReqd);
                parameters.Add("@AtsUser", jsonAtsUser); // Pass JSON to SP

                await _dbContext.ExecuteAsync(sql, parameters, commandType: CommandType.StoredProcedure);
                return true;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error inserting ATS user data");
                return false;
            }
        }


        /// <summary>
        /// Saves certificate details and then updates the registration number, each through a
        /// procedure that reports a success flag and a message in output parameters. If the
        /// certificate step reports failure, its message is returned and the registration step is
        /// not run. Exceptions are logged and turned into a fixed error string rather than thrown.
        /// </summary>
        public async Task<string> ATSUpdateCertificate(int applicationId, int asmid, string cert_serial_no, string cert_validdate, string cert_thumbprint, string cert_subname, int userId)
        {
            try
            {
                _logger.LogInformation("Updating certificate details for ApplicationId: {ApplicationId}, AsmId: {AsmId}, UserId: {userId}", applicationId, asmid, userId);

                // Call stored procedure to update certificate details
                string certificateProcedure = "sp_UpdateCertificateDetails";
                string regNoProcedure = "sp_UpdateFVCIRegNo";
                var parameters = new DynamicParameters();
                parameters.Add("@application_id", applicationId, DbType.Int32);
                parameters.Add("@cert_serial_no", cert_serial_no, DbType.String);
                parameters.Add("@cert_thumbprint", cert_thumbprint, DbType.String);
                parameters.Add("@cert_validdate", cert_validdate, DbType.String);
                parameters.Add("@cert_subname", cert_subname, DbType.String);
                // The integer userId is sent with DbType.String.
                parameters.Add("@userId", userId, DbType.String);
                parameters.Add("@Success", dbType: DbType.Boolean, direction: ParameterDirection.Output);
                // The output message holds at most 255 characters; a size must be given for a
                // string output parameter.
                parameters.Add("@ResponseMessage", dbType: DbType.String, size: 255, direction: ParameterDirection.Output);

                // Both procedure calls share this connection, and the using block disposes it once
                // both are done.
                using (var connection = _dbContext.CreateConnection())
                {
                    await connection.ExecuteAsync(certificateProcedure, parameters, commandType: CommandType.StoredProcedure);


                    // Output values can be read only after the ExecuteAsync call has completed. A
                    // database null in @Success would make this Get<bool> throw, and the catch
                    // would then return the fixed error text.
                    bool isSuccess = parameters.Get<bool>("@Success");
                    string message = parameters.Get<string>("@ResponseMessage");

                    if (!isSuccess)
                    {
                        _logger.LogWarning("Certificate update failed: {Message}", message);
                        return message;
                    }

                    _logger.LogInformation("Certificate updated successfully. Now updating reg_no...");

                    // Now call the second SP to update reg_no
                    var regNoParameters = new DynamicParameters();
                    // A new parameter set is built, so the certificate step's output values are
                    // not reused for this call.
                    regNoParameters.Add("@application_id", applicationId, DbType.Int32);
                    regNoParameters.Add("@Success", dbType: DbType.Boolean, direction: ParameterDirection.Output);
                    regNoParameters.Add("@ResponseMessage", dbType: DbType.String, size: 255, direction: ParameterDirection.Output);

                    await connection.ExecuteAsync(regNoProcedure, regNoParameters, commandType: CommandType.StoredProcedure);

                    bool regNoSuccess = regNoParameters.Get<bool>("@Success");
                    string regMessage = regNoParameters.Get<string>("@ResponseMessage");

                    if (!regNoSuccess)
                    {
                        _logger.LogWarning("Reg_no update failed: {Message}", regMessage);
                        return regMessage;
                    }

                    // The registration step's message is returned whether it succeeded or failed;
                    // its flag only decides whether a warning is logged.
                    return regMessage;
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error updating certificate details");
                return "Error updating certificate details.";
            }
        }



        #endregion

    }

}
