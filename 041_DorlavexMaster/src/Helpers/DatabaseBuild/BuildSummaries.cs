/*
 * Builds per-database build counts and total build times for a time period. The constructor keeps
 * deferred queries for the selected databases and for all build logs. GetSummariesForPeriod reads
 * the matching IDs, loads the builds that started in the period, groups them by database and gives
 * one summary per ID.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using Dorlavex.Master.Constants;
using Dorlavex.Master.Entities;
using Dorlavex.Master.Models.Project;
using Dorlavex.Master.Services.DatabaseBuild;
namespace Dorlavex.Master.Helpers.DatabaseBuild
{
    public class BuildSummaries : IBuildSummaries
    {
        public BuildSummaries(IEnumerable<int> databaseIds, IDbSet<EFDatabase> allDatabases, IDbSet<EFLogBuild> allBuildLogs)
        {
            // The databaseIds sequence is captured rather than copied and is read each time the
            // query runs; IDs with no database row drop out.
            AllDatabases = allDatabases.Where(db => databaseIds.Contains(db.ID));
            AllBuildLogs = allBuildLogs;
        }

        private IQueryable<EFDatabase> AllDatabases { get; }

        private IQueryable<EFLogBuild> AllBuildLogs { get; }

        /// <summary>
        /// One summary per database, counting the builds that started within the period (start
        /// included, end excluded) and adding up their durations; a database with no builds gets
        /// zeroes.
        /// </summary>
        public IEnumerable<BuildSummary> GetSummariesForPeriod(TimePeriod period)
        {
            // The IDs are loaded first so they can be sent to the server in the log filter and so
            // the output has one entry per existing database.
            var databaseIds = AllDatabases.Select(db => db.ID).ToList();
            // Only three columns come back from the server. The lookup returns an empty group for
            // a database with no builds, which gives a count of zero and a total of TimeSpan.Zero.
            var builds = AllBuildLogs
                .Where(log => databaseIds.Contains(log.DatabaseID) && log.StartTime >= period.Start && log.StartTime < period.End)
                .Select(log => new { log.DatabaseID, log.StartTime, log.EndTime })
                .ToList()
                .ToLookup(log => log.DatabaseID);

            // Example: two builds of 10 and 20 minutes give a count of 2 and a total of 30
            // minutes. ToList fixes the result so later enumerations do not run it again.
            return databaseIds.Select(id => new BuildSummary
            {
                DatabaseId = id,
                NumberBuildsForPeriod = builds[id].Count(),
                TotalBuildTimeForPeriod = builds[id].Aggregate(TimeSpan.Zero, (total, log) => total + (log.EndTime - log.StartTime))
            }).ToList();
        }
    }

    public class BuildSummary
    {
        public int DatabaseId { get; set; }

        public int NumberBuildsForPeriod { get; set; }
        
        public TimeSpan TotalBuildTimeForPeriod { get; set; } = TimeSpan.Zero;
    }
}
