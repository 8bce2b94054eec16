/*
 * Runs Dapper queries against SQL Server and tracks at most one transaction per instance. Calls
 * made without a transaction each open their own connection through CreateNewConnection, which
 * also stores the caller's numeric user id in the SQL session context, and close it when the call
 * ends. BeginTransaction opens one connection, held in _dbConnection together with _dbTransaction;
 * callers pass the returned transaction to the query methods, which then run on
 * transaction.Connection. CommitTransaction or RollbackTransaction must follow, and both release
 * that connection through CleanupTransaction, which Dispose also calls. Each query failure is
 * logged with its SQL and its JSON-serialized parameters, then rethrown as
 * InvalidOperationException.
 */
using Dapper;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Newtonsoft.Json;
using SELVOTEC.Config;
using System;
using System.Collections.Generic;
using System.Data;
using System.Security.Claims;
using System.Threading.Tasks;

namespace SELVOTEC.Data
{
    public class DBContextDapper : IDisposable
    {
        private readonly ILogger<DBContextDapper> _logger;
        private readonly string _connectionString;
        private readonly IHttpContextAccessor _httpContextAccessor;
        /// <summary>
        /// Set only by BeginTransaction and cleared by CleanupTransaction, so it is null whenever
        /// no transaction is open.
        /// </summary>
        private IDbConnection _dbConnection;  // Shared connection for transactions
        private IDbTransaction _dbTransaction; // Manages transaction lifecycle
        private bool _disposed; // To track if the object is disposed

        public DBContextDapper(IOptions<DbSettings> dbSettings, ILogger<DBContextDapper> logger, IHttpContextAccessor httpContextAccessor)
        {
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            // A null options object or a null ConnectionString stops construction with
            // InvalidOperationException, so later methods can assume a connection string exists.
            _connectionString = dbSettings?.Value.ConnectionString ?? throw new InvalidOperationException("Database connection string is missing.");
            _httpContextAccessor = httpContextAccessor ?? throw new ArgumentNullException(nameof(httpContextAccessor));
        }

        public bool TestConnection()
        {
            // CreateNewConnection either returns an opened connection or throws, so the state
            // check is true on success and the catch turns any failure into false; the using block
            // closes the test connection.
            try
            {
                using (var connection = CreateNewConnection())
                {
                    return connection.State == ConnectionState.Open;
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "❌ Database connection test failed.");
                return false;
            }
        }

        // ✅ Creates and returns an OPEN database connection, with session context set
        private IDbConnection CreateNewConnection()
        {
            try
            {
                var connection = new Microsoft.Data.SqlClient.SqlConnection(_connectionString);
                // The connection is opened before the session context call because
                // sp_set_session_context needs a live session.
                connection.Open();

                // ✅ Set the session context for the user ID
                if (_httpContextAccessor.HttpContext?.User != null)
                {
                    var userIdClaim = _httpContextAccessor.HttpContext.User.FindFirst(ClaimTypes.NameIdentifier);
                    // The value is written only when the NameIdentifier claim parses as an int; a
                    // missing claim or a value such as "abc" leaves the session context unset
                    // without error.
                    if (userIdClaim != null && int.TryParse(userIdClaim.Value, out int userId))
                    {
                        // The value belongs to this connection's session, which is why every newly
                        // opened connection sets it again.
                        connection.Execute("EXEC sp_set_session_context @key, @value", new { key = "user_id", value = userId });
                    }
                }

                return connection;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "❌ Failed to open database connection.");
                // Open failures and session-context failures both surface as
                // InvalidOperationException, with the original as the inner exception.
                throw new InvalidOperationException("Database connection could not be established.", ex);
            }
        }

        // ✅ Starts a transaction and tracks it on this instance
        public IDbTransaction BeginTransaction()
        {
            // One transaction per instance: a second BeginTransaction before commit or rollback
            // throws instead of replacing the tracked connection.
            if (_dbTransaction != null)
            {
                throw new InvalidOperationException("A transaction is already in progress.");
            }

            _dbConnection = CreateNewConnection(); // ✅ Reuse this for all transactional queries
            // The connection stays open after this method returns and is released only by
            // CleanupTransaction, through commit, rollback or Dispose.
            _dbTransaction = _dbConnection.BeginTransaction();

            _logger.LogInformation("🔄 Transaction started.");
            return _dbTransaction;
        }



