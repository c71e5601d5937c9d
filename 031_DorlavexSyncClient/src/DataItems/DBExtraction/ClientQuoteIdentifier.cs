/*
 * Quotes a database identifier in the syntax of the target database. SQL Server and Oracle use
 * their command builders without connecting. Any other type opens an ODBC connection so the driver
 * can supply its quoting rules.
 */
using Oracle.ManagedDataAccess.Client;
using System;
using System.Data.Odbc;
using System.Data.SqlClient;

namespace Dorlavex.Sync.Client.DataItems.DBExtraction
{
    public class ClientQuoteIdentifier : IClientQuoteIdentifier
    {
        public string GetForConnection(string dbType, string connectionString, string identifier)
        {
            if (string.IsNullOrWhiteSpace(dbType))
            {
                throw new ArgumentNullException(nameof(dbType));
            }

            if (string.IsNullOrWhiteSpace(identifier))
            {
                throw new ArgumentNullException(nameof(identifier));
            }

            // Matching is exact and case-sensitive, so "sql server" falls to the ODBC branch and
            // then needs a connection string.
            switch (dbType)
            {
                case "SQL Server":
                    return new SqlCommandBuilder().QuoteIdentifier(identifier);

                case "Oracle":
                    return new OracleCommandBuilder().QuoteIdentifier(identifier);

                default:
                    if (string.IsNullOrWhiteSpace(connectionString))
                    {
                        throw new ArgumentNullException(nameof(connectionString));
                    }

                    // The ODBC builder reads the quote characters from the open connection, so the
                    // connection must be opened first; it is closed when the method returns.
                    using (var connection = new OdbcConnection(connectionString))
                    {
                        connection.Open();
                        return new OdbcCommandBuilder().QuoteIdentifier(identifier, connection);
                    }
            }
        }
    }
}
