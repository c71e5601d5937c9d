/*
 * Gets the estimated execution plan of a SQL query without running it. Placeholders in the query
 * are first replaced using the core database names. The query is then sent on a connection with
 * SHOWPLAN_XML switched on, and the returned XML is wrapped in a QueryPlan.
 */
using Dorlavex.Master.Connections;
using Shared.Sql.Connection;
using NLog;
using Dorlavex.Master.Abstractions.Connection;
using Dorlavex.Master.ETL.Interfacing.SqlEnrichment;

namespace Dorlavex.Master.Helpers.QueryPlan
{
    public class EstimatedQueryPlanner : IQueryPlanner
    {
        public EstimatedQueryPlanner(IIsolatedReadCommittedSyncSqlConnectionFactory syncSqlConnectionFactory, ICoreDatabaseNames databaseNames)
        {
            SyncSqlConnectionFactory = syncSqlConnectionFactory;
            DatabaseNames = databaseNames;
        }

        private IIsolatedReadCommittedSyncSqlConnectionFactory SyncSqlConnectionFactory { get; }
        private ICoreDatabaseNames DatabaseNames { get; }

        public IQueryPlan Plan(string syncViewSql)
        {
            using (var connection = SyncSqlConnectionFactory.CreateSqlConnection())
            {
                // While SHOWPLAN_XML is on, SQL Server returns plan XML instead of executing
                // statements. One command object is reused, so all three steps run in the same
                // connection session.
                var cmd = connection.CreateSqlCommand("SET SHOWPLAN_XML ON");
                cmd.ExecuteNonQuery();
                cmd.CommandText = GetSqlWithPlaceholdersReplaced(syncViewSql);
                // ExecuteScalar returns the first column of the first row. If that value is not a
                // string, the plan XML is null.
                var queryPlanXml = cmd.ExecuteScalar() as string;
                cmd.CommandText = "SET SHOWPLAN_XML OFF";
                cmd.ExecuteNonQuery();
                return new QueryPlan(queryPlanXml);
            }
        }

        private string GetSqlWithPlaceholdersReplaced(string query)
        {
            return new PlaceholderReplacedSQL(query, DatabaseNames).Value();
        }
    }

    public class QueryPlan : IQueryPlan
    {
        public QueryPlan(string xml)
        {
            Xml = xml;
        }

        public string Xml { get; }
    }
}
