/*
 * Stores an injected database context and logger, plus a schema name read from configuration, as
 * readonly fields.
 */
using SELVOTEC.Data;
using SELVOTEC.Interfaces;

namespace SELVOTEC.Repositories.Fvci;

public partial class ApplicationRepository : IApplicationRepository
{
    private readonly DBContextDapper _dbContext;
    private readonly string _schemaName;
    private readonly ILogger<ApplicationRepository> _logger;
    
    public ApplicationRepository
    (
        DBContextDapper dbContext,
        IConfiguration configuration,
        ILogger<ApplicationRepository> logger
    )
    {
        _dbContext = dbContext;
        // Uses "dbo" only when the key is missing or null; an empty configured value is kept as
        // is.
        _schemaName = configuration["Database:SchemaName"] ?? "dbo";
        _logger = logger;
    }
}
