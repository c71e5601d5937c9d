using System.Data.SqlClient;

namespace Shared.Sql.DbParameters
{
    /// <summary>
    /// The SQL with its placeholder expanded, and one parameter a value.
    /// </summary>
    public class ExpandDbParameterListForSqlResponse
    {
        public string Sql { get; set; }
        public SqlParameter[] Parameters { get; set; }
    }
}
