using SELVOTEC.Data;

namespace SELVOTEC.Base_Repo
{
    /// <summary>
    /// Runs plain SELECT text through <see cref="DBContextDapper"/>.
    /// </summary>
    public class BaseRepo
    {
        private readonly DBContextDapper _dbContext;

        public BaseRepo(DBContextDapper dbContext)
        {
            _dbContext = dbContext ?? throw new ArgumentNullException(nameof(dbContext));
        }

        /// <summary>The first row, or default when there is none.</summary>
        public async Task<T> GetAsync<T>(string sql)
        {
            return (await _dbContext.QueryAsync<T>(sql)).FirstOrDefault();
        }

        /// <summary>Every row, in the order returned.</summary>
        public async Task<List<T>> SelectAsync<T>(string sql)
        {
            return (await _dbContext.QueryAsync<T>(sql)).ToList();
        }
    }
}
