/*
 * Before a split view item is deleted, tells the master item store that the data item is going
 * away. It then drops the matching view from the sync schema if the view exists. The SQL runs on a
 * new connection from the isolated read-committed sync connection factory, and that connection is
 * disposed after the single command.
 */
using System;
using NLog;
using Dorlavex.Master.Abstractions.Connection;
using Dorlavex.Sync.Processing.Events;
using Shared.EventBus;
using Shared.Extensions;
using Shared.Sql;
using Shared.Sql.Connection;
using Shared.Web.Infrastructure;

namespace Dorlavex.EventHandlers
{
    internal class SplitViewBeforeDeleteEventHandler
        : IEventHandler
    {
        public SplitViewBeforeDeleteEventHandler(
            IAppContext appContext
            , IIsolatedReadCommittedSyncSqlConnectionFactory syncConnectionFactory)
        {
            AppContext = appContext;
            SyncConnectionFactory = syncConnectionFactory;
        }

        private IAppContext AppContext { get; }

        private IIsolatedReadCommittedSyncSqlConnectionFactory SyncConnectionFactory { get; }

        public void Handle(IEvent theEvent) => Handle(theEvent as SplitViewBeforeDeleteEvent);

        private void Handle(SplitViewBeforeDeleteEvent splitViewPreDeleteEvent)
        {
            var sqlName = splitViewPreDeleteEvent.Item.ObjectName;

            // Before we run the sql command check if any database references this split view
            AppContext.Master.Items.NotifyDataItemDeleted(sqlName);

            var sql = GetSyncViewDeletionSql(sqlName);

            using (var connection = SyncConnectionFactory.CreateSqlConnection())
            {
                connection.ExecuteSqlCommand(sql);
            }
        }

        private string GetSyncViewDeletionSql(string sqlName)
        {
            var escapedSqlName = sqlName.Escape();

            // The name is escaped once for use as a bracketed identifier. Inside object_id it is
            // also a string literal, so its single quotes are doubled as well. The existence check
            // makes the drop do nothing when the view is already gone.
            return $@"
                    if object_id('[sync].{escapedSqlName.DoubleSingleQuotes()}') is not null
                        begin
                            drop view [sync].{escapedSqlName}
                        end";
        }
    }
}
