using System.Linq;
using System.Data.SqlClient;
using Shared.CQS;

namespace Shared.Sql.DbParameters
{
    /// <summary>
    /// Replaces the placeholder with a comma-separated list of parameters, one a value
    /// (@names0, @names1, ...), so a list can be passed to an IN clause as parameters.
    /// </summary>
    public class ExpandDbParameterListForSql<T> : IQueryHandler<ExpandDbParameterListForSqlQuery<T>, ExpandDbParameterListForSqlResponse>
    {
        public ExpandDbParameterListForSqlResponse Handle(ExpandDbParameterListForSqlQuery<T> query)
        {
            var parameters = query.Values
                .Select((value, index) => new SqlParameter(query.PlaceholderName + index, (object)value ?? System.DBNull.Value))
                .ToArray();
            var sql = query.InitialSql.Replace(query.PlaceholderName, string.Join(", ", parameters.Select(p => p.ParameterName)));
            return new ExpandDbParameterListForSqlResponse { Sql = sql, Parameters = parameters };
        }
    }
}
