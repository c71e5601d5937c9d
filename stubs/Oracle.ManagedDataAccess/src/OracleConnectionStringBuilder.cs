// Stand-in for Oracle.ManagedDataAccess.Client.OracleConnectionStringBuilder (ODP.NET, not served here):
// builds "User Id=...;Password=...;Data Source=..." connection strings.
using System.Data.Common;

namespace Oracle.ManagedDataAccess.Client
{
    public sealed class OracleConnectionStringBuilder : DbConnectionStringBuilder
    {
        public OracleConnectionStringBuilder()
        {
        }

        public OracleConnectionStringBuilder(string connectionString)
        {
            ConnectionString = connectionString;
        }

        public string UserID
        {
            get => Get("User Id");
            set => this["User Id"] = value;
        }

        public string Password
        {
            get => Get("Password");
            set => this["Password"] = value;
        }

        public string DataSource
        {
            get => Get("Data Source");
            set => this["Data Source"] = value;
        }

        private string Get(string keyword) => TryGetValue(keyword, out var value) ? value as string : null;
    }
}
