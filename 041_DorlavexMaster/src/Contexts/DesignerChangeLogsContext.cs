/*
 * Builds one paged list of change logs for a database by merging its design versions with the
 * history of every sync view the database depends on, then attaching build figures to each entry.
 * GetAllChangeLogs first checks the database, gathers both kinds of entry through the two
 * ToChangeLog overloads, and only then runs ApplyBuildMetrics and paging. ApplyBuildMetrics must
 * see the whole unpaged list, because each entry's build window ends where the next entry in time
 * begins.
 */
using Dorlavex.Master.Contexts.Histories;
using Dorlavex.Master.Contexts.Item;
using Dorlavex.Master.DataProvenance;
using Dorlavex.Master.Entities;
using Dorlavex.Master.Helpers;
using Dorlavex.Master.Models;
using Shared.Extensions;
using Shared.Helpers;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;

namespace Dorlavex.Master.Contexts
{
    public class DesignerChangeLogsContext : IDesignerChangeLogsContext
    {
        public DesignerChangeLogsContext(IVersionContext versionContext, ISyncViewHistoryContext syncViewHistoryContext, ISourceContext sourceContext, IProvenanceHelper provenanceHelper, IItemContext itemContext, IDatabaseRepository databaseRepository, IDbSet<EFLogBuild> buildLogs, IUserContext userContext)
        {
            _versionContext = versionContext;
            SyncViewHistoryContext = syncViewHistoryContext;
            _sourceContext = sourceContext;
            ProvenanceHelper = provenanceHelper;
            _itemContext = itemContext;
            DatabaseRepository = databaseRepository;
            BuildLogs = buildLogs;
            _userContext = userContext;
        }

        private IVersionContext _versionContext { get; }
        private IDatabaseRepository DatabaseRepository { get; }
        private IDbSet<EFLogBuild> BuildLogs { get; }
        private ISyncViewHistoryContext SyncViewHistoryContext { get; }
        private ISourceContext _sourceContext { get; }
        private IProvenanceHelper ProvenanceHelper { get; }
        private IItemContext _itemContext { get; }
        private IUserContext _userContext { get; }

        /// <summary>
        /// The lookup result is discarded; the call exists only so an unknown database ID fails
        /// before any logs are gathered.
        /// </summary>
        private void ThrowIfDatabaseDoesNotExist(int databaseId) => _ = DatabaseRepository.GetByID(databaseId);

        public List<DesignerChangeLog> GetAllChangeLogs(int databaseId, PageRequest pageRequest)
        {
            ThrowIfDatabaseDoesNotExist(databaseId);

            // Design and sync-view entries are simply concatenated here; time order is imposed
            // later.
            var changeLogs = new List<IEnumerable<DesignerChangeLog>>
            {
                GetDesignChangeLogs(databaseId),
                GetSyncViewChangeLogs(databaseId)
            }
                .SelectMany(log => log)
                .ToList();

            // Metrics are attached before paging so each entry's time window is bounded by its
            // true neighbour, even when that neighbour falls on another page.
            ApplyBuildMetrics(databaseId, changeLogs);

            return changeLogs
                .AsQueryable()
                .ApplyPageRequest(pageRequest)
                .ToList();
        }

        /// <summary>
        /// Sets BuildMetrics on the same objects passed in, so the caller's list sees the results
        /// without any return value.
        /// </summary>
        private void ApplyBuildMetrics(int databaseId, IEnumerable<DesignerChangeLog> logs)
        {
            var orderedLogs = logs.OrderBy(changeLog => changeLog.DateTime).ToList();

            // Pairs each entry with the next entry's time, and the last one with the current UTC
            // time. With entries at 10:00 and 12:00, the windows are [10:00, 12:00) and [12:00,
            // now).
            var buildLogInformation = orderedLogs.Zip(orderedLogs.Select(cl => cl.DateTime).Skip(1).AppendSingle(DateTime.UtcNow), FunctionalHelpers.Pair);
            foreach (var (currentLog, nextLogDateTime) in buildLogInformation)
            {
                // One query per entry takes the earliest build of this database whose start lies
                // in the window; it stays null when no build started there.
                currentLog.BuildMetrics = BuildLogs
                    .Where(buildLog => buildLog.DatabaseID == databaseId && buildLog.StartTime >= currentLog.DateTime && buildLog.StartTime < nextLogDateTime)
                    .OrderBy(buildLog => buildLog.StartTime)
                    .Select(buildLog => new BuildMetrics
                    {
                        BuildTimeSeconds = buildLog.TotalBuildTimeSeconds,
                        TransactionCount = buildLog.TransactionCount,
                        StreamCount = buildLog.StreamCount,
                        DimensionCount = buildLog.DimensionCount
                    })
                    .FirstOrDefault();
            }
        }

        private IEnumerable<DesignerChangeLog> GetDesignChangeLogs(int databaseId) => _versionContext.GetAllForDatabase(databaseId, null).Results.Select(ToChangeLog);

        private DesignerChangeLog ToChangeLog(DatabaseProjectVersion version)
        {
            return new DesignerChangeLog
            {
                VirtualId = $"Design:{version.ID}",
                DateTime = version.ModifiedOn,
                ModifiedByUserName = version.ModifiedBy ?? (version.UserID.HasValue ? _userContext.WithoutAuth_GetByID(version.UserID.Value)?.Username : null),
                ModifiedByUserId = version.UserID ?? 0,
                Type = Models.DesignerChangeLogType.DatabaseDesign,
                DatabaseDesignChange = new DatabaseDesignChange()
                {
                    Changes = version.ChangeLogs,
                    Version = version.Number,
                    Comment = version.Comment
                },
            };
        }

        private DesignerChangeLog ToChangeLog(Dorlavex.Master.Models.History.SyncViewHistory history)
        {
            // Two lookups are made per history entry, so the cost grows with the number of
            // sync-view history rows.
            var item = _itemContext.GetByID(history.SyncViewID);
            var source = _sourceContext.GetByID(item.SourceID);
            return new DesignerChangeLog
            {
                VirtualId = $"SyncViewHistory:{history.ID}",
                DateTime = history.ModifiedOn,
                Type = Models.DesignerChangeLogType.SyncView,
                ModifiedByUserId = history.UserID,
                ModifiedByUserName = history.Username,
                SyncViewChange = new SyncViewChange()
                {
                    Comment = history.Comment,
                    SyncViewId = item.ID,
                    SyncViewName = item.Name,
                    SourceId = source.ID,
                    SourceName = source.DisplayName
                }
            };
        }

        /// <summary>
        /// Sync views are found as SyncView nodes in the database's dependency graph, and the full
        /// history of each one becomes an entry.
        /// </summary>
        private IEnumerable<DesignerChangeLog> GetSyncViewChangeLogs(int databaseId) => ProvenanceHelper
            .UsesWhat(DependencyRequestType.Database, databaseId, new DependencyGraphOptions())
            .Nodes
            .Where(node => node.Value.NodeType == DependencyNodeType.SyncView)
            .SelectMany(node => SyncViewHistoryContext
                .GetAllForView(null, node.Value.ID)
                .Results)
            .Select(ToChangeLog);
    }
}
