using System.Data.SqlClient;

namespace Shared.Sql
{
    public static class Sql
    {
        /// <summary>
        /// Quotes a name for use as an identifier: [name], with any ] doubled.
        /// </summary>
        public static string Escape(this string name) => Identifier.Create(name).ToString();

        /// <summary>
        /// The connection string as the program's Entity Framework contexts use it: with multiple
        /// active result sets on, since they read related rows while a reader is open.
        /// </summary>
        public static string AlterConnectionString(string connectionString) =>
            new SqlConnectionStringBuilder(connectionString) { MultipleActiveResultSets = true }.ConnectionString;
    }
}
