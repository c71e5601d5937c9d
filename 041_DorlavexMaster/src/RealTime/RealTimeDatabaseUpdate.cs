/*
 * Writes newly accepted real-time data for one item into one built database within a single
 * transaction. Execute compares the sequence number stored for the item with the latest accepted
 * one. It then builds a request spanning the two and runs Update for each pending stream that
 * contains the item. Update prepares build properties, sync item usages and views for that stream
 * before mapping its data. The stored sequence is advanced and the transaction committed only
 * after every stream has been handled, so the data and its sequence marker are committed together.
 */
using System;
using System.Linq;
using Newtonsoft.Json;
using Dorlavex.Master.Contexts;
using Dorlavex.Master.Contexts.Item;
using Dorlavex.Master.Helpers.DatabaseBuild;
using Dorlavex.Master.Helpers.DatabaseBuild.DataItem;
using Dorlavex.Master.Models;
using Dorlavex.Master.Models.Project;
using Dorlavex.Master.Services.DatabaseBuild;

namespace Dorlavex.Master.RealTime
{
    internal class RealTimeDatabaseUpdate : IRealTimeDatabaseUpdate
    {
        public RealTimeDatabaseUpdate(int itemID, int latestSequenceForAcceptedData, PendingUpdateDatabase pendingUpdateDatabase, BuiltDatabase.IBuiltDatabase builtDatabase, IStreamDataBuildContext streamDataBuildContext)
        {
            ItemID = itemID;
            LatestSequenceForAcceptedData = latestSequenceForAcceptedData;
            PendingUpdateDatabase = pendingUpdateDatabase;
            BuiltDatabase = builtDatabase;
            StreamDataBuildContext = streamDataBuildContext;
        }
        
        private BuiltDatabase.IBuiltDatabase BuiltDatabase { get; }
        private int ItemID { get; }
        private int LatestSequenceForAcceptedData { get; }
        private PendingUpdateDatabase PendingUpdateDatabase { get; }
        private IStreamDataBuildContext StreamDataBuildContext { get; }

        public void Execute()
        {
            BuiltDatabase.DedicatedDBConnection.StartNewTransaction();

            var latestSequenceNumberStoredInDatabase = BuiltDatabase.LatestRealTimeSequence(ItemID).GetValue();
            // The method releases the transaction and returns without committing if no sequence has
            // been stored yet, or if the database already holds data up to the accepted sequence.
            // For example, if 42 is stored and 42 has been accepted, nothing is written.
            if (latestSequenceNumberStoredInDatabase == null || latestSequenceNumberStoredInDatabase >= LatestSequenceForAcceptedData)
            {
                BuiltDatabase.DedicatedDBConnection.DisposeTransaction();
                return;
            }
            var databaseBuilder = StreamDataBuildContext.CreateRealTimeDatabaseBuilder(
                PendingUpdateDatabase.Name,
                PendingUpdateDatabase.IsFinance,
                PendingUpdateDatabase.Project);

            // The request carries both ends of the range, for example 40 stored and 45 accepted,
            // and sends writes through the dedicated connection that holds the open transaction.
            var realTimeBuildRequest = new StreamDataBuildRequest
            {
                LatestSequenceNumberCurrentlyStoredInDatabase = latestSequenceNumberStoredInDatabase.Value,
                LatestSequenceNumberForNewData = LatestSequenceForAcceptedData,
                TargetDatabaseConnectionWithTransaction = BuiltDatabase.DedicatedDBConnection
            };

            var dataItemErrorReporter = new NoOpDataItemErrorReporter();
            foreach (var stream in PendingUpdateDatabase.StreamsToUpdate)
            {
                // Streams are matched on the data item id; a stream that lacks the item is skipped
                // rather than treated as an error.
                var dataItem = stream.DataItems.Find(d => d.id == ItemID);
                if (dataItem != null)
                {
                    Update(stream, dataItem, databaseBuilder, realTimeBuildRequest, dataItemErrorReporter);
                }
            }

            // The accepted sequence is recorded last, so a later run with the same accepted number
            // stops at the early return above.
            BuiltDatabase.LatestRealTimeSequence(ItemID).SetValue(LatestSequenceForAcceptedData);
            BuiltDatabase.DedicatedDBConnection.CommitTransaction(commitResultset: false);
        }

        private void Update(Models.Project.Stream stream, DataItems dataItem,
            DatabaseBuilder databaseBuilder,
            StreamDataBuildRequest realTimeBuildRequest,
            IDataItemErrorReporter dataItemErrorReporter)
        {
            // Build properties are set for this single stream only, with no dimensions and the
            // current UTC time.
            databaseBuilder.Project.SetDataItemBuildProperties(
                Enumerable.Empty<Dimension>(),
                new[] {stream},
                DateTimeOffset.UtcNow,
                databaseBuilder.SyncItemContext);

            var generator = new SyncItemUsageFactory(databaseBuilder.SyncItemContext);
            var usages = generator.CreateAllSyncItemUsage(Enumerable.Empty<Dimension>(), new[] {stream});
            var viewManager = databaseBuilder.CreateDataItemViewManager();
            viewManager.CreateViews(usages);
            try
            {
                stream.MapRealTime(databaseBuilder.Project, dataItem, databaseBuilder, realTimeBuildRequest,
                    viewManager, dataItemErrorReporter);
            }
            finally
            {
                // Dropping the views in finally removes them even when mapping throws.
                viewManager.TryDropViews();
            }
        }
    }
}
