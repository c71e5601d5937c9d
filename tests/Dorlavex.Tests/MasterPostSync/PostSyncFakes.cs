/*
 * In-memory implementations of the interfaces the post-sync tests need. They cover a requestor
 * whose super-user status a test can switch, a session and session provider, one custom period
 * type, a column resolver and a planner that refuses work. They also provide list-backed source
 * and action repositories and Build helpers. The repositories record saves and page requests so
 * tests can assert what the code under test passed in. Members a test must not reach throw
 * NotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using CSharpFunctionalExtensions;
using Dorlavex.ETL.PostSyncActions;
using Dorlavex.ETL.SyncSources;
using Dorlavex.Identity;
using Dorlavex.Master.Abstractions;
using Dorlavex.Master.App;
using Dorlavex.Master.Helpers.QueryPlan;
using Dorlavex.Master.PostSyncActions;
using Dorlavex.Master.PostSyncActions.PostSyncActionHistories;
using Dorlavex.Master.Security;
using Dorlavex.Master.SyncSources;
using Dorlavex.SharedModels;
using Dorlavex.Sync.CrossRuntime;
using Shared.Helpers;
using Shared.Validation;

namespace Dorlavex.Tests.MasterPostSync
{
    /// <summary>
    /// Answers as user 42 named editor. Only IsPrivilegedUser and IsSuperUser follow SuperUser;
    /// every other profile or administration check is false, and the Authorise methods do nothing.
    /// </summary>
    internal class Requestor : IAuthorisationRequestor
    {
        /// <summary>
        /// Defaults to true, so the super-user guard passes unless a test turns it off.
        /// </summary>
        public bool SuperUser { get; set; } = true;
        public int ID => 42;
        public string Username => "editor";
        public int? ProfileID => null;
        public string GroupName => null;
        public string Territory => null;
        public string Team => null;
        public string DorlavexLicence => null;
        public bool HasProfileSetting(string profileSetting) => false;
        public bool IsAuthorised(string profileSetting) => false;
        public bool IsPrivilegedUser() => SuperUser;
        public bool IsSuperUser() => SuperUser;
        public bool IsAdministrator() => false;
        public void Authorise(string profileSetting) { }
        public void AuthorisePrivilegedUser() { }
        public void AuthoriseSuperuser() { }
        public bool CanAdminister(string administrationArea) => false;
    }

    internal class Session : ISessionSummary
    {
        public IOrganisation Organisation => null;
        /// <summary>
        /// Each Session makes its own Requestor, so switching SuperUser on a test's Requestor does
        /// not change a session's.
        /// </summary>
        public IAuthorisationRequestor AuthorisationRequestor { get; } = new Requestor();
        public Principal? Principal => null;
        public string Attribution => "editor";
    }

    internal class Sessions : ISessionSummaryProvider
    {
        /// <summary>
        /// Returns a new session for any id.
        /// </summary>
        public ISessionSummary GetForSessionId(Guid sessionId) => new Session();
    }

    internal class CustomPeriods : ICustomPeriodTypeProvider
    {
        /// <summary>
        /// The only period type is Fiscal with ID 1, which requests name as Custom - Fiscal.
        /// </summary>
        public IEnumerable<CustomPeriodType> GetCustomPeriodTypes() => new[] { new CustomPeriodType { ID = 1, Name = "Fiscal" } };
    }

    /// <summary>Resolves every SQL to the given column names.</summary>
    internal class Columns : IViewColumnResolver
    {
        private readonly string[] _names;
        public Columns(params string[] names) { _names = names; }
        /// <summary>
        /// The request is ignored, and each name becomes a DataColumn in the order given.
        /// </summary>
        public ResolveColumnsResponse ResolveColumns(PostSyncActionPreviewRequest request) => new ResolveColumnsResponse
        {
            Columns = _names.Select(n => new Dorlavex.Models.TableResult.Column(new DataColumn(n))).ToList()
        };
    }

    internal class NoPlanner : IQueryPlanner
    {
        /// <summary>
        /// Any use of the planner throws, so a test that reaches query planning fails.
        /// </summary>
        public IQueryPlan Plan(string sql) => throw new NotSupportedException();
    }

    /// <summary>Holds sources in memory; records saves.</summary>
    internal class Sources : ISyncSourceRepository
    {
        public SyncSourceCollection Collection { get; } = new SyncSourceCollection();
        /// <summary>
        /// Holds each source passed to Save(SyncSource); tests check it is empty to show nothing
        /// was saved.
        /// </summary>
        public List<SyncSource> Saved { get; } = new List<SyncSource>();

        public Result<SyncSourceCollection> GetCollection() => Collection;
        public Maybe<SyncSourceForItemManagement> GetSourceByNameForItemManagement(SyncSourceName sourceName) => throw new NotSupportedException();
        public UnitResult<string> Save(SyncSourceForItemManagement syncSourceForItemManagement) => throw new NotSupportedException();
        public Result<SyncItem> GetItemById(SyncItemId id) => throw new NotSupportedException();
        /// <summary>
        /// Records the source, then succeeds with the same source.
        /// </summary>
        public Result<SyncSource, MessageCollection> Save(SyncSource parentSource) { Saved.Add(parentSource); return parentSource; }
        public Result GenerateView(PostSyncAction action) => Result.Success();
        public Maybe<SyncSource> GetSourceById(SyncSourceId id) => Maybe.From(Collection[id]);
    }

    /// <summary>Serves pages and histories from lists; records the page requests it is given.</summary>
    internal class Actions : IPostSyncActionRepository
    {
        public PostSyncActionCollection Collection { get; set; } = new PostSyncActionCollection();
        public List<PostSyncActionHistory> Histories { get; } = new List<PostSyncActionHistory>();
        /// <summary>
        /// Every page request passed to GetLogPage or GetHistoryPage, in call order.
        /// </summary>
        public List<PageRequest> Requests { get; } = new List<PageRequest>();

        public Result<PostSyncActionCollection> GetCollection(SyncSourceId id) => Collection;
        public Result<IEnumerable<PostSyncActionWithSourceDetails>> GetAll() => throw new NotSupportedException();
        public Result<PostSyncAction> Get(SyncSourceId sourceId, PostSyncActionId actionId) =>
            Maybe.From(Collection[actionId]).ToResult("not found");
        public Result<PostSyncActionLogPageResult> GetLogPage(SyncSourceId sourceId, PostSyncActionId postSyncActionId, PageRequest pageRequest)
        {
            Requests.Add(pageRequest);
            // Log pages are always empty with a total of 0; only the recorded request matters to
            // the tests.
            return new PostSyncActionLogPageResult(new Dorlavex.ETL.PostSyncActions.Logs.PostSyncActionLog[0], 0);
        }
        public Result DeleteLogs(SyncSourceId sourceId, PostSyncActionId postSyncActionId) => Result.Success();
        public Result<PostSyncActionHistoryPageResult> GetHistoryPage(SyncSourceId sourceId, PostSyncActionId postSyncActionId, PageRequest pageRequest)
        {
            Requests.Add(pageRequest);
            // The whole list comes back as one page whatever the request says, with its first
            // entry flagged as latest.
            var page = Histories.Select((h, i) => new PostSyncActionHistoryWithIsLatest { PostSyncActionHistory = h, IsLatest = i == 0 });
            return new PostSyncActionHistoryPageResult(page.ToList(), Histories.Count);
        }
        /// <summary>
        /// Finds a history by id alone; actionId is not used.
        /// </summary>
        public Result<PostSyncActionHistory> GetPostSyncActionHistory(PostSyncActionHistoryId id, PostSyncActionId actionId) =>
            Maybe.From(Histories.FirstOrDefault(h => h.Id == id)).ToResult("not found");
        public Result<DataTable> GetResults(SyncSourceId sourceId, PostSyncActionId actionId) => throw new NotSupportedException();
        public Result<PostSyncActionWithSourceId> GetPostSyncActionFromStagingItem(SyncSourceName targetSourceName, SyncItemName targetItemName) => throw new NotSupportedException();
    }

    internal static class Build
    {
        /// <summary>
        /// An id of 0 becomes PostSyncActionId.None. Every other id is wrapped as given, and the
        /// time is the current UTC time.
        /// </summary>
        public static PostSyncAction Action(int id, string name, string sql = "select 1") =>
            new PostSyncAction(id == 0 ? PostSyncActionId.None : PostSyncActionId.From(id), PostSyncActionName.From(name), true, PostSyncActionSql.From(sql), DateTime.UtcNow);

        public static SyncSource Source(int id, string name, SyncSourceType type, params PostSyncAction[] actions)
        {
            // The given actions are added in order to a new collection owned by the source.
            var collection = new PostSyncActionCollection();
            foreach (var action in actions)
            {
                collection.Add(action);
            }
            return new SyncSource(SyncSourceId.From(id), SyncSourceName.From(name), type, collection);
        }
    }
}
