/*
 * Checks the sync entity model and entity rules offline. It builds the EF store model from the
 * context's own mapping without a database. It then checks that an item's load-mode flags follow
 * its IncrementalProcessType string, that incremental key columns round-trip without repeats, and
 * which end states a processing task reports.
 */
using System;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.Data.SqlClient;
using System.Linq;
using Dorlavex.Sync.Entities;
using Xunit;

namespace Dorlavex.Tests.SyncEntities
{
    /// <summary>
    /// The sync database model (SyncEntities) and the rules on its entities that the sync server and processing read:
    /// an item's load mode, its incremental key columns, and a processing task's end states.
    /// </summary>
    public class SyncEntitiesTests
    {
        /// <summary>
        /// The subclass exists to call the context's protected OnModelCreating from Build.
        /// </summary>
        private class ModelOfSyncEntities : Dorlavex.Sync.Entities.SyncEntities
        {
            /// <summary>
            /// Build makes its own DbModelBuilder, so this connection only satisfies the base
            /// constructor.
            /// </summary>
            public ModelOfSyncEntities() : base(new SqlConnection("Data Source=127.0.0.1;Initial Catalog=DorlavexSync")) { }

            public DbModel Build()
            {
                var builder = new DbModelBuilder();
                // Each generic property type on ISyncEntities, such as a set of T, has its T
                // registered, so every entity the context exposes is in the model.
                foreach (var set in typeof(ISyncEntities).GetProperties().Where(p => p.PropertyType.IsGenericType))
                    builder.RegisterEntityType(set.PropertyType.GetGenericArguments()[0]);
                // The context's own mapping is applied after registration, so schemas, table names
                // and relationships come from it.
                OnModelCreating(builder);
                // Building against the SQL Server provider with manifest token "2008" produces the
                // store model without opening a connection.
                return builder.Build(new DbProviderInfo("System.Data.SqlClient", "2008"));
            }
        }

        [Fact]
        public void The_sync_model_builds_with_its_relationships_on_the_sync_tables()
        {
            using var context = new ModelOfSyncEntities();

            var storeSets = context.Build().StoreModel.Container.EntitySets;

            Assert.Contains(storeSets, s => s.Schema == "sync" && s.Table == "Item");
            Assert.Contains(storeSets, s => s.Schema == "sync" && s.Table == "StagingItemTemplate");
            // Single fails the test if UploadSession is missing or mapped more than once.
            var uploadSession = storeSets.Single(s => s.Table == "UploadSession").ElementType;
            Assert.Contains(uploadSession.Properties, p => p.Name == "SourceLogID");
        }

        /// <summary>
        /// Null and the empty string both mean not incremental. Each named type sets IsIncremental
        /// and exactly one of the three specific flags.
        /// </summary>
        [Theory]
        [InlineData(null, false, false, false, false)]
        [InlineData("", false, false, false, false)]
        [InlineData("ByDate", true, true, false, false)]
        [InlineData("ByKey", true, false, true, false)]
        [InlineData("RealTime", true, false, false, true)]
        public void An_items_load_mode_comes_from_its_incremental_process_type(string type, bool incremental, bool byDate, bool byKey, bool realTime)
        {
            var item = new EFItem { IncrementalProcessType = type };

            Assert.Equal(incremental, item.IsIncremental);
            Assert.Equal(byDate, item.IsIncrementalByDate);
            Assert.Equal(byKey, item.IsIncrementalByKey);
            Assert.Equal(realTime, item.IsRealTime);
            // The combined flag must be the OR of the by-key and real-time flags, checked for each
            // row.
            Assert.Equal(byKey || realTime, item.IsIncrementalByKeyOrRealTime);
        }

        [Fact]
        public void Incremental_key_columns_round_trip_through_the_stored_JSON_without_repeats()
        {
            var item = new EFItem();
            // A new item with no stored JSON yields an empty sequence rather than failing.
            Assert.Empty(item.GetIncrementalDataColumnNamesAsEnumerable());

            // "OrderID" is given twice; the second copy must be dropped while first-seen order is
            // kept.
            item.SetIncrementalDataColumnNames("OrderID", "Line", "OrderID");

            Assert.Equal(new[] { "OrderID", "Line" }, item.GetIncrementalDataColumnNamesAsEnumerable());
        }

        [Fact]
        public void A_processing_task_keeps_its_first_completion_time_and_counts_failure_as_a_non_complete_end()
        {
            var first = new DateTime(2026, 1, 1);
            var task = new EFItemProcessingTask { Status = "Processing" };
            // "Processing" is not an end state.
            Assert.False(task.IsEndStated());

            // The failure time is the first completion time the task records.
            task.SetToFailed(first);
            Assert.True(task.IsInNonCompleteEndState());

            // Completing an hour later must keep the earlier CompleteTime, yet change the state so
            // the task no longer counts as a non-complete end.
            task.SetToComplete(first.AddHours(1));
            Assert.Equal(first, task.CompleteTime);
            Assert.True(task.IsComplete());
            Assert.False(task.IsInNonCompleteEndState());
        }
    }
}
