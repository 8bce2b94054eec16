/*
 * Builds the dashboard payload from one stored procedure that returns two result sets: a counts
 * row and a list of per-country rows. The outcome is wrapped in a ResponseObject carrying a status
 * code, a success flag and a message, so errors come back in that object instead of being thrown.
 */
using Dapper;
using Microsoft.Data.SqlClient;
using SELVOTEC.Data;
using SELVOTEC.Interfaces;
using SELVOTEC.Models;
using Microsoft.Extensions.Logging;
using System;
using System.Linq;

namespace SELVOTEC.Repositories
{
    public class DashboardRepository : IDashboardRepository
    {
        private readonly DBContextDapper _dbContext;
        private readonly string _schemaName;
        private readonly ILogger<DashboardRepository> _logger;

        public DashboardRepository(DBContextDapper dbContext, IConfiguration configuration, ILogger<DashboardRepository> logger)
        {
            _dbContext = dbContext;
            _schemaName = configuration["Database:SchemaName"] ?? "selvotec";
            _logger = logger;
        }

        public async Task<ResponseObject<DashboardResponse>> GetDashboardDataAsync()
        {
            try
            {
                using var connection = _dbContext.CreateConnection();
                await connection.OpenAsync();

                using var multi = await connection.QueryMultipleAsync(
                    "SP_GetDashboardData"
                );

                // Grids are read in the order the procedure emits them, so the counts set must
                // come first and the country set second. Swapping these reads would map columns
                // onto the wrong type. An empty first set leaves Counts null.
                var counts = await multi.ReadFirstOrDefaultAsync<DashboardCounts>();
                var countryDatas = (await multi.ReadAsync<CountryData>()).ToList();

                var dashboardData = new DashboardResponse
                {
                    Counts = counts,
                    Countries = countryDatas
                };

                return new ResponseObject<DashboardResponse>(200, true, "Dashboard data retrieved successfully", dashboardData);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error fetching dashboard data");
                // Any exception, including a connection or read failure, is logged and turned into
                // a 500 response with null data.
                return new ResponseObject<DashboardResponse>(500, false, "Error fetching dashboard data", null);
            }
        }


    }

}
