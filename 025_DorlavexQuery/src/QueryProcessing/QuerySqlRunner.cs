/*
 * Runs one SQL string on a wrapped connection with a fixed timeout and returns the rows as a
 * DataTable, each call inside its own tracing activity.
 */
using Shared.CQS;
using static Shared.Logging.Instrumentation.Tracing;
using Shared.Sql.Connection;
using System;
using System.Data;

namespace Dorlavex.Query.QueryProcessing;

internal class QuerySqlRunner : IQueryHandler<QuerySqlRunnerQuery, DataTable>
{
    public QuerySqlRunner(
        IWrappedDBConnection dbConnection,
        TimeSpan queryTimeout
        )
    {
        DBConnection = dbConnection;
        QueryTimeout = queryTimeout;
    }

    IWrappedDBConnection DBConnection { get; }
    TimeSpan QueryTimeout { get; }

    public DataTable Handle(QuerySqlRunnerQuery query)
    {
        using var activity = ActivitySource
            .StartActivity(nameof(QuerySqlRunner));

        // No parameters are built; the query's SQL text is sent as is, with the stored timeout.
        return DBConnection
            .NoExceptionHandling_DataTable(query.Sql, QueryTimeout);
    }
}
