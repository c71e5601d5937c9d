/*
 * Reads the server name, instance, product version and edition of the SQL Server behind the master
 * connection once, on first access, and keeps the result for the life of the object; a failed read
 * is logged as a warning and leaves every field null.
 */
using System;
using Dorlavex.Master.Connections;
using NLog;
using Shared.Sql.Connection;

namespace Dorlavex.Master.Infrastructure;

class SqlServerProperties
{
    const string COLUMN_EDITION = "Edition";
    const string COLUMN_INSTANCE_NAME = "InstanceName";
    const string COLUMN_SERVER_NAME = "ServerName";
    const string COLUMN_VERSION = "Version";

    static readonly Logger Logger = LogManager.GetCurrentClassLogger();

    // Since we're querying the Master database, we could alternatively call `SELECT @@SERVERNAME`
    // https://stackoverflow.com/questions/2473531/how-do-i-find-the-sql-server-version-using-tsql
    const string INFORMATION_QUERY_STRING = @"SELECT
            SERVERPROPERTY('MachineName') AS [" + COLUMN_SERVER_NAME + @"],
            SERVERPROPERTY('InstanceName') AS [" + COLUMN_INSTANCE_NAME + @"],
            SERVERPROPERTY('ProductVersion') AS [" + COLUMN_VERSION + @"],
            SERVERPROPERTY('Edition') AS [" + COLUMN_EDITION + "]";

    readonly Lazy<SqlServerNameAndVersion> _lazySqlServerNameAndVersion;

    public SqlServerProperties(IMasterSqlConnectionFactory masterSqlConnectionFactory)
    {
        MasterSqlConnectionFactory = masterSqlConnectionFactory;

        // Lazy runs the query at most once in its default thread-safe mode; the default value
        // returned after a failure is cached as well, so the read is not retried.
        _lazySqlServerNameAndVersion = new Lazy<SqlServerNameAndVersion>(() => GetInformation());
    }

    public SqlServerNameAndVersion ServerNameAndVersion => _lazySqlServerNameAndVersion.Value;

    IMasterSqlConnectionFactory MasterSqlConnectionFactory { get; }

    SqlServerNameAndVersion GetInformation()
    {
        using var connection = MasterSqlConnectionFactory.CreateSqlConnection();
        try
        {
            // A SELECT of scalar expressions with no FROM clause returns exactly one row, so
            // Rows[0] exists when the query succeeds.
            var row = connection.DataTable(INFORMATION_QUERY_STRING!).Rows[0];
            // Only the instance column maps DBNull to null; for the other columns ToString on
            // DBNull gives an empty string.
            return new SqlServerNameAndVersion
            {
                ServerName = row[COLUMN_SERVER_NAME].ToString(),
                InstanceName = row[COLUMN_INSTANCE_NAME] is DBNull ? null : row[COLUMN_INSTANCE_NAME].ToString(),
                Version = row[COLUMN_VERSION].ToString(),
                Edition = row[COLUMN_EDITION].ToString()
            };
        }
        catch (Exception ex)
        {
            Logger.Warn(ex, "Unable to retrieve SQL Server properties.");
            return default;
        }
    }
}
