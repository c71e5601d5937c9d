/*
 * Answers questions about the build log rows of one database and wraps each row it returns in a
 * BuildHistoryRecord. The constructor narrows the full log set to that database as a deferred
 * query, so each property or method builds and runs a fresh query every time it is read. Latest
 * and LatestSuccessful order by start time on the server and take the first row.
 * FindClosestSuccessful and BuildsForDay load their rows into memory with ToList before ordering
 * or projecting.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using CSharpFunctionalExtensions;
using Dorlavex.Master.Constants;
using Dorlavex.Master.Entities;
using Dorlavex.Master.Models;
using Dorlavex.Master.Models.Project;
using Shared.Extensions;

namespace Dorlavex.Master.Helpers.DatabaseBuild
{
    public class BuildHistory : IBuildHistory
    {
        public BuildHistory(int databaseID, IDbSet<EFLogBuild> allBuildLogs)
        {
            DatabaseID = databaseID;
            // DatabaseID is set before this check, but the object is never returned when the check
            // throws.
            if (allBuildLogs == null)
            {
                throw new ArgumentNullException(nameof(allBuildLogs));
            }

            // The lambda captures this, so the filter reads DatabaseID only when a query is
            // enumerated.
            LogsForDb = allBuildLogs.Where(log => log.DatabaseID == this.DatabaseID);
        }

        /// <summary>
        /// Will return None if no build has executed
        /// </summary>
        public Maybe<BuildHistoryRecord> Latest => LogsForDb
            .OrderByDescending(log => log.StartTime)
            .TryFirst()
            .Map(log => new BuildHistoryRecord(log));

        /// <summary>
        /// Matches only the Success status, while BuildHistoryRecord.HasSucceeded also counts
        /// Verified.
        /// </summary>
        public Maybe<BuildHistoryRecord> LatestSuccessful => LogsForDb
            .Where(log => log.Status == LogBuildStatus.Success.ToString())
            .OrderByDescending(log => log.StartTime)
            .TryFirst()
            .Map(log => new BuildHistoryRecord(log));

        /// <summary>
        /// Rows are loaded before ordering, so the distance is computed in memory; StartTime is
        /// compared with the reference converted to UTC. Example: with a reference of 12:00 UTC,
        /// successes at 11:00 and 12:30 are 3600 and 1800 seconds away, so the 12:30 build is
        /// chosen.
        /// </summary>
        public Maybe<BuildHistoryRecord> FindClosestSuccessful(DateTimeOffset referenceDate)
        {
            return LogsForDb
                .Where(log => log.Status == LogBuildStatus.Success.ToString())
                .ToList()
                .OrderBy(log => Math.Abs((log.StartTime-referenceDate.UtcDateTime).TotalSeconds))
                .TryFirst()
                .Map(log => new BuildHistoryRecord(log));
        }

        /// <summary>
        /// The window starts at referenceDate.StartOfDay() converted to UTC and runs 24 hours,
        /// start included and end excluded.
        /// </summary>
        public IEnumerable<BuildHistoryRecord> BuildsForDay(DateTimeOffset referenceDate)
        {
            var startDateTime = referenceDate.StartOfDay().UtcDateTime;
            var endDateTime = startDateTime.AddDays(1);

            return LogsForDb
                .Where(log => log.StartTime >= startDateTime && log.StartTime < endDateTime)
                .ToList()
                .Select(log => new BuildHistoryRecord(log));
        }

        private int DatabaseID { get; }

        /// <summary>
        /// Passing IQueryable allows database to filter on server side. This will be a limiting factor as to how long it takes to return results from the database
        /// </summary>
        private IQueryable<EFLogBuild> LogsForDb { get; }
    }
}
