/*
 * Resolves the session log that a source or item operation should act on: the log named by an
 * optional ID or, without one, the entity's latest log from the cache. The validating path returns
 * a Result. It fails with the caller's message when the log is missing or not open, and with an
 * ownership message when the named log belongs to another entity. Subclasses define ownership by
 * SourceID or ItemID, and treat a log as open when its Status is Syncing.
 */
using CSharpFunctionalExtensions;
using Dorlavex.Master.Abstractions;
using Dorlavex.Sync.Entities;

namespace Dorlavex.Sync.Server;

public abstract class SessionLogReadOnlyRepository<T>(ISessionLogCache<T> sessionLogCache)
    : ISessionLogReadOnlyRepository<T>
        where T : class
{
    protected abstract Result CheckThatSessionLogBelongsToParentEntity(T retrievedSessionLog, int parentEntityID);

    protected abstract bool IsSessionLogOpen(T sessionLog);

    private ISessionLogCache<T> SessionLogCache { get; } = sessionLogCache;

    public Result<T> GetSpecifiedLogOrGetLatestWithValidation(
        Maybe<int> sessionLogID, int parentEntityID, string errorMessage)
    {
        Maybe<T> foundSessionLog;

        if(sessionLogID.HasValue)
        {
            var retrievedSessionLog = SessionLogCache.Find(sessionLogID.GetValueOrThrow());

            if(retrievedSessionLog == null)
                return Result.Failure<T>(errorMessage);

            var parentEntityIDCheckResult =
                CheckThatSessionLogBelongsToParentEntity(retrievedSessionLog, parentEntityID);

            if(parentEntityIDCheckResult.IsFailure)
                return Result.Failure<T>(parentEntityIDCheckResult.Error);

            foundSessionLog = retrievedSessionLog;
        }
        else
        {
            // A null latest log becomes an empty Maybe, which then fails below with errorMessage.
            foundSessionLog = SessionLogCache.GetLatestLogForEntity(parentEntityID);
        }

        // A found log that has already ended is rejected here; for example, a log with Status
        // Finished yields Failure(errorMessage).
        return foundSessionLog.Where(IsSessionLogOpen)
                              .ToResult(errorMessage);
    }

    /// <summary>
    /// Unlike the validating path, this skips the ownership and open checks. It throws from
    /// GetValueOrThrow when no ID is given and the entity has no logs.
    /// </summary>
    public T GetSpecifiedLogOrGetLatest(Maybe<int> sessionLogID, int parentEntityID) =>
        sessionLogID.Map(id => SessionLogCache.Find(id))
                    .Or(() => SessionLogCache.GetLatestLogForEntity(parentEntityID))
                    .GetValueOrThrow();
}

public class SourceLogReadOnlyRepository(ISessionLogCache<EFSourceLog> sessionLogCache)
    : SessionLogReadOnlyRepository<EFSourceLog>(sessionLogCache)
{
    protected override Result CheckThatSessionLogBelongsToParentEntity(
        EFSourceLog retrievedSessionLog, int parentEntityID) =>
        retrievedSessionLog.SourceID == parentEntityID
            ? Result.Success()
            : Result.Failure($"SourceLog by the ID of {retrievedSessionLog.ID} " +
                             $"does not belong to source {parentEntityID}.");

    protected override bool IsSessionLogOpen(EFSourceLog sessionLog) =>
        sessionLog.Status == "Syncing";
}

public class ItemLogReadonlyRepository(ISessionLogCache<EFItemLog> sessionLogCache)
    : SessionLogReadOnlyRepository<EFItemLog>(sessionLogCache)
{
    protected override Result CheckThatSessionLogBelongsToParentEntity(
        EFItemLog retrievedSessionLog, int parentEntityID) =>
        retrievedSessionLog.ItemID == parentEntityID
            ? Result.Success()
            : Result.Failure($"ItemLog by the ID of {retrievedSessionLog.ID} " +
                             $"does not belong to item {parentEntityID}.");

    protected override bool IsSessionLogOpen(EFItemLog sessionLog) =>
        sessionLog.Status == "Syncing";
}
