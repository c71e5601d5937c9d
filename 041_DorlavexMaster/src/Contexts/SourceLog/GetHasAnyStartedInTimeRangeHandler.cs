/*
 * Reports whether any source log started inside a given time range by running one existence check
 * over the source-log set bound in the base class; the nested Query carries the two bounds.
 */
using System;
using System.Linq;
using Dorlavex.Sync.Entities;
using Shared.ContextHelpers;
using Shared.CQS;

namespace Dorlavex.Master.Contexts.SourceLog
{
    public class GetHasAnyStartedInTimeRangeHandler : EntityTypeContext<Models.SourceLog, EFSourceLog>, IGetHasAnyStartedInTimeRangeHandler
    {
        public GetHasAnyStartedInTimeRangeHandler(ISyncEntities syncEntities)
            : base(syncEntities.EFSourceLogs)
        {
        }

        public bool Handle(Query rangeQuery)
        {
            // The range is half-open: a log starting exactly at RangeStart counts, one starting at
            // RangeEnd does not, so back-to-back ranges never both match one log; when RangeEnd is
            // not after RangeStart nothing matches.
            return EntityDBSet.Any(sl => sl.StartDate >= rangeQuery.RangeStart && sl.StartDate < rangeQuery.RangeEnd);
        }

        public class Query : IQuery<bool>
        {
            public Query(DateTimeOffset rangeStart, DateTimeOffset rangeEnd)
            {
                RangeStart = rangeStart;
                RangeEnd = rangeEnd;
            }

            public DateTimeOffset RangeEnd { get; }
            public DateTimeOffset RangeStart { get; }
        }
    }
}
