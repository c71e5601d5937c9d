/*
 * Memoizes, per entity ID, the most recently started session log and the most recently started
 * finished log, and queries the database only on a miss. The source and item subclasses supply the
 * entity filter, the start-date ordering key and the finished predicate as expressions, so the
 * queries run in the database. Entries stay until Invalidate clears both dictionaries, while Find
 * always goes to the set.
 */
using Dorlavex.Master.Abstractions;
using Dorlavex.Sync.Entities;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Linq.Expressions;

namespace Dorlavex.Sync.Server;

public abstract class SessionLogCache<T>(IDbSet<T> sessionLogs) : ISessionLogCache<T>
    where T : class
{
    protected abstract Expression<Func<T, bool>> GetFilterBySessionLogsForEntityExpression(int entityID);

    protected abstract Expression<Func<T, DateTime>> GetOrderByStartDateDescendingExpression();

    protected abstract Expression<Func<T, bool>> GetFilterByFinishedStatusExpression();

    private IDictionary<int, T> LatestLogCache { get; } = new Dictionary<int, T>();

    private IDictionary<int, T> LatestSuccessfulLogCache { get; } = new Dictionary<int, T>();

    private IDbSet<T> SessionLogs { get; } = sessionLogs;

    public T GetLatestLogForEntity(int entityID)
    {
        if(!LatestLogCache.TryGetValue(entityID, out var latestLog))
        {
            latestLog = SessionLogs.Where(GetFilterBySessionLogsForEntityExpression(entityID))
                                   .OrderByDescending(GetOrderByStartDateDescendingExpression())
                                   .FirstOrDefault();

            // A null result is stored too, so an entity with no logs is not queried again until
            // Invalidate.
            LatestLogCache[entityID] = latestLog;
        }

        return latestLog;
    }

    public T GetLatestSuccessfulLogForEntity(int entityID)
    {
        if(!LatestSuccessfulLogCache.TryGetValue(entityID, out var latestSuccessfulLog))
        {
            latestSuccessfulLog =
                SessionLogs.Where(GetFilterBySessionLogsForEntityExpression(entityID))
                           .OrderByDescending(GetOrderByStartDateDescendingExpression())
                           .FirstOrDefault(GetFilterByFinishedStatusExpression());

            LatestSuccessfulLogCache[entityID] = latestSuccessfulLog;
        }

        return latestSuccessfulLog;
    }

    public T Find(int logID) =>
        SessionLogs.Find(logID);

    /// <summary>
    /// Both caches are cleared together; SessionCreationUnitOfWorkDecorator calls this after each
    /// command it handles.
    /// </summary>
    public void Invalidate()
    {
        LatestLogCache.Clear();
        LatestSuccessfulLogCache.Clear();
    }
}

public class SourceLogCache(IDbSet<EFSourceLog> sourceLogs) : SessionLogCache<EFSourceLog>(sourceLogs)
{
    protected override Expression<Func<EFSourceLog, bool>> GetFilterBySessionLogsForEntityExpression(int entityID) =>
        sl => sl.SourceID == entityID;

    protected override Expression<Func<EFSourceLog, DateTime>> GetOrderByStartDateDescendingExpression() =>
        sl => sl.StartDate;

    /// <summary>
    /// Matches the Finished text that SetToFinished writes into item logs.
    /// </summary>
    protected override Expression<Func<EFSourceLog, bool>> GetFilterByFinishedStatusExpression() =>
        sl => sl.Status == "Finished";
}

public class ItemLogCache(IDbSet<EFItemLog> itemLogs) : SessionLogCache<EFItemLog>(itemLogs)
{
    protected override Expression<Func<EFItemLog, bool>> GetFilterBySessionLogsForEntityExpression(int entityID) =>
        il => il.ItemID == entityID;

    protected override Expression<Func<EFItemLog, DateTime>> GetOrderByStartDateDescendingExpression() =>
        il => il.StartDate;

    protected override Expression<Func<EFItemLog, bool>> GetFilterByFinishedStatusExpression() =>
        il => il.Status == "Finished";
}