        // ✅ Commits the active transaction, rolling back if the commit fails
        public void CommitTransaction()
        {
            // Unlike RollbackTransaction, a commit with nothing open is an error rather than a
            // warning.
            if (_dbTransaction == null)
            {
                throw new InvalidOperationException("No active transaction to commit.");
            }

            try
            {
                _dbTransaction.Commit();
                _logger.LogInformation("✅ Transaction committed.");
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "❌ Error committing transaction.");
                // RollbackTransaction runs its own CleanupTransaction, so the finally below finds
                // both fields null and does nothing more; if the rollback itself throws, its
                // InvalidOperationException propagates instead of the commit one.
                RollbackTransaction(); // Rollback if commit fails
                throw new InvalidOperationException("Failed to commit transaction.", ex);
            }
            finally
            {
                // Runs on success and failure alike, so the instance can begin a new transaction
                // afterwards.
                CleanupTransaction();
            }
        }

        public void RollbackTransaction()
        {
            // With nothing open, the call only logs a warning, so repeated rollbacks are harmless.
            if (_dbTransaction == null)
            {
                _logger.LogWarning("⚠ No active transaction to roll back.");
                return;
            }

            try
            {
                _dbTransaction.Rollback();
                _logger.LogWarning("🔁 Transaction rolled back.");
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "❌ Error rolling back transaction.");
                throw new InvalidOperationException("Failed to rollback transaction.", ex);
            }
            finally
            {
                CleanupTransaction();
            }
        }
        // ✅ Ensures that both the connection and transaction are released
        private void CleanupTransaction()
        {
            try
            {
                // The transaction is disposed before its connection is closed, and each field is
                // nulled, so a second call, as from CommitTransaction's failure path or from
                // Dispose, does nothing.
                _dbTransaction?.Dispose();
                _dbTransaction = null;

                _dbConnection?.Close();
                _dbConnection?.Dispose();
                _dbConnection = null;
            }
            catch (Exception ex)
            {
                // The error is logged and swallowed, so an exception already propagating from
                // commit or rollback is not replaced.
                _logger.LogError(ex, "❌ Error cleaning up transaction resources.");
            }
        }


        /// <summary>
        /// With a transaction, the query runs on transaction.Connection, which stays open for later
        /// calls; without one, a fresh connection is opened and closed around the query. Dapper
        /// buffers results by default, so the rows are already read before the connection closes.
        /// </summary>
        public async Task<IEnumerable<T>> QueryAsync<T>(string sql, object parameters = null, IDbTransaction transaction = null)
        {
            try
            {
                // If a transaction is provided, ensure the connection is from the transaction
                if (transaction != null)
                {
                    var connection = transaction.Connection; // Use the existing transaction's connection
                    if (connection == null)
                    {
                        throw new InvalidOperationException("Transaction's connection is null.");
                    }
                    return await connection.QueryAsync<T>(sql, parameters, transaction); // Pass the transaction
                }

                // Otherwise, create a new connection if there's no existing transaction
                using (var connection = CreateNewConnection())
                {
                    return await connection.QueryAsync<T>(sql, parameters);
                }
            }
            catch (Exception ex)
            {
                // Parameters are serialized to JSON for the log, so their values appear in log
                // output; a null parameters object is logged as "null".
                _logger.LogError(ex, "❌ SQL Query failed: {SqlQuery} | Parameters: {Parameters}", sql, JsonConvert.SerializeObject(parameters));
                throw new InvalidOperationException("SQL Query failed: " + sql, ex);
            }
        }


        // ✅ Ensures transaction uses the correct shared connection
        public async Task<T> QuerySingleOrDefaultAsync<T>(string sql, object parameters = null, IDbTransaction transaction = null, CommandType commandType = CommandType.Text)
        {
            try
            {

                if (transaction != null)
                {
                    var connection = transaction.Connection;
                    if (connection == null)
                    {
                        throw new InvalidOperationException("Transaction's connection is null.");
                    }
                    // commandType lets callers run stored procedures; Dapper throws when more than
                    // one row comes back, and that error is wrapped below like any other.
                    return await connection.QuerySingleOrDefaultAsync<T>(sql, parameters, transaction, commandType: commandType);
                }

                using (var connection = CreateNewConnection())
                {
                    return await connection.QuerySingleOrDefaultAsync<T>(sql, parameters, commandType: commandType);
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "❌ SQL Single Query failed: {SqlQuery} | Parameters: {Parameters}", sql, JsonConvert.SerializeObject(parameters));
                throw new InvalidOperationException("SQL Single Query failed: " + sql, ex);
            }
        }

        // ✅ Ensures transaction uses the correct shared connection
        public async Task<Dapper.SqlMapper.GridReader> QueryMultipleAsync(string sql, object parameters = null, IDbTransaction transaction = null, CommandType commandType = CommandType.Text)
        {
            try
            {
                if (transaction != null)
                {
                    var connection = transaction.Connection;
                    if (connection == null)
                    {
                        throw new InvalidOperationException("Transaction's connection is null.");
                    }
                    // Here the connection's lifetime belongs to the transaction; it was already
                    // open, so disposing the reader does not close it.
                    return await connection.QueryMultipleAsync(sql, parameters, transaction, commandType: commandType);
                }

                // Left closed here: Dapper opens it, and the returned reader closes it when disposed,
                // so the result sets can still be read after this method returns.
                var newConnection = CreateConnection();
                // The caller owns the returned GridReader and must dispose it; until then this new
                // connection stays open.
                return await newConnection.QueryMultipleAsync(sql, parameters, commandType: commandType);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "❌ SQL Multiple Query failed: {SqlQuery} | Parameters: {Parameters}", sql, JsonConvert.SerializeObject(parameters));
                throw new InvalidOperationException("SQL Multiple Query failed: " + sql, ex);
            }
        }

        /// <summary>
        /// Returns an unopened connection owned by the caller; unlike CreateNewConnection, it
        /// applies the session context through a StateChange handler on every transition to Open,
        /// including reopenings.
        /// </summary>
        public Microsoft.Data.SqlClient.SqlConnection CreateConnection()
        {
            try
            {
                var connection = new Microsoft.Data.SqlClient.SqlConnection(_connectionString);

                // ✅ Set the session context for the user ID (like CreateNewConnection) whenever the
                // caller opens the connection, so it holds on the connection the caller's queries use
                if (_httpContextAccessor.HttpContext?.User != null)
                {
                    var userIdClaim = _httpContextAccessor.HttpContext.User.FindFirst(ClaimTypes.NameIdentifier);
                    if (userIdClaim != null && int.TryParse(userIdClaim.Value, out int userId))
                    {
                        // userId is captured once, when the connection is created, so a later
                        // reopen still uses the user from the request that created it.
                        connection.StateChange += (_, change) =>
                        {
                            if (change.CurrentState == ConnectionState.Open)
                                connection.Execute("EXEC sp_set_session_context @key, @value", new { key = "user_id", value = userId });
                        };
                    }
                }

                return connection;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "❌ Failed to create database connection.");
                throw new InvalidOperationException("Database connection could not be created.", ex);
            }
        }


        /// <summary>
        /// Returns the affected-row count reported by SQL Server; a procedure that sets NOCOUNT ON
        /// reports -1.
        /// </summary>
        public async Task<int> ExecuteAsync(string sql, object parameters = null, IDbTransaction transaction = null, CommandType commandType = CommandType.Text)
        {
            try
            {

                if (transaction != null)
                {
                    var connection = transaction.Connection;
                    if (connection == null)
                    {
                        throw new InvalidOperationException("Transaction's connection is null.");
                    }
                    return await connection.ExecuteAsync(sql, parameters, transaction, commandType: commandType);
                }

                using (var connection = CreateNewConnection())
                {
                    return await connection.ExecuteAsync(sql, parameters, commandType: commandType);
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "❌ SQL Execution failed: {SqlQuery} | Parameters: {Parameters}", sql, JsonConvert.SerializeObject(parameters));
                throw new InvalidOperationException("SQL Execution failed: " + sql, ex);
            }
        }


        /// <summary>
        /// Opens its own connection on every call, so it runs outside any transaction begun on this
        /// instance; a null or DBNull first column comes back as default(T).
        /// </summary>
        public async Task<T> ExecuteScalarAsync<T>(string sql, object parameters = null)
        {
            try
            {
                using (var connection = CreateNewConnection())
                {
                    return await connection.ExecuteScalarAsync<T>(sql, parameters);
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "❌ SQL Scalar Execution failed: {SqlQuery} | Parameters: {Parameters}", sql, JsonConvert.SerializeObject(parameters));
                throw new InvalidOperationException("SQL Scalar Execution failed: " + sql, ex);
            }
        }



        // ✅ Dispose pattern ensuring proper cleanup
        protected virtual void Dispose(bool disposing)
        {
            // The _disposed flag makes every Dispose call after the first do nothing.
            if (!_disposed)
            {
                if (disposing)
                {
                    // A transaction still open at this point is disposed together with its
                    // connection by CleanupTransaction.
                    _logger.LogInformation("🧹 Disposing DBContextDapper...");

                    // Release managed resources (transactions, connections)
                    CleanupTransaction();
                }

                _disposed = true; // Mark as disposed
            }
        }

        // Public method to explicitly dispose the object
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this); // Prevent finalizer from being called
        }

        ~DBContextDapper()
        {
            // Passes false, so only _disposed is set and no other object is touched, since those
            // objects may already have been finalized.
            Dispose(false);
        }
    }
}
