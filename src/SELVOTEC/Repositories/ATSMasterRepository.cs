/*
 * Reads ATS master rows and PDF data through Dapper. Each call opens its own connection from the
 * shared context and disposes it when the method ends. The ATS lookup runs a parameterised SELECT
 * filtered by DDP code. The PDF lookup calls a stored procedure by application id. Both methods
 * log failures and rethrow them, so callers receive the original exception.
 */
using SELVOTEC.Data;
using SELVOTEC.Interfaces;
using SELVOTEC.Models;
using SELVOTEC.Models.Fvci;
using Dapper;
using Microsoft.Extensions.Logging;
using System.Data;
using System.Linq;
using Microsoft.Data.SqlClient;

namespace SELVOTEC.Repositories
{
    public class ATSMasterRepository : IATSMasterRepository
    {
        private readonly DBContextDapper _dbContext;
        private readonly string _schemaName;
        private readonly ILogger<ATSMasterRepository> _logger;

        public ATSMasterRepository(DBContextDapper dbContext, IConfiguration configuration, ILogger<ATSMasterRepository> logger)
        {
            _dbContext = dbContext;
            _schemaName = configuration["Database:SchemaName"] ?? "selvotec";
            _logger = logger;
        }
        public async Task<List<ATSMaster>> GetATSDataByDDPCodeAsync(int ddpCode)
        {
            try
            {
                using var connection = _dbContext.CreateConnection();
                await connection.OpenAsync();

                // The DDP code is bound as the @DdpCode parameter, not joined into the SQL text.
                var sql = @"SELECT * FROM selvotec.""ATS_MSTR_TBL"" WHERE ""AMT_DDP_CODE"" = @DdpCode";

                using var multi = await connection.QueryMultipleAsync(sql, new { DdpCode = ddpCode });

                // There is only one result set, so a single read drains it. A code with no
                // matching rows gives an empty list, not null.
                return (await multi.ReadAsync<ATSMaster>()).ToList();
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error retrieving ATS Master data for DDP code {DdpCode}", ddpCode);
                throw;
            }
        }

        public async Task<PdfData?> GetPdfDataByApplicationIdAsync(string applicationId)
        {
            _logger.LogInformation("----------------1Received application Id: {@applicationId}", applicationId);
            try
            {
                _logger.LogInformation("----------------1Received application Id: {@applicationId}", applicationId);
                var parameters = new DynamicParameters();
                parameters.Add("@ApplicationId", applicationId);



                using var connection = _dbContext.CreateConnection();

                await connection.OpenAsync(); // Ensuring connection is open

                // QueryFirstOrDefaultAsync maps the first row the procedure returns and gives null
                // when it returns none.
                PdfData? pdfData = await connection.QueryFirstOrDefaultAsync<PdfData>("sp_getPDFDatabyAppId", parameters, commandType: CommandType.StoredProcedure);

                // A missing row becomes a warning and a null result. Callers must therefore tell
                // "not found" (null) apart from a database failure (a rethrown exception).
                if (pdfData == null)
                {
                    _logger.LogWarning("No PDF data found for Application ID {ApplicationId}. Response: ", applicationId);
                    return null;
                }

                return pdfData;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error retrieving PDF data for Application ID {ApplicationId}", applicationId);
                throw;
            }
        }

    }
}
