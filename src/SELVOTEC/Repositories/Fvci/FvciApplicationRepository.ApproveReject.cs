/*
 * Submits an approve or reject decision for an FVCI application. It first checks that the
 * application appears in the list visible to the caller's user id and role code. It then sends the
 * status, remarks and role code to a schema-qualified stored procedure, whose output message is
 * logged but not returned. The method returns the application id it was given.
 */
using SELVOTEC.Data;
using SELVOTEC.DTOs;
using SELVOTEC.DTOs.Fvci;
using SELVOTEC.Helpers;
using SELVOTEC.Interfaces;
using SELVOTEC.Models;
using Dapper;
using Microsoft.Extensions.Logging;
using System.Data;

namespace SELVOTEC.Repositories.Fvci
{
    public partial class FvciApplicationRepository : IFvciApplicationRepository
    {
        public async Task<string> SubmitApplicationAsync(string applicationId, int userId, string role_code, string status, string remarks)
        {
            try
            {
                var allList = await this.GetApplicationListAsync(userId, role_code);
                // The access check loads the caller's whole application list and searches it for a
                // matching id. No match means the caller may not submit this form.
                var appDetail = allList?.FirstOrDefault(x => x.ApplicationId == applicationId);

                if(appDetail == null)
                {
                    throw new InvalidOperationException("Don't have access to submit this form");
                }

                string sp = $"{_schemaName}.sp_approverejectappliation";
                var parameters = new DynamicParameters();

                // int.Parse throws FormatException for a non-numeric id such as "A12". That error,
                // like the access failure above, is caught below and rethrown.
                parameters.Add("@ApplicationId", int.Parse(applicationId));
                parameters.Add("@Status", status);
                parameters.Add("@Remarks", remarks);
                parameters.Add("@RoleCode", role_code);
                // The output parameter needs a size for a string, and the procedure's reply
                // message is read back from it after the call.
                parameters.Add("@ResultMessage", dbType: DbType.String, direction: ParameterDirection.Output, size: 255);

                await _dbContext.ExecuteAsync(sp, parameters, commandType: CommandType.StoredProcedure);

                string? resultMessage = parameters.Get<string>("@ResultMessage");
                _logger.LogInformation("Stored Procedure Response: " + resultMessage);

                return applicationId;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error saving or updating FVCI Application");
                // Every failure, including the access check, leaves as an
                // InvalidOperationException whose message starts with this prefix followed by the
                // original message.
                throw new InvalidOperationException("Error saving or updating FVCI Application: " + ex.Message);
            }
        }

    }
}
