/*
 * Runs a multi-batch SQL script by splitting it on lines that hold only GO, in any letter case,
 * and executing each non-blank batch in order on the given connection.
 */
using Dapper;
using System.Data.SqlClient;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace Dorlavex.Rebates.Data
{
    public static class SqlConnectionExtensions
    {
        public static async Task ExecuteScriptAsync(this SqlConnection sqlConnection, string sqlCommand)
        {
            // Regex.Split also returns the captured newline group as separate pieces. Those pieces
            // are whitespace and are skipped below.
            string[] sqlStatements = Regex.Split(
                sqlCommand,
                @"\n\s*GO\s*(\n|$)",
                RegexOptions.IgnoreCase
            );

            foreach (var statement in sqlStatements)
            {
                if (!string.IsNullOrWhiteSpace(statement))
                {
                    await sqlConnection.ExecuteAsync(statement);
                }
            }
        }
    }
}
