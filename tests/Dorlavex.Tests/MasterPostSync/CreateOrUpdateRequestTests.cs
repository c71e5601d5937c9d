/*
 * Tests PostSyncActionCreateOrUpdateRequest.ToModel. It checks a request against a session, the
 * known sync sources, the custom period types and the columns resolved for its SQL. It returns
 * either a PostSyncAction or a collection of messages. The fakes supply a requestor named editor
 * with id 42, a single Fiscal custom period and a chosen column list. Errors flattens failures to
 * Property:Value strings so tests can compare them directly.
 */
using System.Linq;
using Dorlavex.ETL.SyncSources;
using Dorlavex.Master.PostSyncActions.CreateOrUpdate;
using Dorlavex.Master.PostSyncActions.StagingItemTemplates;
using Dorlavex.Master.SyncSources;
using Xunit;

namespace Dorlavex.Tests.MasterPostSync
{
    /// <summary>
    /// The rules a create or update request must pass before it becomes a post-sync action.
    /// </summary>
    public class CreateOrUpdateRequestTests
    {
        /// <summary>
        /// Sales is a Standard source and Stage a Staging source; requests refer to them by name.
        /// </summary>
        private static SyncSourceCollection Sources()
        {
            var sources = new SyncSourceCollection();
            sources.Add(Build.Source(1, "Sales", SyncSourceType.Standard));
            sources.Add(Build.Source(2, "Stage", SyncSourceType.Staging));
            return sources;
        }

        /// <summary>
        /// The helper asserts failure before reading the messages, so using it on a valid request
        /// fails the test. The columns given are what the resolver returns for any SQL.
        /// </summary>
        private static string[] Errors(PostSyncActionCreateOrUpdateRequest request, params string[] columns)
        {
            var result = request.ToModel(new Session(), Sources(), new CustomPeriods(), new Columns(columns));
            Assert.True(result.IsFailure);
            return result.Error.Messages.Select(m => $"{m.Property}:{m.Value}").ToArray();
        }

        [Fact]
        public void A_script_request_builds_an_action_with_one_history_entry()
        {
            var request = new PostSyncActionCreateOrUpdateRequest { Name = "Tidy", Sql = "delete from x", IsEnabled = true, Comment = "first" };

            var action = request.ToModel(new Session(), Sources(), new CustomPeriods(), new Columns()).Value;

            Assert.Equal("Tidy", action.Name.Value);
            Assert.True(action.StagingItemTemplate.HasNoValue);
            var history = Assert.Single(action.PostSyncActionHistories);
            // The history's username and id come from the session's requestor, editor and 42.
            Assert.Equal("editor", history.Username.Value);
            Assert.Equal(42, history.UserId.Value);
        }

        /// <summary>
        /// The existing action 7 holds select 1. Sending the same SQL adds no history entry, while
        /// new SQL adds one; either way the id 7 is kept.
        /// </summary>
        [Theory]
        [InlineData("select 1", 0)]
        [InlineData("select 2", 1)]
        public void An_update_records_history_only_when_the_sql_changes(string newSql, int histories)
        {
            var existing = Build.Action(7, "Tidy", "select 1");
            var request = new PostSyncActionCreateOrUpdateRequest { Name = "Tidy", Sql = newSql };

            var action = request.ToModel(new Session(), Sources(), new CustomPeriods(), new Columns(), existing).Value;

            Assert.Equal(7, action.ID.Value);
            Assert.Equal(histories, action.PostSyncActionHistories.Count());
        }

        [Fact]
        public void A_target_source_without_a_target_item_is_rejected()
        {
            // The error for a target source with no target item is reported on TargetItemName, not
            // on the source.
            var errors = Errors(new PostSyncActionCreateOrUpdateRequest { Name = "S", Sql = "select 1", TargetSourceName = "Stage" });

            Assert.Contains("TargetItemName:TARGET_SOURCE_AND_ITEM_ERROR", errors);
        }

