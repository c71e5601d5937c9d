// Stand-in for Oracle.ManagedDataAccess.Client.OracleCommand (ODP.NET, not served here). Its connection
// never opens (see OracleConnection), so executing fails as the real command does on a closed connection.
using System;
using System.Data;
using System.Data.Common;

namespace Oracle.ManagedDataAccess.Client
{
    public sealed class OracleCommand : DbCommand
    {
        private OracleConnection _connection;

        public OracleCommand()
        {
        }

        public OracleCommand(string commandText, OracleConnection connection)
        {
            CommandText = commandText;
            _connection = connection;
        }

        public override string CommandText { get; set; }

        public override int CommandTimeout { get; set; }

        public override CommandType CommandType { get; set; } = CommandType.Text;

        public override bool DesignTimeVisible { get; set; }

        public override UpdateRowSource UpdatedRowSource { get; set; }

        protected override DbConnection DbConnection
        {
            get => _connection;
            set => _connection = (OracleConnection)value;
        }

        /// <summary>
        /// Parameters and CreateParameter throw NotSupportedException in this stub, while the real
        /// OracleCommand has a working parameter collection.
        /// </summary>
        protected override DbParameterCollection DbParameterCollection => throw new NotSupportedException();

        protected override DbTransaction DbTransaction { get; set; }

        public override void Cancel()
        {
        }

        public override int ExecuteNonQuery() => throw ConnectionNotOpen();

        public override object ExecuteScalar() => throw ConnectionNotOpen();

        public override void Prepare() => throw ConnectionNotOpen();

        protected override DbParameter CreateDbParameter() => throw new NotSupportedException();

        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior) => throw ConnectionNotOpen();

        private static InvalidOperationException ConnectionNotOpen() => new InvalidOperationException("Connection must be open for this operation");
    }
}
