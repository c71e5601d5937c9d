/*
 * Builds a PostSyncActionService over the in-memory repositories and checks its guards and
 * results. A non-super user gets NotAuthorisedException, bad ids or paging get
 * BadRequestException, and missing actions or histories get NotFoundException. xUnit makes a new
 * instance per test, so each test arranges _sources or _actions before calling Service. It then
 * inspects what those fakes recorded.
 */
using System;
using System.Linq;
using Dorlavex.ETL.PostSyncActions;
using Dorlavex.ETL.SyncSources;
using Dorlavex.Master.PostSyncActions;
using Dorlavex.Master.PostSyncActions.CreateOrUpdate;
using Dorlavex.Master.PostSyncActions.PostSyncActionHistories;
using Dorlavex.Master.PostSyncActions.Revert;
using Shared.Exceptions;
using Shared.Helpers;
using Xunit;

namespace Dorlavex.Tests.MasterPostSync
{
    /// <summary>
    /// The post-sync action service's guards, paging and revert, over in-memory repositories.
    /// </summary>
    public class PostSyncActionServiceTests
    {
        private readonly Sources _sources = new Sources();
        private readonly Actions _actions = new Actions();
        private readonly Requestor _requestor = new Requestor();

        /// <summary>
        /// Each call makes a new service over the same fake fields, so state a test sets is seen by
        /// every service it builds.
        /// </summary>
        private PostSyncActionService Service() =>
            new PostSyncActionService(_actions, _sources, _requestor, new Sessions(), new NoPlanner(), new CustomPeriods(), new Columns());

        [Fact]
        public void Only_super_users_reach_the_actions()
        {
            _requestor.SuperUser = false;

            // With SuperUser off, Get throws before any id is checked against the repositories.
            Assert.Throws<NotAuthorisedException>(() => Service().Get(1, 1));
        }

        /// <summary>
        /// A negative source id and a zero action id are both rejected.
        /// </summary>
        [Theory]
        [InlineData(-1, 1)]
        [InlineData(1, 0)]
        public void Invalid_ids_are_bad_requests(int sourceId, int actionId)
        {
            Assert.Throws<BadRequestException>(() => Service().Get(sourceId, actionId));
        }

        [Fact]
        public void Actions_cannot_be_created_on_a_staging_source()
        {
            _sources.Collection.Add(Build.Source(2, "Stage", SyncSourceType.Staging));

            Assert.Throws<BadRequestException>(() => Service().Create(2, new PostSyncActionCreateOrUpdateRequest { Name = "A", Sql = "select 1" }, Guid.NewGuid().ToString()));
            // Saved staying empty shows the staging guard fires before any source is saved.
            Assert.Empty(_sources.Saved);
        }

        [Fact]
        public void Updating_a_missing_action_is_not_found()
        {
            _sources.Collection.Add(Build.Source(1, "Sales", SyncSourceType.Standard));

            Assert.Throws<NotFoundException>(() => Service().Update(1, 9, new PostSyncActionCreateOrUpdateRequest { Name = "A", Sql = "select 1" }, Guid.NewGuid().ToString()));
        }

        /// <summary>
        /// Three actions are named A, B and C. Skip 0 take 2 gives A,B and skip 2 take 2 gives C.
        /// Skip 1 take 0 gives B,C, so a take of 0 places no limit. TotalCount is 3 for every page.
        /// </summary>
        [Theory]
        [InlineData(0, 2, new[] { "A", "B" })]
        [InlineData(2, 2, new[] { "C" })]
        [InlineData(1, 0, new[] { "B", "C" })]
        public void The_action_list_is_paged_with_the_full_count(int skip, int take, string[] names)
        {
            foreach (var (name, id) in new[] { ("A", 1), ("B", 2), ("C", 3) })
            {
                _actions.Collection.Add(Build.Action(id, name));
            }

            var page = Service().GetCollectionPage(1, new PageRequest(null, false, skip, take));

            Assert.Equal(names, page.Results.Select(s => s.Name));
            Assert.Equal(3, page.TotalCount);
        }

        [Theory]
        [InlineData(-1, 10)]
        [InlineData(0, -1)]
        public void Negative_paging_is_a_bad_request(int skip, int take)
        {
            // A negative skip or take, and a null page request, are each rejected as bad requests.
            Assert.Throws<BadRequestException>(() => Service().GetLogsForAction(1, 1, new PageRequest(null, false, skip, take)));
            Assert.Throws<BadRequestException>(() => Service().GetLogsForAction(1, 1, null));
        }

        [Fact]
        public void History_pages_default_to_newest_first_and_flag_the_latest()
        {
            _actions.Histories.Add(new PostSyncActionHistory(PostSyncActionHistoryId.From(5), PostSyncActionSql.From("select 2"),
                AuthorisationUsername.From("editor"), AuthorisationUserId.From(42), "second", DateTime.UtcNow));

            var page = Service().GetHistoriesForAction(1, 1, new PageRequest(null, false, 0, 10));

            var request = Assert.Single(_actions.Requests);
            // The service asks the repository for modifiedOn descending although the caller's
            // request named no sort column.
            Assert.Equal(("modifiedOn", true), (request.SortColumn, request.SortDescending));
            var dto = Assert.Single(page.Results);
            // IsLatest comes from the fake repository, which flags the first history in its list.
            Assert.Equal((5, "select 2", true), (dto.Id, dto.Sql, dto.IsLatest));
        }

        [Fact]
        public void Reverting_to_the_current_sql_saves_nothing()
        {
            // Action 3 already holds select 2, the SQL of history 5. Reverting to that history
            // returns the SQL without saving the source.
            _sources.Collection.Add(Build.Source(1, "Sales", SyncSourceType.Standard, Build.Action(3, "Tidy", "select 2")));
            _actions.Histories.Add(new PostSyncActionHistory(PostSyncActionHistoryId.From(5), PostSyncActionSql.From("select 2"),
                AuthorisationUsername.From("editor"), AuthorisationUserId.From(42), "c", DateTime.UtcNow));

            var dto = Service().Revert(1, 3, 5, new PostSyncActionRevertRequest(), Guid.NewGuid().ToString());

            Assert.Equal("select 2", dto.Sql);
            Assert.Empty(_sources.Saved);
            // No history has id 6, so reverting to it throws NotFoundException.
            Assert.Throws<NotFoundException>(() => Service().Revert(1, 3, 6, new PostSyncActionRevertRequest(), Guid.NewGuid().ToString()));
        }
    }
}
