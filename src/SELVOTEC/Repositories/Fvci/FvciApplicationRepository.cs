/*
 * Stores a Dapper database context, a database schema name taken from configuration, and a logger
 * in read-only fields that are set once when the repository is constructed.
 */
using Dapper;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using SELVOTEC.Data;
using SELVOTEC.DTOs.Common;
using SELVOTEC.DTOs.Fvci;
using SELVOTEC.Interfaces;
using SELVOTEC.Models;

namespace SELVOTEC.Repositories.Fvci
{
    public partial class FvciApplicationRepository : IFvciApplicationRepository
    {
        private readonly DBContextDapper _dbContext;
        private readonly string _schemaName;
        private readonly ILogger<FvciApplicationRepository> _logger;

        public FvciApplicationRepository(
            DBContextDapper dbContext,
            IConfiguration configuration,
            ILogger<FvciApplicationRepository> logger)
        {
            _dbContext = dbContext;
            // Uses "dbo" only when the Database:SchemaName key is missing, which makes the
            // configuration indexer return null.
            _schemaName = configuration["Database:SchemaName"] ?? "dbo";
            _logger = logger;
        }
    }
}
