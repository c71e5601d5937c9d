/*
 * Carries the SQL text that QuerySqlRunner executes to produce a DataTable.
 */
using Shared.CQS;
using System.Data;

namespace Dorlavex.Query.QueryProcessing;

public class QuerySqlRunnerQuery : IQuery<DataTable>
{
    public string Sql { get; set; } = null!;
}
