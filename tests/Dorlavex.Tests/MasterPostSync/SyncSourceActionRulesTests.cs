/*
 * Checks a sync source's rules for adding, updating and removing post-sync actions, and the
 * mapping that trims a run log's output for display. The Staging helper builds an action that
 * loads into a named item of the source "Stage", so two such actions clash when they share an item
 * name. Build supplies the sources and the plain actions. Each test makes its own source, so no
 * state passes between tests.
 */
using System.Linq;
using Dorlavex.ETL.PostSyncActions;
using Dorlavex.ETL.PostSyncActions.Logs;
using Dorlavex.ETL.SyncSources;
using Dorlavex.Master.PostSyncActions;
using Dorlavex.Master.PostSyncActions.StagingItemTemplates;
using Xunit;

namespace Dorlavex.Tests.MasterPostSync
{
    /// <summary>
    /// What a sync source accepts as post-sync actions, and how a run log is shown.
    /// </summary>
    public class SyncSourceActionRulesTests
    {
        /// <summary>
        /// An id of 0 gives PostSyncActionId.None, the id of an unsaved action; any other value
        /// becomes a saved id that UpdateAction can match.
        /// </summary>
        private static PostSyncAction Staging(int id, string name, string item) =>
            new PostSyncAction(id == 0 ? PostSyncActionId.None : PostSyncActionId.From(id), PostSyncActionName.From(name), true,
                PostSyncActionSql.From("select 1"), System.DateTime.UtcNow, CSharpFunctionalExtensions.Maybe<PostSyncActionJob>.None,
                new FullStagingItemTemplate(SyncSourceName.From("Stage"), SyncItemName.From(item)),
                Enumerable.Empty<Dorlavex.Master.PostSyncActions.PostSyncActionHistories.PostSyncActionHistory>());

        [Fact]
        public void A_staging_source_takes_no_actions()
        {
            var source = Build.Source(2, "Stage", SyncSourceType.Staging);

            var result = source.AddAction(Build.Action(0, "Tidy"));

            // A source of Staging type refuses the action with a single message on the Type
            // property, and the failed add leaves its action list empty.
            Assert.Equal("Type", Assert.Single(result.Error.Messages).Property);
            Assert.Empty(source.Actions);
        }

        [Fact]
        public void An_action_name_must_be_unique_on_its_source()
        {
            var source = Build.Source(1, "Sales", SyncSourceType.Standard, Build.Action(1, "Tidy"));

            // Only the case differs from the existing "Tidy", so the uniqueness check ignores
            // case.
            var result = source.AddAction(Build.Action(0, "tidy"));

            var message = Assert.Single(result.Error.Messages);
            Assert.Equal(("Name", "NOT_UNIQUE"), (message.Property, message.Value));
        }

        [Fact]
        public void Two_actions_cannot_load_into_the_same_staging_item()
        {
            var source = Build.Source(1, "Sales", SyncSourceType.Standard, Staging(1, "First", "Orders"));

            // The clash comes back as two messages, target source first and then target item.
            Assert.Equal(new[] { "TargetSourceName", "TargetItemName" },
                source.AddAction(Staging(0, "Second", "Orders")).Error.Messages.Select(m => m.Property));
            Assert.True(source.AddAction(Staging(0, "Third", "Lines")).IsSuccess);
            // Updating action 1 with its own target succeeds, so an action is not compared with
            // itself; the "Third" action added just before loads a different item.
            Assert.True(source.UpdateAction(Staging(1, "First", "Orders")).IsSuccess);
        }

        [Fact]
        public void Two_unsaved_actions_cannot_load_into_the_same_staging_item()
        {
            var source = Build.Source(1, "Sales", SyncSourceType.Standard, Staging(0, "First", "Orders"));

            // Both actions carry the None id here and still clash, so two unsaved actions are not
            // taken for the same action.
            Assert.Equal(new[] { "TargetSourceName", "TargetItemName" },
                source.AddAction(Staging(0, "Second", "Orders")).Error.Messages.Select(m => m.Property));
        }

        [Fact]
        public void Removing_an_action_takes_it_out_of_the_source()
        {
            var action = Build.Action(1, "Tidy");
            var source = Build.Source(1, "Sales", SyncSourceType.Standard, action, Build.Action(2, "Other"));

            Assert.True(source.RemoveAction(action).IsSuccess);
            Assert.Equal(new[] { "Other" }, source.Actions.Select(a => a.Name.Value));
        }

        [Theory]
        [InlineData(100, 100, false)]
        [InlineData(250, 100, true)]
        public void Long_log_output_is_truncated(int length, int shown, bool truncated)
        {
            var log = new PostSyncActionLog(PostSyncActionLogId.From(1), System.DateTime.UtcNow, System.DateTime.UtcNow, 3, "Success", new string('x', length));

            var dto = PostSyncActionMap.ToDto(log);

            // An output of exactly 100 characters is shown whole and not flagged, while 250
            // characters are cut to 100 and flagged as truncated.
            Assert.Equal((shown, truncated), (dto.Output.Length, dto.IsOutputTruncated));
        }
    }
}
