// Stand-in for Oracle.ManagedDataAccess.Client.OracleConnection (ODP.NET, not served here). There is no
// Oracle server on this machine and this stand-in speaks no Oracle protocol: Open fails as the real
// client fails when nothing answers (ORA-12154 without a data source, else ORA-12541).
using System;
using System.Data;
using System.Data.Common;

namespace Oracle.ManagedDataAccess.Client
{
    public sealed class OracleConnection : DbConnection
    {
        private ConnectionState _state = ConnectionState.Closed;

        public OracleConnection()
        {
        }

        public OracleConnection(string connectionString)
        {
            ConnectionString = connectionString;
        }

        public override string ConnectionString { get; set; }

        public override string Database => string.Empty;

        public override string DataSource => new OracleConnectionStringBuilder(ConnectionString ?? string.Empty).DataSource;

        public override string ServerVersion => throw new InvalidOperationException("Connection must be open for this operation");

        public override ConnectionState State => _state;

        public override void Open()
        {
            if (string.IsNullOrWhiteSpace(DataSource))
            {
                throw new OracleException(12154, "TNS:could not resolve the connect identifier specified");
            }
            throw new OracleException(12541, "TNS:no listener");
        }

        public override void Close()
        {
            _state = ConnectionState.Closed;
        }

        public override void ChangeDatabase(string databaseName)
        {
            throw new InvalidOperationException("Connection must be open for this operation");
        }

        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
        {
            throw new InvalidOperationException("Connection must be open for this operation");
        }

        protected override DbCommand CreateDbCommand() => new OracleCommand { Connection = this };
    }
}
