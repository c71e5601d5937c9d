/*
 * Exposes two source-log queries. One fetches a log by ID through a handler wrapped in an
 * authorisation decorator. The other reports whether any source log started within a given time
 * range. The decorated handler is built lazily on the first read of GetByID and then reused.
 */
using System;
using Dorlavex.Master.Contexts.SourceLog;
using Dorlavex.Master.Contexts.SyncSource.Authorisation;
using Dorlavex.Master.Models;
using Dorlavex.Sync.Entities;
using Shared.CQS;

namespace Dorlavex.Master.Contexts;

public class SourceLogContext : ISourceLogContext
{
    public SourceLogContext(
        ISyncEntities syncEntities,
        ISingleSourceAuthoriser singleSourceAuthoriser,
        IGetBySourceLogIDQueryHandler getBySourceLogIDQueryHandler,
        IGetHasAnyStartedInTimeRangeHandler getHasAnyStartedInTimeRangeRangeHandler)
    {
        LazyGetByIDHandler = new Lazy<IQueryHandler<GetBySourceLogIDQuery, Models.SourceLog>>(() =>
        {
            return new SourceLogQueryAuthorisationDecorator<GetBySourceLogIDQuery, Models.SourceLog>(syncEntities, singleSourceAuthoriser, getBySourceLogIDQueryHandler);
        });

        GetHasAnyStartedInTimeRangeRangeHandler = getHasAnyStartedInTimeRangeRangeHandler;
    }

    public IQueryHandler<GetBySourceLogIDQuery, Models.SourceLog> GetByID => LazyGetByIDHandler.Value;

    private IGetHasAnyStartedInTimeRangeHandler GetHasAnyStartedInTimeRangeRangeHandler { get; }
    private Lazy<IQueryHandler<GetBySourceLogIDQuery, Models.SourceLog>> LazyGetByIDHandler { get; }

    /// <summary>
    /// The range is passed unchanged to the injected handler, which decides whether the bounds are
    /// inclusive.
    /// </summary>
    public bool HasAnyStartedInTimeRange(DateTimeOffset rangeStart, DateTimeOffset rangeEnd) =>
        GetHasAnyStartedInTimeRangeRangeHandler.Handle(new GetHasAnyStartedInTimeRangeHandler.Query(rangeStart, rangeEnd));
}
