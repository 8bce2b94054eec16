/*
 * Fetches lookup tables from one stored procedure and returns them keyed by table name. The type
 * argument goes to the procedure and also decides which result sets are read. An empty string
 * reads all eighteen, and a single known name reads just that one. Results are wrapped in a
 * ResponseObject, and failures are logged and returned as status 500 rather than thrown.
 */
using SELVOTEC.Data;
using SELVOTEC.Interfaces;
using SELVOTEC.Models;
using Dapper;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace SELVOTEC.Repositories
{
    public class MasterRepository : IMasterRepository
    {
        private readonly DBContextDapper _dbContext;
        private readonly string _schemaName;
        private readonly ILogger<MasterRepository> _logger;

        public MasterRepository(DBContextDapper dbContext, IConfiguration configuration, ILogger<MasterRepository> logger)
        {
            _dbContext = dbContext;
            _schemaName = configuration["Database:SchemaName"] ?? "selvotec";
            _logger = logger;
        }

        /// <summary>
        /// Matching is exact and case-sensitive. A null or unrecognised type enters no block, so
        /// the call still returns 200 with an empty dictionary.
        /// </summary>
        public async Task<ResponseObject<Dictionary<string, IEnumerable<object>>>> GetMasterDataAsync(string type)
        {
            try
            {
                using var connection = _dbContext.CreateConnection();
                await connection.OpenAsync();

                // Call stored procedure
                using var multi = await connection.QueryMultipleAsync(
                    "SP_GetMasterTables",
                    new { Type = type }
                );

                // Reads are positional: each ReadAsync takes the next result set, so the blocks
                // below must stay in the order the procedure returns its sets. For example, with
                // type "country" only one read runs, and the first set returned is stored under
                // "country". With an empty type, the ninth set lands there instead.
                var results = new Dictionary<string, IEnumerable<object>>();

                // Sequentially read results based on type conditions
                if (type == "" || type == "ATS")
                {
                    // The untyped ReadAsync yields dynamic rows, stored as IEnumerable<object> so
                    // every table fits the same dictionary value type.
                    results["ATS"] = await multi.ReadAsync();
                }

                if (type == "" || type == "bank")
                {
                    results["bank"] = await multi.ReadAsync();
                }
                if (type == "" || type == "CAFApplicantStatus")
                {
                    results["CAFApplicantStatus"] = await multi.ReadAsync();
                }

                if (type == "" || type == "CAFMasterApplicantStatus")
                {
                    results["CAFMasterApplicantStatus"] = await multi.ReadAsync();
                }

                if (type == "" || type == "CAFMasterBusProf")
                {
                    results["CAFMasterBusProf"] = await multi.ReadAsync();
                }

                if (type == "" || type == "proof_of_address")
                {
                    results["proof_of_address"] = await multi.ReadAsync();
                }

                if (type == "" || type == "proof_of_identity")
                {
                    results["proof_of_identity"] = await multi.ReadAsync();
                }

                if (type == "" || type == "source_of_income")
                {
                    results["source_of_income"] = await multi.ReadAsync();
                }
                if (type == "" || type == "country")
                {
                    results["country"] = await multi.ReadAsync();
                }
                if (type == "" || type == "country_pan")
                {
                    results["country_pan"] = await multi.ReadAsync();
                }
                if (type == "" || type == "custodian")
                {
                    results["custodian"] = await multi.ReadAsync();
                }
                if (type == "" || type == "ddp")
                {
                    results["ddp"] = await multi.ReadAsync();
                }
                if (type == "" || type == "FormAStatus")
                {
                    results["FormAStatus"] = await multi.ReadAsync();
                }
                if (type == "" || type == "prior_association")
                {
                    results["prior_association"] = await multi.ReadAsync();
                }
                if (type == "" || type == "type_of_entity")
                {
                    results["type_of_entity"] = await multi.ReadAsync();
                }
                if (type == "" || type == "code_of_business")
                {
                    results["code_of_business"] = await multi.ReadAsync();
                }
                if (type == "" || type == "type_of_applicant")
                {
                    results["type_of_applicant"] = await multi.ReadAsync();
                }
                if (type == "" || type == "regulatory_authority")
                {
                    // If the procedure returns fewer sets than the blocks read, the failing read
                    // ends in the catch below, and the whole call reports 500.
                    results["regulatory_authority"] = await multi.ReadAsync();
                }

                return new ResponseObject<Dictionary<string, IEnumerable<object>>>(200, true, "Master Data retrieved successfully", results);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error fetching Master Data");
                return new ResponseObject<Dictionary<string, IEnumerable<object>>>(500, false, "An error occurred while fetching Master Data", null);
            }
        }
    }
}
