/*
 * Creates or updates the rebates database by renaming the script's database names, then running
 * the script batch by batch on one connection.
 */
using Dapper;
using System.Data.SqlClient;
using System.Threading.Tasks;

namespace Dorlavex.Rebates.Data
{
    public static class Database
    {
        public static async Task CreateOrUpdateRebatesDatabase(string sqlConnectionString, string rebatesDatabaseName, string masterDatabaseName)
        {
            using (var connection = new SqlConnection(sqlConnectionString))
            {
                // This is a plain text replace, so every occurrence of either name anywhere in the
                // script is rewritten, including inside longer identifiers.
                string s = Sql.DorlavexRebates.Replace("DorlavexRebates", rebatesDatabaseName).Replace("DorlavexMaster", masterDatabaseName);
                await connection.ExecuteScriptAsync(s);
            }
        }
    }
}