        [Fact]
        public void Snapshot_and_incremental_settings_together_are_rejected()
        {
            var errors = Errors(new PostSyncActionCreateOrUpdateRequest
            {
                Name = "S", Sql = "select 1", TargetSourceName = "Stage", TargetItemName = "Orders",
                SnapshotPeriod = "Daily", IncrementalProcessType = "ByKey"
            });

            // This one conflict yields three messages, all ending in the same code. The test does
            // not fix which properties they are on.
            Assert.Equal(3, errors.Length);
            Assert.All(errors, e => Assert.EndsWith("SNAPSHOT_AND_INCREMENTAL_BOTH_SUPPLIED_ERROR", e));
        }

        [Fact]
        public void Only_a_staging_source_can_be_targeted()
        {
            // Sales is a Standard source, so targeting it gives exactly one message, on
            // TargetSourceName.
            var errors = Errors(new PostSyncActionCreateOrUpdateRequest { Name = "S", Sql = "select 1", TargetSourceName = "Sales", TargetItemName = "Orders" });

            Assert.Equal(new[] { "TargetSourceName:CANNOT_TARGET_NON_STAGING_SOURCE" }, errors);
        }

        /// <summary>
        /// A name of the form "Custom - x" must match a custom period type, and the fake knows only
        /// Fiscal. A plain period outside the known values is reported as an invalid value instead.
        /// </summary>
        [Theory]
        [InlineData("Custom - Weekly", "SnapshotPeriod:SNAPSHOT_PERIOD_DOES_NOT_EXIST")]
        [InlineData("Yearly", "SnapshotPeriod:INVALID_VALUE")]
        public void A_snapshot_period_must_exist(string period, string expected)
        {
            var errors = Errors(new PostSyncActionCreateOrUpdateRequest
            {
                Name = "S", Sql = "select 1", TargetSourceName = "Stage", TargetItemName = "Orders",
                SnapshotPeriod = period, SnapshotTimezone = "Europe/London", SnapshotRetentionDays = 30
            });

            Assert.Equal(new[] { expected }, errors);
        }

        /// <summary>
        /// The resolver returns Id and Day for this SQL. ByDate allows one column, ByKey rejects a
        /// repeated name, and a name not among the resolved columns is invalid.
        /// </summary>
        [Theory]
        [InlineData("ByDate", new[] { "Day", "Id" }, "IncrementalDataColumnNames:ONLY_ONE_INCREMENTAL_COLUMN_ALLOWED_FOR_INCREMENTAL_BY_DATE")]
        [InlineData("ByKey", new[] { "Id", "Id" }, "IncrementalDataColumnNames:NOT_UNIQUE")]
        [InlineData("ByKey", new[] { "Missing" }, "IncrementalDataColumnNames:INVALID_INCREMENTAL_COLUMN")]
        public void Incremental_columns_must_be_valid_for_the_sql(string type, string[] columns, string expected)
        {
            var errors = Errors(new PostSyncActionCreateOrUpdateRequest
            {
                Name = "S", Sql = "select Id, Day from x", TargetSourceName = "Stage", TargetItemName = "Orders",
                IncrementalProcessType = type, IncrementalDataColumnNames = columns
            }, "Id", "Day");

            Assert.Equal(new[] { expected }, errors);
        }

        [Fact]
        public void Valid_snapshot_settings_build_a_snapshot_template()
        {
            // Custom - Fiscal names the fake's only custom period, so this request succeeds and
            // yields a snapshot template carrying its period and retention.
            var request = new PostSyncActionCreateOrUpdateRequest
            {
                Name = "S", Sql = "select 1", TargetSourceName = "Stage", TargetItemName = "Orders",
                SnapshotPeriod = "Custom - Fiscal", SnapshotTimezone = "Europe/London", SnapshotRetentionDays = 30
            };

            var action = request.ToModel(new Session(), Sources(), new CustomPeriods(), new Columns()).Value;

            var template = Assert.IsType<SnapshotStagingItemTemplate>(action.StagingItemTemplate.Value);
            Assert.Equal("Custom - Fiscal", template.SnapshotPeriod.Value);
            Assert.Equal(30, template.SnapshotRetentionDays.Value.Value);
        }
    }
}
