/*
 * Previews user SQL by wrapping it in a temporary view, reading rows from that view into a
 * DataTable and then dropping the view. Placeholders in the SQL are first replaced with core
 * database names. Every statement uses the query's timeout in seconds. Any failure while creating
 * the view or reading from it is rethrown as SqlPreviewSetupException.
 */
using Dorlavex.Master.Abstractions.Connection;
using Dorlavex.Master.ETL.Interfacing.SqlEnrichment;
using Dorlavex.Master.Handlers.SqlPreview;
using Shared.Sql.Connection;
using System;
using System.Linq;

namespace Dorlavex.Master.Caches
{
    public class SyncViewPreviewCreator : ISyncViewPreviewCreator
    {
        public SyncViewPreviewCreator(IIsolatedReadCommittedSyncSqlConnectionFactory syncSqlConnectionFactory, ICoreDatabaseNames coreDatabaseNames)
        {
            SyncSqlConnectionFactory = syncSqlConnectionFactory;
            CoreDatabaseNames = coreDatabaseNames;
        }

        private IIsolatedReadCommittedSyncSqlConnectionFactory SyncSqlConnectionFactory { get; set; }

        private ICoreDatabaseNames CoreDatabaseNames { get; }

        public SqlPreviewView CreateView(SqlPreviewQuery query)
        {
            var viewCreated = false;

            //generate unique name for view to prevent all connections using same name and failing with exclusive lock exception
            string viewName = $"[preview_{Guid.NewGuid()}]";

            // The view is created, read and dropped on this one connection, which is disposed
            // after the finally block has run.
            using var connection = SyncSqlConnectionFactory.CreateSqlConnection();
            try
            {
                // A GUID contains hyphens, so the brackets in viewName are needed to make it a
                // valid identifier.
                connection.ExecuteSqlCommand($"create view {query.Schema}.{viewName} as {new PlaceholderReplacedSQL(query.Sql, CoreDatabaseNames).Value()}", timeout: TimeSpan.FromSeconds(query.Timeout));
                // This is set only after the create succeeds, so a failed create is never followed
                // by a drop.
                viewCreated = true;

                if (query.Top != null)
                {
                    // With Top set to 50, this reads select top 50 * from the schema-qualified
                    // view; without Top, the other branch returns every row.
                    return new SqlPreviewView
                    {
                        FullResults = connection.DataTable($"select top {query.Top.Value} * from {query.Schema}.{viewName}", timeout: TimeSpan.FromSeconds(query.Timeout)),
                        ViewName = viewName
                    };
                }
                else
                {
                    return new SqlPreviewView
                    {
                        FullResults = connection.DataTable($"select * from {query.Schema}.{viewName}", timeout: TimeSpan.FromSeconds(query.Timeout)),
                        ViewName = viewName
                    };
                }
            }
            catch (Exception ex)
            {
                throw new SqlPreviewSetupException(ex);
            }
            finally
            {
                if(viewCreated)
                {
                    connection.ExecuteSqlCommand($"drop view {query.Schema}.{viewName}", timeout: TimeSpan.FromSeconds(query.Timeout));
                }
            }

        }
    }
}
