// Stand-in for SQL Server's client (Microsoft.Data.SqlClient / System.Data.SqlClient), which cannot be had here.
// Each class is a thin ADO.NET wrapper over MySqlConnector talking to the local MariaDB (sql_mode=MSSQL).
// SQL passes through untouched except what MariaDB cannot parse:
//   EXEC name @a, @b  /  exec schema.name @a   ->  CALL name(@a, @b)
//   a bare procedure name sent as text          ->  run as a stored procedure
//   a three-part db.schema.table               ->  schema.table
// No answer is canned: every row comes from MariaDB.
using System.Data;
using System.Data.Common;
using System.Diagnostics.CodeAnalysis;
using System.Text.RegularExpressions;
using MySqlConnector;

namespace Microsoft.Data.SqlClient
{
    /// <summary>
    /// Connection strings go to MySqlConnector as they are, so they must use its keywords, as the
    /// test fixture's string does.
    /// </summary>
    public class SqlConnection : DbConnection
    {
        internal readonly MySqlConnection Inner;

        public SqlConnection(string connectionString)
        {
            Inner = new MySqlConnection(connectionString);
            Inner.StateChange += (_, change) => OnStateChange(change);
        }

        [AllowNull]
        public override string ConnectionString { get => Inner.ConnectionString; set => Inner.ConnectionString = value; }
        public override string Database => Inner.Database;
        public override string DataSource => Inner.DataSource;
        public override string ServerVersion => Inner.ServerVersion;
        public override ConnectionState State => Inner.State;
        public override void ChangeDatabase(string databaseName) => Inner.ChangeDatabase(databaseName);
        public override void Open() => Inner.Open();
        public override Task OpenAsync(CancellationToken cancellationToken) => Inner.OpenAsync(cancellationToken);
        public override void Close() => Inner.Close();
        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel) =>
            new SqlTransaction(this, Inner.BeginTransaction(isolationLevel));
        protected override DbCommand CreateDbCommand() => new SqlCommand(null, this);
        protected override void Dispose(bool disposing)
        {
            if (disposing) Inner.Dispose();
            base.Dispose(disposing);
        }
    }

    public class SqlTransaction : DbTransaction
    {
        private readonly SqlConnection _connection;
        internal readonly MySqlTransaction Inner;

        internal SqlTransaction(SqlConnection connection, MySqlTransaction inner)
        {
            _connection = connection;
            Inner = inner;
        }

        protected override DbConnection DbConnection => _connection;
        public override IsolationLevel IsolationLevel => Inner.IsolationLevel;
        public override void Commit() => Inner.Commit();
        public override void Rollback() => Inner.Rollback();
        protected override void Dispose(bool disposing)
        {
            if (disposing) Inner.Dispose();
            base.Dispose(disposing);
        }
    }

    public class SqlCommand : DbCommand
    {
        private static readonly Regex Exec = new(@"^\s*exec(?:ute)?\s+([\w\.\[\]]+)\s*(.*?)\s*;?\s*$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
        private static readonly Regex BareName = new(@"^\s*([\w\.\[\]]+)\s*;?\s*$");
        private static readonly Regex ThreePart = new(@"(?<![\w\.\]])(\[?\w+\]?)\.(\[?\w+\]?)\.(\[?\w+\]?)(?![\w\.\[])");

        private readonly MySqlCommand _inner = new();
        private SqlConnection _connection;
        private SqlTransaction _transaction;

        public SqlCommand() { }

        public SqlCommand(string cmdText, SqlConnection connection)
        {
            CommandText = cmdText;
            Connection = connection;
        }

        [AllowNull]
        public override string CommandText { get; set; } = string.Empty;
        public override int CommandTimeout { get => _inner.CommandTimeout; set => _inner.CommandTimeout = value; }
        public override CommandType CommandType { get; set; } = CommandType.Text;
        public override bool DesignTimeVisible { get; set; }
        public override UpdateRowSource UpdatedRowSource { get => _inner.UpdatedRowSource; set => _inner.UpdatedRowSource = value; }
        /// <summary>
        /// Parameters hands out MySqlConnector's collection, so added parameters are MySqlParameter
        /// objects, unlike SqlClient, whose collection holds SqlParameter objects.
        /// </summary>
        public new MySqlParameterCollection Parameters => _inner.Parameters;
        protected override DbParameterCollection DbParameterCollection => _inner.Parameters;

        protected override DbConnection DbConnection
        {
            get => _connection;
            set
            {
                _connection = (SqlConnection)value;
                _inner.Connection = _connection?.Inner;
            }
        }

        protected override DbTransaction DbTransaction
        {
            get => _transaction;
            set
            {
                _transaction = (SqlTransaction)value;
                _inner.Transaction = _transaction?.Inner;
            }
        }

        public override void Cancel() => _inner.Cancel();
        /// <summary>
        /// Prepare does nothing in this stub, unlike SqlClient, which prepares the command on the
        /// server before it runs.
        /// </summary>
        public override void Prepare() { }
        protected override DbParameter CreateDbParameter() => _inner.CreateParameter();

        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
        {
            Translate();
            return _inner.ExecuteReader(behavior);
        }

        protected override async Task<DbDataReader> ExecuteDbDataReaderAsync(CommandBehavior behavior, CancellationToken cancellationToken)
        {
            Translate();
            return await _inner.ExecuteReaderAsync(behavior, cancellationToken);
        }

        public override int ExecuteNonQuery()
        {
            Translate();
            return _inner.ExecuteNonQuery();
        }

        public override Task<int> ExecuteNonQueryAsync(CancellationToken cancellationToken)
        {
            Translate();
            return _inner.ExecuteNonQueryAsync(cancellationToken);
        }

        public override object ExecuteScalar()
        {
            Translate();
            return _inner.ExecuteScalar();
        }

        public override Task<object> ExecuteScalarAsync(CancellationToken cancellationToken)
        {
            Translate();
            return _inner.ExecuteScalarAsync(cancellationToken);
        }

        // Turns the SQL Server text into what MariaDB parses; see the top of this file.
        private void Translate()
        {
            // The database part is dropped, so the name resolves in the connection's current
            // database, whereas SQL Server reads the database that the name gives.
            var text = ThreePart.Replace(CommandText ?? string.Empty, "$2.$3");
            Match bare = BareName.Match(text), exec = Exec.Match(text);
            if (CommandType == CommandType.StoredProcedure || bare.Success)
            {
                _inner.CommandType = CommandType.StoredProcedure;
                _inner.CommandText = ProcedureName((bare.Success ? bare.Groups[1].Value : text).Trim());
            }
            else if (exec.Success)
            {
                _inner.CommandType = CommandType.Text;
                _inner.CommandText = $"CALL {ProcedureName(exec.Groups[1].Value)}({exec.Groups[2].Value})";
            }
            else
            {
                _inner.CommandType = CommandType;
                _inner.CommandText = text;
            }
        }

        // MySqlConnector looks a procedure up by its plain name: [Fvci].[Name] -> Fvci.Name
        private static string ProcedureName(string name) => name.Replace("[", "").Replace("]", "");
    }
}

namespace System.Data.SqlClient
{
    /// <summary>
    /// These System.Data.SqlClient classes derive from the Microsoft.Data.SqlClient ones in this
    /// stub, so one instance passes as either type; in the real libraries the two namespaces hold
    /// unrelated types.
    /// </summary>
    public class SqlConnection : Microsoft.Data.SqlClient.SqlConnection
    {
        public SqlConnection(string connectionString) : base(connectionString) { }
    }

    public class SqlCommand : Microsoft.Data.SqlClient.SqlCommand
    {
        public SqlCommand(string cmdText, SqlConnection connection) : base(cmdText, connection) { }
    }
}
