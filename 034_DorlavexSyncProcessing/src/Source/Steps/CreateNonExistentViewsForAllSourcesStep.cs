/*
 * Finds items across every source that have non-empty SQL but no view named SourceName_ItemName in
 * the sync schema. It reads their IDs over a read-uncommitted sync connection, then asks the item
 * database object repository to create the underlying view for each ID, one at a time. A failure
 * on one item does not stop the loop.
 */
using Dorlavex.Master.Abstractions.Connection;
using Dorlavex.Sync.DataLoad;
using Dorlavex.Sync.Server.ItemData;
using Shared.Sql.Connection;
using System;
using System.Data.Common;
using NLog;

namespace Dorlavex.Sync.Processing.Source.Steps
{
    /// <summary>
    /// Creates a SQL view in the SYNC database for each Source/Item configured.
    /// </summary>
    internal class CreateNonExistentViewsForAllSourcesStep : Step
    {
        public CreateNonExistentViewsForAllSourcesStep(
            IIsolatedReadUncommittedSyncSqlConnectionFactory isolatedReadUncommittedSyncSqlConnectionFactory,
            ISyncItemDatabaseObjectRepository syncItemDatabaseObjectRepository, ILogger logger = null)
        {
            IsolatedReadUncommittedSyncSqlConnectionFactory = isolatedReadUncommittedSyncSqlConnectionFactory;
            SyncItemDatabaseObjectRepository = syncItemDatabaseObjectRepository;
            Logger = logger ?? LogManager.GetCurrentClassLogger();
        }

        public override string Identifier { get; } = nameof(CreateNonExistentViewsForAllSourcesStep);

        private ISyncItemDatabaseObjectRepository SyncItemDatabaseObjectRepository { get; }
        private ILogger Logger { get; }

        private IIsolatedReadUncommittedSyncSqlConnectionFactory IsolatedReadUncommittedSyncSqlConnectionFactory { get; }

        protected override void StepImplementation()
        {
            #region Query

            // COALESCE(NULLIF(...)) turns both NULL and empty SQL into an empty string, and LEN
            // ignores trailing spaces, so NULL, empty and all-space SQL all give 0 and are
            // excluded. Both sides of the name comparison are forced to the database default
            // collation so the catalog view can be compared with the item and source names.
            const string query = @"SELECT item.ID
                        FROM   sync.Item item, sync.Source src
                        WHERE  item.SourceID = src.ID
                        AND	   LEN(COALESCE(NULLIF(item.SQL, ''), item.SQL, '')) > 0
                        AND    not exists (
                                            SELECT 1
                                            FROM   INFORMATION_SCHEMA.VIEWS sv
                                            WHERE  sv.TABLE_NAME COLLATE DATABASE_DEFAULT = src.Name + '_' + item.Name COLLATE DATABASE_DEFAULT
                                            AND    sv.TABLE_SCHEMA = 'sync'
                        )";

            #endregion

            using (var syncSqlConnection = IsolatedReadUncommittedSyncSqlConnectionFactory.CreateSqlConnection())
            {
                var itemsWithoutViews = syncSqlConnection.List<int>(query);
                
                foreach (var itemId in itemsWithoutViews)
                {
                    try
                    {
                        // Any exception from creating this view is caught and discarded, so the
                        // step goes on to the next item and reports nothing for this one.
                        SyncItemDatabaseObjectRepository.CreateUnderlyingView(itemId);
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }
    }
}
