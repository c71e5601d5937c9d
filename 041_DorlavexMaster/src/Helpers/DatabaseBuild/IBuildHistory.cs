/*
 * Answers queries about past builds: the latest record, the latest successful record, the
 * successful build closest to a reference date, and all builds on that date's day. The Maybe
 * results can be empty.
 */
using CSharpFunctionalExtensions;
using System;
using System.Collections.Generic;

namespace Dorlavex.Master.Helpers.DatabaseBuild
{
    public interface IBuildHistory
    {
        Maybe<BuildHistoryRecord> LatestSuccessful { get; }
        Maybe<BuildHistoryRecord> Latest { get; }
        Maybe<BuildHistoryRecord> FindClosestSuccessful(DateTimeOffset referenceDate);
        IEnumerable<BuildHistoryRecord> BuildsForDay(DateTimeOffset referenceDate);
    }
}
